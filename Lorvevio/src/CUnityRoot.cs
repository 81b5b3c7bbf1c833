/*
 * Root component that starts the app framework and holds the static instance that other code uses
 * to find scene nodes. Start turns off a tolua index-error flag, publishes instance, starts
 * AppFacade, and runs a coroutine. The coroutine first reads a "parameter" file from streaming
 * assets to set AppConst.RecieveShadow, then asks ResourceManager to collect garbage every two
 * seconds. On pause it stops HiAR recognition if it is running, and on resume it restarts it only
 * if this class stopped it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using LuaFramework;

public class CUnityRoot : CUnityBase {
    public static CUnityRoot instance;

    // Use this for initialization
    void Start() {
        LuaDLL.tolua_setflag(ToLuaFlags.INDEX_ERROR, false);
        // Set in Start, so code that reads instance before this runs sees null.
        instance = this;
        AppFacade.Instance.StartUp();
        StartCoroutine(GarbageCollect());
    }

    IEnumerator GarbageCollect()
    {
        string streamingpath = Application.streamingAssetsPath + "/parameter";
        WWW www = new WWW(streamingpath);
        yield return www;
        // RecieveShadow becomes true only when the file text is exactly "0"; a read error leaves
        // it unchanged.
        if (www.error == null)
        {
            AppConst.RecieveShadow = www.text == "0";
        }
        www.Dispose();
        // The loop never exits and stops only when Unity stops the coroutine, as when this object
        // is destroyed or deactivated.
        while (true)
        {
            yield return new WaitForSeconds(2f);
            if(ResourceManager.instance!=null)
                ResourceManager.instance.GarbageCollect(false);
        }
    }
    /// <summary>
    /// 切换摄像头
    /// </summary>
    public void SwitchCamera()
    {
        (HiAREngine.instance as HiAREngineBehaviour).SwitchCamera();
    }

    /// <summary>
    /// Marks that the pause stopped recognition, so a resume does not start recognition that was
    /// already off.
    /// </summary>
    bool recoStoppedOnPause;
    void OnApplicationPause(bool paused)
    {
        HiAREngineBehaviour engine = HiAREngine.instance as HiAREngineBehaviour;
        if (paused)
        {
            if (engine.isReco)
            {
                engine.stopreco();
                recoStoppedOnPause = true;
            }
        }
        else
        {
            if(recoStoppedOnPause)
            {
                engine.startreco();
                recoStoppedOnPause = false;
            }
        }
    }
}
