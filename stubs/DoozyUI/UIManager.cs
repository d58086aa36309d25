// Stand-in for DoozyUI: UIManager (UI elements by name and category, sound and music switches, button clicks, game events) and UICanvas.
using System.Collections.Generic;
using UnityEngine;

namespace DoozyUI
{
    public class UIManager : MonoBehaviour
    {
        static UIManager s_Instance;

        public bool isMusicOn = true;
        public bool isSoundOn = true;
        [SerializeField] bool buttonClicksDisabled;
        [SerializeField] string currentMusic;
        [SerializeField] AudioSource musicAudioSource;

        public static event System.Action<string> OnGameEvent;

        // The one in the scene, or one made on first use on a kept object.
        public static UIManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    GameObject go = new GameObject("UIManager");
                    DontDestroyOnLoad(go);
                    s_Instance = go.AddComponent<UIManager>();
                }
                return s_Instance;
            }
        }

        public bool ButtonClicksDisabled
        {
            get { return buttonClicksDisabled; }
        }

        public static AudioSource MusicAudioSource
        {
            get
            {
                UIManager m = Instance;
                if (m.musicAudioSource == null) m.musicAudioSource = m.gameObject.AddComponent<AudioSource>();
                return m.musicAudioSource;
            }
        }

        void Awake()
        {
            if (s_Instance == null) s_Instance = this;
        }

        public static void PlaySound(string soundName)
        {
            if (!Instance.isSoundOn) return;
            // Only logs the name; DoozyUI would play the named sound.
            Debug.Log("[DoozyUI] PlaySound " + soundName);
        }

        public static void PlayMusic(string musicName, bool loop = true)
        {
            Instance.currentMusic = musicName;
            if (!Instance.isMusicOn) return;
            Debug.Log("[DoozyUI] PlayMusic " + musicName);
            // The loop argument is ignored and no clip is loaded here, so the source plays
            // whatever clip it already holds, if any; DoozyUI would play the named music.
            MusicAudioSource.Play();
        }

        public static void StopMusic()
        {
            Instance.currentMusic = null;
            Debug.Log("[DoozyUI] StopMusic");
            MusicAudioSource.Stop();
        }

        // Switches music on or off; switching on plays the music that was last asked for.
        public static void ToggleMusic()
        {
            UIManager m = Instance;
            m.isMusicOn = !m.isMusicOn;
            Debug.Log("[DoozyUI] Music " + (m.isMusicOn ? "on" : "off"));
            if (!m.isMusicOn)
                MusicAudioSource.Stop();
            else if (!string.IsNullOrEmpty(m.currentMusic))
                PlayMusic(m.currentMusic);
        }

        public static void ToggleSound()
        {
            UIManager m = Instance;
            m.isSoundOn = !m.isSoundOn;
            Debug.Log("[DoozyUI] Sound " + (m.isSoundOn ? "on" : "off"));
        }

        public static void DisableButtonClicks()
        {
            Instance.buttonClicksDisabled = true;
        }

        public static void EnableButtonClicks()
        {
            Instance.buttonClicksDisabled = false;
        }

        // The first live master canvas; with createIfMissing one is made when there is none.
        public static UICanvas GetMasterCanvas(bool createIfMissing = false)
        {
            foreach (UICanvas c in UICanvas.Live())
            {
                if (c.isMasterCanvas) return c;
            }
            if (!createIfMissing) return null;
            GameObject go = new GameObject("MasterCanvas");
            go.AddComponent<Canvas>();
            UICanvas canvas = go.AddComponent<UICanvas>();
            canvas.isMasterCanvas = true;
            return canvas;
        }

        // Every live UIElement with this name and category, active or not.
        public static List<UIElement> GetUiElements(string elementName, string elementCategory)
        {
            List<UIElement> list = new List<UIElement>();
            foreach (UIElement e in UIElement.Live())
            {
                if (e.elementName == elementName && e.elementCategory == elementCategory) list.Add(e);
            }
            return list;
        }

        public static void ShowUiElement(string elementName, string elementCategory, bool instantAction = false)
        {
            foreach (UIElement e in GetUiElements(elementName, elementCategory)) e.Show(instantAction);
        }

        public static void HideUiElement(string elementName, string elementCategory, bool instantAction = false)
        {
            foreach (UIElement e in GetUiElements(elementName, elementCategory)) e.Hide(instantAction);
        }

        public static void SendGameEvent(string gameEvent)
        {
            if (OnGameEvent != null) OnGameEvent(gameEvent);
        }
    }

    // Marks a canvas; the master canvas is what GetMasterCanvas returns.
    public class UICanvas : MonoBehaviour
    {
        static readonly List<UICanvas> s_All = new List<UICanvas>();

        public bool isMasterCanvas;

        public UICanvas()
        {
            s_All.Add(this);
        }

        public Canvas Canvas
        {
            get { return GetComponent<Canvas>(); }
        }

        public RectTransform RectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        // Canvases in a scene and not destroyed (prefab assets left out).
        internal static List<UICanvas> Live()
        {
            s_All.RemoveAll(c => c == null);
            return s_All.FindAll(c => c.gameObject.scene.IsValid());
        }
    }
}
