/*
 * Unity component that builds lookup tables from its inspector-filled arrays at Awake. Named child
 * Transforms, plus "self", go into m_ChildList, and keyed assets go into m_Assets; CPropBase reads
 * both through GetAttr and GetAsset. The component also relays messages to a single string handler
 * and runs an optional per-frame callback from Update.
 */
using LuaFramework;
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class CUnityBase : LuaBehaviour
{
    [Serializable]
    public class KVP
    {
        public string key;
        public UnityEngine.Object value;
    }

    public System.Action<string> m_MseeageAction;

    #region 属性
    public Vector3 m_Scale;          //缩放
    public Vector3 m_Position;

    private Transform _tran;

    private GameObject _gameObject;

    [SerializeField]
    protected KVP[] _Assets;

    [SerializeField]
    protected Transform[] _Attr;          //脚本挂载物体上面的属性

    /// <summary>
    /// Cached lazily on first access; the setter lets the cached value be overridden.
    /// </summary>
    public Transform m_Tran
    {
        get
        {
            if (_tran == null)
            {
                _tran = transform;
            }
            return _tran;
        }
        set { _tran = value; }
    }

    public GameObject m_GameObj
    {
        get
        {
            if (_gameObject == null)
            {
                _gameObject = gameObject;
            }
            return _gameObject;
        }
        set { _gameObject = value; }
    }
    #endregion

    public System.Action OnUpdate;

    public Dictionary<string, UnityEngine.Object> m_Assets;

    public Dictionary<string, Transform> m_ChildList;

    protected CUnityBase() { }

    /// <summary>
    /// "self" is added after the serialized entries, so Add throws if an attribute Transform is
    /// itself named self.
    /// </summary>
    protected new void Awake()
    {
        m_Position = m_Tran.localPosition;
        m_Scale = m_Tran.localScale;

        m_ChildList = new Dictionary<string, Transform>();

        AddToAttrList();
        m_ChildList.Add("self", m_Tran);

        AddToAssetsList();
    }

    protected virtual void Update()
    {
        if (OnUpdate != null)
            OnUpdate();
    }

    private void AddToAttrList()
    {
        if (_Attr.Length == 0)
            return;

        for (int i = 0; i < _Attr.Length; i++)
        {
            if (_Attr[i] != null)
            {
                // Entries are keyed by GameObject name, so a later entry with the same name
                // replaces an earlier one. Null slots are skipped.
                m_ChildList[_Attr[i].name] = _Attr[i];
            }
        }
    }

    private void AddToAssetsList()
    {
        if (_Assets.Length == 0)
            return;

        m_Assets = new Dictionary<string, UnityEngine.Object>();
        for (int i = 0; i < _Assets.Length; i++)
        {
            // With no serialized assets, m_Assets stays null. Duplicate keys make Add throw.
            m_Assets.Add(_Assets[i].key, _Assets[i].value);
        }
    }

    public Transform GetAttr(string attr)
    {
        if (m_ChildList.ContainsKey(attr))
        {
            return m_ChildList[attr];
        }

        // Falls back to a scene-wide search by name, which can return an object outside this
        // hierarchy.
        GameObject go = GameObject.Find(attr);

        if (go != null)
        {
            return go.transform;
        }

        return null;
    }

    public void OnMessage(string msg)
    {
        if (m_MseeageAction != null)
            m_MseeageAction(msg);
    }
}
