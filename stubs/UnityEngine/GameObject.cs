// Stand-in for the Unity engine (UnityEngine): GameObject (components, active state, Find, tags, SendMessage)
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_Live = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal string m_Tag = "Untagged";
        internal int m_Layer;
        internal bool m_ActiveSelf = true;
        internal bool m_Hier;          // active in hierarchy (kept up to date by Sync); false for assets
        internal bool m_Dying;         // being destroyed: counts as inactive
        internal readonly bool m_IsAsset;
        internal int m_SceneHandle;

        public GameObject(string name) : this(name, EngineLoop.BuildingAssets, false)
        {
            m_Hier = !m_IsAsset;
            if (!m_IsAsset) m_SceneHandle = SceneManagement.SceneManager.s_ActiveHandle;
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset, bool rect)
        {
            m_Name = name;
            m_IsAsset = asset;
            if (!asset) s_Live.Add(this);
            m_Transform = (Transform)AttachNew(rect ? typeof(RectTransform) : typeof(Transform));
        }

        // Creates and attaches a component without lifecycle calls.
        internal Component AttachNew(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (!m_IsAsset) Component.s_Live.Add(c);
            return c;
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is stored; Unity rejects a tag that is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        /// <summary>
        /// Any int is stored; Unity only accepts layers 0 to 31 and reports an error otherwise.
        /// </summary>
        public int layer { get { return m_Layer; } set { m_Layer = value; } }
        public bool activeInHierarchy { get { return m_Hier; } }
        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(transform.root.gameObject.m_SceneHandle); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Sync(this);
        }

        // Brings activeInHierarchy of go and its subtree up to date, then runs Awake/OnEnable/OnDisable
        // parent first: as in Unity, a callback already sees the new state of the whole subtree.
        internal static void Sync(GameObject go)
        {
            var changed = new List<GameObject>();
            Mark(go, changed);
            foreach (GameObject g in changed)
                foreach (Component c in g.m_Components.ToArray())
                    c.SyncState();
        }

        static void Mark(GameObject go, List<GameObject> changed)
        {
            Transform p = go.m_Transform.m_Parent;
            bool hier = go.m_ActiveSelf && !go.m_Dying && !go.m_IsAsset && (p is null || p.m_GameObject.m_Hier);
            if (hier == go.m_Hier) return;
            go.m_Hier = hier;
            changed.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
                Mark(child.m_GameObject, changed);
        }

        internal void DestroyTree()
        {
            var all = new List<GameObject>();
            Collect(this, all);
            foreach (GameObject g in all) g.m_Dying = true;
            Sync(this);
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (!c.m_Destroyed) c.CallOnDestroy();
            Transform p = m_Transform.m_Parent;
            if (!(p is null)) p.m_Children.Remove(m_Transform);
            m_Transform.m_Parent = null;
            foreach (GameObject g in all)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) { c.m_Destroyed = true; (c as MonoBehaviour)?.StopAllCoroutines(); }
            }
            s_Live.RemoveAll(g => g.m_Destroyed);
            Component.s_Live.RemoveAll(c => c.m_Destroyed);
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform t in go.m_Transform.m_Children) Collect(t.m_GameObject, all);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (!(m_Transform is RectTransform)) ReplaceTransform();
                return m_Transform;
            }
            // A second Transform would be attached here as well; Unity refuses to add a Transform
            // to an object that already has one.
            Component c = AttachNew(componentType);
            c.SyncState();
            return c;
        }

        void ReplaceTransform()
        {
            Transform old = m_Transform;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform ch in rt.m_Children) ch.m_Parent = rt;
            if (!(old.m_Parent is null)) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            m_Components[m_Components.IndexOf(old)] = rt;
            int i = Component.s_Live.IndexOf(old);
            if (i >= 0) Component.s_Live[i] = rt;
            old.m_Destroyed = true;
            m_Transform = rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (c is T t) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !m_Hier) return default(T);
            T t = GetComponent<T>();
            if (t != null) return t;
            foreach (Transform ch in m_Transform.m_Children)
            {
                t = ch.m_GameObject.GetComponentInChildren<T>(includeInactive);
                if (t != null) return t;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            AddInChildren(includeInactive, results);
        }

        void AddInChildren<T>(bool includeInactive, List<T> results)
        {
            if (!includeInactive && !m_Hier) return;
            foreach (Component c in m_Components) if (c is T t) results.Add(t);
            foreach (Transform ch in m_Transform.m_Children) ch.m_GameObject.AddInChildren(includeInactive, results);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
            {
                if (!t.m_GameObject.m_Hier) continue;
                T c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (m_Hier)
            {
                foreach (Component c in m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                    MethodInfo m = LifeInfo.Find(c.GetType(), methodName, value == null ? 0 : 1);
                    if (m == null) continue;
                    received = true;
                    EngineLoop.Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (name.StartsWith("/"))
            {
                string[] parts = name.Substring(1).Split(new[] { '/' }, 2);
                foreach (GameObject go in s_Live)
                {
                    if (!(go.m_Transform.m_Parent is null) || go.m_Name != parts[0]) continue;
                    Transform t = parts.Length > 1 ? go.m_Transform.Find(parts[1]) : go.m_Transform;
                    if (!(t is null) && t.m_GameObject.m_Hier) return t.m_GameObject;
                }
                return null;
            }
            string[] split = name.Split(new[] { '/' }, 2);
            foreach (GameObject go in s_Live)
            {
                if (go.m_Name != split[0] || !go.m_Hier) continue;
                Transform t = split.Length > 1 ? go.m_Transform.Find(split[1]) : go.m_Transform;
                if (!(t is null) && t.m_GameObject.m_Hier) return t.m_GameObject;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // Any tag string is searched for, and no match gives null; Unity throws for a tag that
            // is not defined in the project.
            foreach (GameObject go in s_Live) if (go.m_Hier && go.m_Tag == tag) return go;
            return null;
        }

    }
}
