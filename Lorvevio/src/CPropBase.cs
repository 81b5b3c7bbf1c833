/*
 * Base class for script-side wrappers around pooled prefab instances. autoctor takes an instance
 * from the ResourceManager pool, caches its CUnityBase, GameObject and Transform, and parents it.
 * ReleaseMemory later deactivates the instance and returns it to the pool under the same _Path
 * key. Between those two calls the wrapper forwards lookups to the CUnityBase: named children,
 * serialized assets and the message handler. SetAttrVal is a separate static helper that writes a
 * Lua array of numbers, or a string, onto a Transform or one of its UI components.
 */
using LuaFramework;
using LuaInterface;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 自定义类型基类
/// </summary>
public abstract class CPropBase
{
    //属性
    public enum ValType
    {
        position,
        localPosition,
        localScale,
        rotation,
        worldRotation,
        color,
        texture,
        sizeDelta,
        text,
        sliderValue,
        fillAmount,
    };

    /// <summary>
    /// Reads Lua array slots starting at index 1, converting each with Convert.ToSingle.
    /// Position-like cases use slots 1 to 3, color uses slots 1 to 4 as RGBA, and text and the
    /// scalar cases use slot 1 only. obj must be a Transform, or a RectTransform for sizeDelta,
    /// because the as cast yields null for any other type and the assignment then fails.
    /// </summary>
    public static void SetAttrVal(ValType type, Object obj, LuaTable luaTable)
    {
        switch (type)
        {
            case ValType.localPosition:
                Vector3 localPosition = new Vector3();
                localPosition.x = System.Convert.ToSingle(luaTable[1]);
                localPosition.y = System.Convert.ToSingle(luaTable[2]);
                localPosition.z = System.Convert.ToSingle(luaTable[3]);
                (obj as Transform).localPosition = localPosition;
                break;
            case ValType.localScale:
                Vector3 localScale = new Vector3();
                localScale.x = System.Convert.ToSingle(luaTable[1]);
                localScale.y = System.Convert.ToSingle(luaTable[2]);
                localScale.z = System.Convert.ToSingle(luaTable[3]);
                (obj as Transform).localScale = localScale;
                break;
            // Sets localRotation from Euler angles in degrees; worldRotation below sets the world
            // rotation the same way. For example, {0, 90, 0} turns the object 90 degrees about its
            // Y axis.
            case ValType.rotation:
                Vector3 localEuler = new Vector3();
                localEuler.x = System.Convert.ToSingle(luaTable[1]);
                localEuler.y = System.Convert.ToSingle(luaTable[2]);
                localEuler.z = System.Convert.ToSingle(luaTable[3]);
                (obj as Transform).localRotation = Quaternion.Euler(localEuler);
                break;
            // Vector4 converts implicitly to Color, so x, y, z and w become r, g, b and a. The
            // graphic is looked up on the Transform's own GameObject.
            case ValType.color:
                Vector4 color = new Vector4();
                color.x = System.Convert.ToSingle(luaTable[1]);
                color.y = System.Convert.ToSingle(luaTable[2]);
                color.z = System.Convert.ToSingle(luaTable[3]);
                color.w = System.Convert.ToSingle(luaTable[4]);
                ((obj as Transform).GetComponent<MaskableGraphic>()).color = color;
                break;
            case ValType.texture:
                break;
            // sizeDelta is a Vector2, so only x and y take effect. The third slot is read but
            // dropped by the implicit conversion.
            case ValType.sizeDelta:
                Vector3 sizeDelta = new Vector3();
                sizeDelta.x = System.Convert.ToSingle(luaTable[1]);
                sizeDelta.y = System.Convert.ToSingle(luaTable[2]);
                sizeDelta.z = System.Convert.ToSingle(luaTable[3]);
                (obj as RectTransform).sizeDelta = sizeDelta;
                break;
            case ValType.text:
                (obj as Transform).GetComponent<Text>().text = (string)luaTable[1];
                break;
            case ValType.fillAmount:
                (obj as Transform).GetComponent<Image>().fillAmount = System.Convert.ToSingle(luaTable[1]);
                break;
            case ValType.sliderValue:
                (obj as Transform).GetComponent<Slider>().value = System.Convert.ToSingle(luaTable[1]);
                break;
            case ValType.worldRotation:
                Vector3 worldEuler = new Vector3();
                worldEuler.x = System.Convert.ToSingle(luaTable[1]);
                worldEuler.y = System.Convert.ToSingle(luaTable[2]);
                worldEuler.z = System.Convert.ToSingle(luaTable[3]);
                (obj as Transform).rotation = Quaternion.Euler(worldEuler);
                break;
            case ValType.position:
                Vector3 position = new Vector3();
                position.x = System.Convert.ToSingle(luaTable[1]);
                position.y = System.Convert.ToSingle(luaTable[2]);
                position.z = System.Convert.ToSingle(luaTable[3]);
                (obj as Transform).position = position;
                break;
            default:
                break;
        }
    }

