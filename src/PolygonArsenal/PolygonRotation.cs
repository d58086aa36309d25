/*
 * Spins the object each frame by rotateVector degrees per second, scaled by frame time, about its
 * own axes or the world axes as rotateSpace selects.
 */
using UnityEngine;

namespace PolygonArsenal
{
    public class PolygonRotation : MonoBehaviour
    {
        public enum spaceEnum
        {
            Local,
            World
        }
        public spaceEnum rotateSpace;
        [Header("Rotate axises by degrees per second")]
        public Vector3 rotateVector = Vector3.zero;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // Local relies on Transform.Rotate's default of Space.Self.
            if (rotateSpace == spaceEnum.Local)
                transform.Rotate(rotateVector * Time.deltaTime);
            if (rotateSpace == spaceEnum.World)
                transform.Rotate(rotateVector * Time.deltaTime, Space.World);
        }
    }
}
