// Stand-in for the Unity engine (UnityEngine): the player loop (EngineLoop, stand-in-only) and Time
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        static float s_TimeScale = 1f;

        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            s_Time = 0;
            s_TimeScale = 1f;
            deltaTime = unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class EngineLoop
    {
        internal static readonly List<Component> s_PendingStart = new List<Component>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static double s_FixedAccum;

        public static bool BuildingAssets { get; set; }

        public static event Action Updated;

        public static void Frame(float dt)
        {
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.s_Time += Time.deltaTime;

            while (s_PendingStart.Count > 0)
            {
                Component[] starts = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (Component c in starts)
                {
                    if (c.m_Started || c.m_Destroyed || !c.m_EnabledState) continue;
                    c.m_Started = true;
                    Call(c, c.m_Info.Start, null);
                }
            }
            RemoteSettings.FetchOnce();

            s_FixedAccum += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // Every accumulated fixed step runs, with no cap per frame; Unity clamps a frame's
            // delta to Time.maximumDeltaTime, which limits how many FixedUpdate steps one long
            // frame can trigger.
            while (s_FixedAccum >= Time.fixedDeltaTime - 1e-6)
            {
                s_FixedAccum -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Pass(i => i.FixedUpdate);
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;

            Pass(i => i.Update);
            RunCoroutines();
            if (Updated != null)
                foreach (Action a in Updated.GetInvocationList())
                {
                    try { a(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            Pass(i => i.LateUpdate);
            // OnGUI runs once per frame here; Unity calls it once per GUI event, such as layout
            // and repaint, so usually several times a frame.
            Pass(i => i.OnGUI);

            while (s_PendingDestroy.Count > 0)
            {
                Object[] list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in list) Object.DestroyNow(o);
            }
        }

        static void Pass(Func<LifeInfo, MethodInfo> method)
        {
            foreach (Component c in Component.s_Live.ToArray())
            {
                MethodInfo m = method(c.m_Info);
                if (m != null && c.m_Started && c.m_EnabledState && !c.m_Destroyed) Call(c, m, null);
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (!co.m_Done && Time.s_Time >= co.m_ResumeAt) co.Step();
            s_Coroutines.RemoveAll(co => co.m_Done);
        }

        // Calls a game method; an exception is logged and play goes on.
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e)
            {
                Debug.LogException(e, target as Object);
                return null;
            }
        }

        public static void Focus(bool hasFocus)
        {
            if (!hasFocus) Broadcast(i => i.OnApplicationFocus, false);
            if (hasFocus) Broadcast(i => i.OnApplicationFocus, true);
            if (!hasFocus) PlayerPrefs.Save();
        }

        public static void Quit()
        {
            Broadcast(i => i.OnApplicationQuit, null);
            PlayerPrefs.Save();
        }

        static void Broadcast(Func<LifeInfo, MethodInfo> method, object arg)
        {
            foreach (Component c in Component.s_Live.ToArray())
            {
                MethodInfo m = method(c.m_Info);
                if (m != null && c.m_Awoken && !c.m_Destroyed && c.gameObject.m_Hier)
                    Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_Live.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent is null) Object.DestroyNow(go);
            s_PendingStart.Clear();
            s_PendingDestroy.Clear();
            s_Coroutines.Clear();
            s_FixedAccum = 0;
            RemoteSettings.s_Fetched = false;
            SceneManagement.SceneManager.Init();
            Resources.s_Assets.Clear();
            Time.Reset();
            Input.SetTouches();
        }
    }
}