    public CUnityBase m_Obj;
    public GameObject m_GameObj;
    public Transform m_Tran;

    protected CPropBase() { }

    public virtual void Init() { }

    public virtual void Release() { }

    ResourceManager m_PoolMgr;
    public string _Path;

    #region 各种方法

    /// <summary>
    /// 获取脚本挂载物体下面的属性
    /// </summary>
    public Transform GetAttr(string attr)
    {
        if (m_Obj != null)
        {
            return m_Obj.GetAttr(attr);
        }

        return null;
    }

    /// <summary>
    /// Returns null both when no CUnityBase is attached and when the key is absent, so callers
    /// cannot tell these two cases apart.
    /// </summary>
    public Object GetAsset(string key)
    {
        Object val = null;

        if (m_Obj != null)
        {
            if (m_Obj.m_Assets.TryGetValue(key, out val))
            {
                return val;
            }

            return null;
        }

        return null;
    }

    /// <summary>
    /// The pool key depends on the mode. In debug mode the path is only lower-cased. Otherwise both
    /// slash kinds become underscores, so "UI\Panel/Main" becomes "UI/Panel/Main", then
    /// "UI_Panel_Main", then "ui_panel_main". ReleaseMemory reuses this _Path, so it must stay
    /// unchanged between the two calls.
    /// </summary>
    public virtual CUnityBase autoctor(Transform parent, string path)
    {
        //bundle加载路径为全路径+名字
        //assetbundle加载路径为bundle+名字
        if (AppConst.DebugMode)
            _Path = path.ToLower();
        else
            _Path = path.Replace("\\", "/").Replace("/", "_").ToLower();

        //从Pool中取
        m_PoolMgr = AppFacade.Instance.GetManager<ResourceManager>("ResourceManager");
        // The pooled object must carry a CUnityBase, because the three cached references below all
        // come from it.
        GameObject tempGo = m_PoolMgr.Get(_Path);

        m_Obj = tempGo.GetComponent<CUnityBase>();
        m_GameObj = m_Obj.m_GameObj;
        m_Tran = m_Obj.m_Tran;

        // SetParent with a single argument keeps the world position, so the local coordinates
        // change to suit the new parent.
        m_Obj.m_Tran.SetParent(parent);

        return m_Obj;
    }

    /// <summary>
    /// 初始化消息处理，监听lua传过来的方法
    /// </summary>
    public void RegisterMessage(System.Action<string> action)
    {
        if (m_Obj != null)
        {
            // Replaces any earlier handler; CUnityBase.OnMessage calls it with each incoming
            // string. This does nothing until autoctor has set m_Obj.
            m_Obj.m_MseeageAction = action;
        }
    }

    public void RemoveMessage()
    {
        if (m_Obj != null)
        {
            m_Obj.m_MseeageAction = null;
        }
    }

    /// <summary>
    /// 释放内存
    /// </summary>
    IEnumerator InnerReleaseMemory(float delay)
    {
        //请求释放内存
        if (delay != 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // The object is deactivated before it goes back to the pool, so it disappears this frame
        // even if Release throws. On a failed Release the object is destroyed instead, the
        // exception is rethrown, and the cached references stay set.
        m_Obj.m_GameObj.SetActive(false);

        try
        {
            m_PoolMgr.Release(_Path, m_Obj.gameObject);
        }
        catch (System.Exception)
        {
            Object.Destroy(m_Obj.gameObject);

            throw;
        }

        // Clearing the references makes later GetAttr, GetAsset and RegisterMessage calls return
        // null or do nothing. It also means each autoctor call can be released only once.
        m_Obj = null;
        m_GameObj = null;
        m_Tran = null;

        yield return null;
    }

    public void ReleaseMemory(float delay)
    {
        // The coroutine runs on CUnityRoot because CPropBase is not a MonoBehaviour. With a delay
        // of 0 nothing is yielded before the release, so the release finishes before
        // StartCoroutine returns.
        CUnityRoot.instance.StartCoroutine(InnerReleaseMemory(delay));
    }

    public void ReleaseMemory()
    {
        CUnityRoot.instance.StartCoroutine(InnerReleaseMemory(0));
    }

    #endregion
}
