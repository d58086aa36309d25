// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour, coroutines and WaitForSeconds
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Lifecycle methods a component type declares (on itself or a base type, private or not).
    internal sealed class LifeInfo
    {
        static readonly Dictionary<Type, LifeInfo> s_Infos = new Dictionary<Type, LifeInfo>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        public MethodInfo Awake, OnEnable, OnDisable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDestroy,
            OnApplicationFocus, OnApplicationQuit;
        public bool Any;

        public static LifeInfo Get(Type t)
        {
            if (s_Infos.TryGetValue(t, out LifeInfo info)) return info;
            info = new LifeInfo();
            if (!(t == typeof(Transform) || t == typeof(RectTransform)))
            {
                info.Awake = Find(t, "Awake", 0); info.OnEnable = Find(t, "OnEnable", 0); info.OnDisable = Find(t, "OnDisable", 0);
                info.Start = Find(t, "Start", 0); info.Update = Find(t, "Update", 0); info.FixedUpdate = Find(t, "FixedUpdate", 0);
                info.LateUpdate = Find(t, "LateUpdate", 0); info.OnGUI = Find(t, "OnGUI", 0); info.OnDestroy = Find(t, "OnDestroy", 0);
                info.OnApplicationFocus = Find(t, "OnApplicationFocus", 1); info.OnApplicationQuit = Find(t, "OnApplicationQuit", 0);
            }
            info.Any = info.Awake != null || info.OnEnable != null || info.OnDisable != null || info.Start != null || info.Update != null
                || info.FixedUpdate != null || info.LateUpdate != null || info.OnGUI != null || info.OnDestroy != null
                || info.OnApplicationFocus != null || info.OnApplicationQuit != null;
            return s_Infos[t] = info;
        }

        // An instance method named name on t or its base types, with argc parameters or else none.
        public static MethodInfo Find(Type t, string name, int argc)
        {
            if (s_Methods.TryGetValue((t, name, argc), out MethodInfo m)) return m;
            m = FindExact(t, name, argc) ?? (argc > 0 ? FindExact(t, name, 0) : FindExact(t, name, 1));
            return s_Methods[(t, name, argc)] = m;
        }

        static MethodInfo FindExact(Type t, string name, int argc)
        {
            for (; t != null && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition) return m;
            return null;
        }
    }

    public class Component : Object
    {
        internal static readonly List<Component> s_Live = new List<Component>();

        internal GameObject m_GameObject;
        internal readonly LifeInfo m_Info;
        internal bool m_Awoken, m_EnabledState, m_Started, m_Dying;

        public Component() { m_Info = LifeInfo.Get(GetType()); }

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }

        internal virtual bool EnabledFlag { get { return true; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        // Runs Awake / OnEnable / OnDisable as the object's active state and enabled flag now require.
        internal void SyncState()
        {
            if (m_GameObject.m_IsAsset || m_Destroyed) return;
            bool active = m_GameObject.m_Hier && !m_Dying;
            if (!m_Info.Any)
            {
                if (!active) (this as MonoBehaviour)?.StopAllCoroutines();
                return;
            }
            if (active && !m_Awoken)
            {
                m_Awoken = true;
                EngineLoop.Call(this, m_Info.Awake, null);
                if (m_Destroyed) return;
                active = m_GameObject.m_Hier && !m_Dying;
            }
            bool want = active && EnabledFlag;
            if (want && !m_EnabledState)
            {
                m_EnabledState = true;
                if (!m_Started) EngineLoop.s_PendingStart.Add(this);
                EngineLoop.Call(this, m_Info.OnEnable, null);
            }
            else if (!want && m_EnabledState)
            {
                m_EnabledState = false;
                EngineLoop.Call(this, m_Info.OnDisable, null);
            }
            if (!active) (this as MonoBehaviour)?.StopAllCoroutines();
        }

        internal void CallOnDestroy()
        {
            if (m_Awoken && !m_GameObject.m_IsAsset) EngineLoop.Call(this, m_Info.OnDestroy, null);
        }

        internal void DestroyComponent()
        {
            m_Dying = true;
            SyncState();
            CallOnDestroy();
            m_GameObject.m_Components.Remove(this);
            s_Live.Remove(this);
            m_Destroyed = true;
            (this as MonoBehaviour)?.StopAllCoroutines();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        internal override bool EnabledFlag { get { return m_Enabled; } }

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                SyncState();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!m_GameObject.m_Hier)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineLoop.s_Coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in EngineLoop.s_Coroutines) if (co.m_Owner == this) co.m_Done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        readonly IEnumerator m_Routine;
        internal bool m_Done;
        internal double m_ResumeAt;     // scaled time at which the current wait is over

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }

        // Runs the routine to its next yield.
        internal void Step()
        {
            bool moved;
            try { moved = m_Routine.MoveNext(); }
            catch (Exception ex)
            {
                m_Done = true;
                Debug.LogException(ex, m_Owner);
                return;
            }
            // Any yielded value other than WaitForSeconds, including a nested Coroutine, resumes
            // on the next frame in this stub. Unity instead waits for a nested coroutine to
            // finish, and resumes WaitForEndOfFrame or WaitForFixedUpdate at their own points in
            // the frame.
            if (!moved) m_Done = true;
            else m_ResumeAt = Time.s_Time + (m_Routine.Current is WaitForSeconds w ? w.m_Seconds : 0);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
}
