// Stand-in for the Unity engine (UnityEngine): scenes (SceneManagement), Resources, ScriptableObject, AsyncOperation
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction { }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> s_Assets = new Dictionary<string, GameObject>();

        /// <summary>
        /// Register is not part of Unity: Load here finds only objects registered under a path,
        /// whereas Unity loads assets from the project's Resources folders.
        /// </summary>
        public static void Register(string path, GameObject prefab) { s_Assets[path] = prefab; }

        public static T Load<T>(string path) where T : Object
        {
            if (!s_Assets.TryGetValue(path, out GameObject go) || go == null) return null;
            if (go is T t) return t;
            return go.GetComponent<T>();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineLoop.Call(so, LifeInfo.Find(type, "Awake", 0), null);
            EngineLoop.Call(so, LifeInfo.Find(type, "OnEnable", 0), null);
            return so;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        SceneManager.SceneData Data { get { return SceneManager.s_Data.TryGetValue(m_Handle, out var d) ? d : null; } }

        public int handle { get { return m_Handle; } }
        public bool isLoaded { get { return Data?.loaded ?? false; } }
        public bool IsValid() { return isLoaded; }

        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return GameObject.s_Live.FindAll(go => go.transform.m_Parent is null && go.m_SceneHandle == h).ToArray();
        }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public bool loaded = true;
        }

        internal static readonly Dictionary<int, SceneData> s_Data = new Dictionary<int, SceneData>();
        static readonly List<int> s_Loaded = new List<int>();
        static int s_NextHandle;
        internal static int s_ActiveHandle, s_DdolHandle;

        static SceneManager() { Init(); }

        internal static void Init()
        {
            s_Data.Clear();
            s_Loaded.Clear();
            s_DdolHandle = ++s_NextHandle;
            s_Data[s_DdolHandle] = new SceneData();
            s_ActiveHandle = CreateScene("Boot").handle;
        }

        public static Scene GetActiveScene() { return new Scene(s_ActiveHandle); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.handle == s_DdolHandle) return false;
            s_ActiveHandle = scene.handle;
            return true;
        }

        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index]); }

        /// <summary>
        /// sceneName is ignored in this stub, while Unity gives the new scene that name.
        /// </summary>
        public static Scene CreateScene(string sceneName)
        {
            int h = ++s_NextHandle;
            s_Data[h] = new SceneData();
            s_Loaded.Add(h);
            return new Scene(h);
        }

        // The scene's objects are destroyed at the end of the frame; DontDestroyOnLoad ones live in their own scene.
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || scene.handle == s_DdolHandle) return null;
            foreach (GameObject go in scene.GetRootGameObjects()) Object.Destroy(go);
            s_Data[scene.handle].loaded = false;
            s_Loaded.Remove(scene.handle);
            if (s_ActiveHandle == scene.handle) s_ActiveHandle = s_Loaded[0];
            return new AsyncOperation();
        }
    }
}
