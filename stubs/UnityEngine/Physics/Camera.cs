// Stand-in for the Unity engine (UnityEngine): Camera (perspective projection from its transform) and Screen (1080x1920).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> s_All = new List<Camera>();

        public float fieldOfView = 60f;

        public Camera() { s_All.Add(this); }

        // The first enabled camera tagged MainCamera on an active object.
        public static Camera main
        {
            get
            {
                s_All.RemoveAll(c => c == null);
                foreach (Camera c in s_All)
                    if (c.gameObject.scene.IsValid() && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
                        return c;
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        float TanHalfFov { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); } }

        // x, y in pixels from the bottom left; z = depth in world units along the camera's forward axis.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float th = TanHalfFov;
            float nx = v.x / (v.z * th * aspect);
            float ny = v.y / (v.z * th);
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, v.z);
        }

        // position.z is the depth in world units in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float th = TanHalfFov;
            float nx = position.x / Screen.width * 2f - 1f;
            float ny = position.y / Screen.height * 2f - 1f;
            Vector3 v = new Vector3(nx * th * aspect * position.z, ny * th * position.z, position.z);
            return transform.position + transform.rotation * v;
        }

        // Starts on the near plane (0.3) and points away from the camera through the screen point.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0.3f));
            return new Ray(origin, origin - transform.position);
        }
    }
}
