/*
 * Bridge between Lua, Unity and the hosting Android activity. API forwards a message string to the
 * Lua function UnityAPI. If that call throws, API parses the message as JSON and reports error 500
 * with its ApiDes field through OnActionCallBack. Outside debug mode, NativeApi, MsgToMsg and
 * OnActionCallBack call the same-named Java methods on the current activity. In debug mode they
 * instead return 1, return null, or do nothing. Update turns the Escape key's down, held and up
 * states into NativeApi messages each frame.
 */
using UnityEngine;
using LitJson;
using LuaFramework;
using System;

/// <summary>
/// 为lua提供原生UnityAPI接口，仅供lua调用
/// </summary>
public class UnityAPI : MonoBehaviour
{

    LuaFramework.LuaManager m_LuaMgr
    {
        get { return AppFacade.Instance.GetManager<LuaFramework.LuaManager>("LuaManager"); }
    }

    /// <summary>
    /// lua通过unity原生方法接口
    /// </summary>
    public void API(string msg)
    {
        try
        {
            //回调lua层注册方法

            m_LuaMgr.CallFunction("UnityAPI", new object[] { msg });
        }
        catch (Exception)
        {
            // msg must be JSON with an ApiDes field; otherwise this parse or lookup throws out of
            // the catch block.
            JsonData pmsg = JsonMapper.ToObject(msg);

            OnActionCallBack(500, pmsg["ApiDes"].ToString());
        }

    }

    public static bool apilock = false;

    /// <summary>
    /// NativeAPI.NativeApi接口
    /// </summary>
    public static int NativeApi(string jsonmsg)
    {
        if (!AppConst._DebugMode)
        {
            // Each call looks up the activity again through UnityPlayer.currentActivity rather
            // than caching it.
            AndroidJavaClass playerclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject player = playerclass.GetStatic<AndroidJavaObject>("currentActivity");

            return player.Call<int>("NativeApi", new object[] { jsonmsg });
        }

        return 1;
    }

    /// <summary>
    /// 回调，原生unity调用
    /// </summary> 
    public static void OnActionCallBack(int errorCode, string des)
    {
        if (AppConst._DebugMode)
        {
            return;
        }
        else
        {
            AndroidJavaClass playerclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject player = playerclass.GetStatic<AndroidJavaObject>("currentActivity");
            player.Call("OnActionCallBack", errorCode, des);
        }
    }

    /// <summary>
    /// NativeAPI.MsgToMsg接口
    /// </summary>
    public static string MsgToMsg(string jsonmsg)
    {
        if (!AppConst._DebugMode)
        {
            AndroidJavaClass playerclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject player = playerclass.GetStatic<AndroidJavaObject>("currentActivity");

            return player.Call<string>("MsgToMsg", new object[] { jsonmsg });
        }

        return null;
    }

    #region 退出确认
    // Update is called once per frame
    void Update()
    {
        //按下弹起检测
        BackKeyDetect();
    }
    //释放内存
    public void MemoryCall()
    {
        LuaFramework.ResourceManager.instance.GarbageCollect(true);
    }
    void OnApplicationPause(bool pauseStatus)
    {
    }
    void BackKeyDetect()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // All three checks run every frame. The frame of the press sends both the down and
            // held messages, the held message then repeats every frame, and the release frame
            // sends only the up message.
            NativeApi("{\"ApiDes\":\"返回键按下, BackkeyDown\",\"ApiID\":\"200100\"}");
        }
        if (Input.GetKey(KeyCode.Escape))
        {
            NativeApi("{\"ApiDes\":\"返回键, BackkeyMove\",\"ApiID\":\"200101\"}");
        }
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            NativeApi("{\"ApiDes\":\"返回键弹上, BackkeyUp\",\"ApiID\":\"200102\"}");
        }
    }
    #endregion
}
