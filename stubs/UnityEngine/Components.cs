// Stand-in for the Unity engine (UnityEngine): state-only rendering, audio, particle and animation components and assets
namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color = Color.white;

    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // Like Unity: the first read makes this renderer its own material.
        public Material material
        {
            get { return m_Material ?? (m_Material = new Material()); }
            set { m_Material = value; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }
        /// <summary>
        /// isPlaying stays true until Pause or Stop, since this stub has no clip that could run
        /// out; in Unity a non-looping source stops by itself at the end of its clip.
        /// </summary>
        public void Play() { m_Playing = true; }
        public void Pause() { m_Playing = false; }
        public void Stop() { m_Playing = false; }
    }

    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }

    // No particles are drawn; a system plays for its duration (unless looping), then carries out its stop action.
    public sealed class ParticleSystem : Component
    {
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] ParticleSystemStopAction m_StopAction;
        bool m_Playing;
        float m_Time;

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            public ParticleSystemStopAction stopAction { get { return m_System.m_StopAction; } set { m_System.m_StopAction = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public bool isPlaying { get { return m_Playing; } }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) { ps.m_Playing = true; ps.m_Time = 0f; }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.m_Playing = false;
        }

        public void Clear(bool withChildren = true) { }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        void OnEnable() { if (m_PlayOnAwake) Play(false); }

        void OnDisable() { m_Playing = false; }

        void Update()
        {
            if (!m_Playing || m_Loop) return;
            m_Time += Time.deltaTime;
            if (m_Time < m_Duration) return;
            m_Playing = false;
            // The Callback stop action does nothing here, while Unity sends
            // OnParticleSystemStopped to the object's scripts.
            if (m_StopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
            else if (m_StopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
        }
    }
}
