// Stand-in for DoozyUI: UIElement, a UI panel found by name and category that shows and hides itself.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DoozyUI
{
    public class UIElement : MonoBehaviour
    {
        static readonly List<UIElement> s_All = new List<UIElement>();

        public string elementName = "";
        public string elementCategory = "";
        public bool isVisible;

        public UnityEvent OnInAnimationsStart = new UnityEvent();
        public UnityEvent OnInAnimationsFinish = new UnityEvent();
        public UnityEvent OnOutAnimationsStart = new UnityEvent();
        public UnityEvent OnOutAnimationsFinish = new UnityEvent();

        public UIElement()
        {
            s_All.Add(this);
        }

        // Elements in a scene and not destroyed (prefab assets left out).
        internal static List<UIElement> Live()
        {
            s_All.RemoveAll(e => e == null);
            return s_All.FindAll(e => e.gameObject.scene.IsValid());
        }

        // There is no animation: the object is activated and the in-animation events follow at once.
        // Showing a shown element changes nothing.
        public void Show(bool instantAction)
        {
            if (isVisible) return;
            gameObject.SetActive(true);
            isVisible = true;
            OnInAnimationsStart.Invoke();
            OnInAnimationsFinish.Invoke();
        }

        // The out-animation events, then the object is deactivated; hiding a hidden element changes nothing.
        public void Hide(bool instantAction)
        {
            if (!isVisible) return;
            OnOutAnimationsStart.Invoke();
            OnOutAnimationsFinish.Invoke();
            isVisible = false;
            gameObject.SetActive(false);
        }
    }
}
