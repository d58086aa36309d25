// Stand-in for the Unity engine (UnityEngine.EventSystems): EventSystem whose raycasts find no UI, PointerEventData, RaycastResult.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> s_All = new List<EventSystem>();

        public EventSystem() { s_All.Add(this); }

        // The first live EventSystem (prefab assets and destroyed ones are skipped).
        public static EventSystem current
        {
            get
            {
                s_All.RemoveAll(e => e == null);
                foreach (EventSystem e in s_All)
                    if (e.gameObject.scene.IsValid())
                        return e;
                return null;
            }
        }

        // Nothing is drawn, so no UI lies under any point.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }

    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 pressPosition;

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult { }
}
