using System.Collections.Generic;
using UnityEngine;
using LuaFramework;

/// <summary>
/// Registry of the managers: each is a component of one manager object, kept under its type name.
/// </summary>
public class Facade
{
    protected GameObject m_GameManager;
    protected Dictionary<string, object> m_Managers = new Dictionary<string, object>();

    protected T AddManager<T>(string typeName) where T : Component
    {
        T manager = m_GameManager.AddComponent<T>();
        m_Managers[typeName] = manager;
        return manager;
    }

    /// <summary>
    /// Null when nothing is registered under typeName, e.g. before StartUp.
    /// </summary>
    public T GetManager<T>(string typeName) where T : class
    {
        object manager;
        m_Managers.TryGetValue(typeName, out manager);
        return manager as T;
    }
}

public class AppFacade : Facade
{
    static AppFacade _instance;
    public static AppFacade Instance
    {
        get { return _instance ?? (_instance = new AppFacade()); }
    }

    /// <summary>
    /// Builds the "GameManager" object with every manager. GameManager comes last: its Awake starts
    /// Lua and the resource manager through the others. A second StartUp starts a new set.
    /// </summary>
    public void StartUp()
    {
        m_Managers.Clear();
        m_GameManager = new GameObject("GameManager");
        AddManager<LuaManager>("LuaManager");
        AddManager<ObjectPoolManager>("ObjectPoolManager");
        AddManager<ResourceManager>("ResourceManager");
        AddManager<GameManager>("GameManager");
    }
}
