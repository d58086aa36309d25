/*
 * Fades the Light on this GameObject from its starting intensity to zero over `life` seconds, then
 * destroys the object if `killAfterLife` is set. Start caches the light and its intensity, and
 * Update removes a share of it each frame.
 */
using UnityEngine;

namespace PolygonArsenal
{
    public class PolygonLightFade : MonoBehaviour
    {
        private Light li;
        private float initIntensity;
        // Use this for initialization
        void Start()
        {
            if (gameObject.GetComponent<Light>())
            {
                li = gameObject.GetComponent<Light>();
                initIntensity = li.intensity;
            }
            else
                print("No light object found on " + gameObject.name);
        }

        // Update is called once per frame
        void Update()
        {
            if (gameObject.GetComponent<Light>())
            {
                // Subtracting initIntensity * deltaTime/life each frame makes the fade take about
                // `life` seconds at any frame rate; with life 0.2 the light is dark after 0.2 s.
                li.intensity -= initIntensity * (Time.deltaTime / life);
                if (killAfterLife && li.intensity <= 0)
                {
                    Object.Destroy(gameObject);
                }
            }
        }
        [Header("Seconds to dim the light")]
        public float life = 0.2f;
        public bool killAfterLife = true;
    }
}
