using UnityEngine;
using LuaFramework;

/// <summary>
/// Marks the framework's managers.
/// </summary>
public interface IManager
{
}

/// <summary>
/// Base of the framework's managers and views: the shared managers, found in AppFacade on first use.
/// </summary>
public class Base : MonoBehaviour
{
    private LuaManager m_LuaMgr;
    private ResourceManager m_ResMgr;
    private ObjectPoolManager m_ObjectPoolMgr;

    public LuaManager LuaManager
    {
        get { return m_LuaMgr ?? (m_LuaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager")); }
    }

    public ResourceManager ResManager
    {
        get { return m_ResMgr ?? (m_ResMgr = AppFacade.Instance.GetManager<ResourceManager>("ResourceManager")); }
    }

    public ObjectPoolManager ObjPoolManager
    {
        get { return m_ObjectPoolMgr ?? (m_ObjectPoolMgr = AppFacade.Instance.GetManager<ObjectPoolManager>("ObjectPoolManager")); }
    }
}
