// Stand-in for the Unity engine: objects, GameObject, components, transform hierarchy and message methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        static int s_ids;
        int m_id = ++s_ids;
        string m_name = "";
        internal bool destroyed;

        public string name { get { return this is Component c && c.go != null ? c.go.name : m_name; } set { if (this is Component c && c.go != null) c.go.name = value; else m_name = value; } }
        /// <summary>
        /// Only stored here. Unity uses these flags to hide objects or skip saving them, and
        /// nothing in this file reads them.
        /// </summary>
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return m_id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return (other == null || other is Object) && this == (other as Object); }
        public override int GetHashCode() { return m_id; }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object x, Object y) { bool a = IsNull(x), b = IsNull(y); return a || b ? a && b : ReferenceEquals(x, y); }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // Like the engine, Destroy takes effect at the end of the frame.
        public static void Destroy(Object obj) { if (!IsNull(obj) && !EngineHost.pending.Contains(obj)) EngineHost.pending.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.Kill(); }
        internal virtual void Kill() { destroyed = true; }
        /// <summary>
        /// An empty body, where Unity marks the target to be kept when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var g in EngineHost.objects.ToArray())
            {
                if (!g.activeInHierarchy) continue;
                if (g is T t) return t;
                foreach (var c in g.comps) if (c is T ct) return ct;
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static Object Instantiate(Object original) { return Instantiate(original, null); }
        public static Object Instantiate(Object original, Transform parent)
        {
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // An object that is neither a GameObject nor a component is copied with
                // MemberwiseClone, so its reference fields and arrays stay shared with the
                // original, unlike Unity's serialized copy.
                var o = (Object)original.MemberwiseClone();
                o.m_id = ++s_ids; o.m_name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>();
            var clone = src.CloneTree(map, null);
            clone.name = src.name + "(Clone)";
            // References to the original's own objects are pointed at the copies.
            foreach (var n in map.Values.OfType<Component>())
                for (var t = n.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(n) is Object v && map.TryGetValue(v, out var r)) f.SetValue(n, r);
                        else if (f.GetValue(n) is Object[] a) for (int i = 0; i < a.Length; i++) if (a[i] is Object e && map.TryGetValue(e, out var ra)) a[i] = ra;
            if (parent != null) clone.transform.SetParent(parent, false);
            clone.RefreshTree();
            return original is Component ? map[original] : clone;
        }

        // A copy as the engine makes it: engine components keep all their state, scripts their serialized fields.
        internal static Component CloneComponent(Component c, Dictionary<Object, Object> map)
        {
            var n = (Component)Activator.CreateInstance(c.GetType(), true);
            map[c] = n;
            for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t.Assembly != typeof(Object).Assembly && (f.IsInitOnly || !Serialized(f) || !Serialized(f.FieldType))) continue;
                    var v = f.GetValue(c);
                    if (v is Array a) v = a.Clone();
                    else if (v is IList && v.GetType().IsGenericType) v = Activator.CreateInstance(v.GetType(), v);
                    f.SetValue(n, v);
                }
            return n;
        }
        internal static bool Serialized(FieldInfo f) { return f.IsPublic && !f.IsNotSerialized || f.IsDefined(typeof(SerializeField), false); }
        static bool Serialized(Type t)
        {
            if (t.IsArray) return Serialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool isAsset;
        bool m_active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            transform = new Transform { go = this };
            comps.Add(transform);
            if (!asset) EngineHost.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy { get { return !isAsset && !destroyed && ActiveChain; } }
        internal bool ActiveChain { get { return m_active && (transform.p == null || transform.p.gameObject.ActiveChain); } }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            RefreshTree();
        }

        internal void RefreshTree()
        {
            foreach (var c in comps.ToArray()) c.Refresh();
            foreach (var k in transform.kids.ToArray()) k.gameObject.RefreshTree();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            // As the engine's serializer does, serialized array fields start empty, not null.
            for (var t = componentType; t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.FieldType.IsArray && f.GetValue(c) == null && Serialized(f))
                        f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            if (c is Transform nt)
            {
                // A RectTransform takes the place of the plain Transform.
                var old = transform;
                nt.p = old.p; nt.kids = old.kids; nt.lp = old.lp; nt.lr = old.lr; nt.ls = old.ls;
                if (nt.p != null) nt.p.kids[nt.p.kids.IndexOf(old)] = nt;
                foreach (var k in nt.kids) k.p = nt;
                comps[0] = transform = nt;
                return nt;
            }
            comps.Add(c);
            c.Refresh();
            return c;
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default(T); }
        public T GetComponentInChildren<T>() { var a = GetComponentsInChildren<T>(); return a.Length > 0 ? a[0] : default(T); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }
        void Collect<T>(List<T> list, bool all)
        {
            if (!all && !ActiveChain) return;
            list.AddRange(comps.OfType<T>());
            foreach (var k in transform.kids) k.gameObject.Collect(list, all);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.p)
                if (t.gameObject.ActiveChain) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            foreach (var g in EngineHost.objects.ToArray())
                if (g.activeInHierarchy && (g.name == name || ("/" + g.transform.Path()).EndsWith("/" + name.TrimStart('/')))) return g;
            return null;
        }

        internal override void Kill()
        {
            if (destroyed) return;
            foreach (var c in comps.ToArray()) if (c is Transform) c.destroyed = true; else c.Kill();
            foreach (var k in transform.kids.ToArray()) k.gameObject.Kill();
            destroyed = true;
            transform.p?.kids.Remove(transform);
            EngineHost.objects.Remove(this);
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
        {
            var g = new GameObject(name) { m_active = m_active };
            map[this] = g;
            g.comps.Clear();
            foreach (var c in comps) { var n = CloneComponent(c, map); n.go = g; g.comps.Add(n); }
            var t = g.transform = (Transform)g.comps[0];
            t.kids = new List<Transform>();
            t.p = parent;
            parent?.kids.Add(t);
            foreach (var k in transform.kids) k.gameObject.CloneTree(map, t);
            return g;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, live, started;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }

        // Awake on first activation, then OnEnable/OnDisable as the component becomes live or not.
        internal void Refresh()
        {
            var mb = this as MonoBehaviour;
            if (destroyed || mb == null || go.isAsset) return;
            if (go.activeInHierarchy && !awoken) { awoken = true; Send("Awake"); if (destroyed) return; }
            bool want = go.activeInHierarchy && mb.enabled;
            if (want != live) { live = want; Send(want ? "OnEnable" : "OnDisable"); }
            if (!go.activeInHierarchy) mb.StopAllCoroutines();
        }

        internal override void Kill()
        {
            if (destroyed) return;
            if (live) { live = false; Send("OnDisable"); }
            if (awoken) Send("OnDestroy");
            destroyed = true;
            go.comps.Remove(this);
            (this as MonoBehaviour)?.StopAllCoroutines();
        }

        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_msgs = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // Message methods are found by name, any visibility, most-derived class first.
        internal void Send(string msg, params object[] args)
        {
            if (!(this is MonoBehaviour)) return;
            var type = GetType();
            if (!s_msgs.TryGetValue(type, out var d)) s_msgs[type] = d = new Dictionary<string, MethodInfo>();
            if (!d.TryGetValue(msg, out var m))
            {
                for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == msg && !x.IsAbstract && x.GetParameters().Length <= args.Length);
                d[msg] = m;
            }
            if (m == null) return;
            try
            {
                var r = m.Invoke(this, m.GetParameters().Length == 0 ? null : args);
                // Any message that returns an IEnumerator is started as a coroutine, Awake and
                // OnEnable included, which Unity does not run as coroutines.
                if (r is IEnumerator e) ((MonoBehaviour)this).StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform p;
        internal List<Transform> kids = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Transform parent { get { return p; } set { SetParent(value); } }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/')) if ((t = t.kids.Find(k => k.name == part)) == null) return null;
            return t;
        }
        internal string Path() { return p == null ? name : p.Path() + "/" + name; }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Matrix4x4 localToWorldMatrix { get { var m = Matrix4x4.TRS(lp, lr, ls); return p == null ? m : p.localToWorldMatrix * m; } }
        public Vector3 position
        {
            get { return p == null ? lp : p.localToWorldMatrix.MultiplyPoint3x4(lp); }
            set { lp = p == null ? value : p.localToWorldMatrix.inverse.MultiplyPoint3x4(value); }
        }
        public Quaternion rotation
        {
            get { return p == null ? lr : p.rotation * lr; }
            set { lr = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
        }
        internal Vector3 lossyScale { get { return p == null ? ls : Vector3.Scale(p.lossyScale, ls); } }

        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            for (var q = parent; q != null; q = q.p) if (q == this) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            p?.kids.Remove(this);
            p = parent;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                if (p != null) { var s = p.lossyScale; ws = new Vector3(s.x == 0 ? ws.x : ws.x / s.x, s.y == 0 ? ws.y : ws.y / s.y, s.z == 0 ? ws.z : ws.z / s.z); }
                ls = ws;
            }
            gameObject.RefreshTree();
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled { get { return m_enabled; } set { if (m_enabled == value) return; m_enabled = value; Refresh(); } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
            var co = new Coroutine(this, routine);
            EngineHost.routines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { foreach (var co in EngineHost.routines) if (co.owner == (object)this) co.done = true; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
