// Stand-in for Energy Bar Toolkit (EnergyBarToolkit): a bar that follows a world object on screen,
// the camera lookup it uses, and MadTransform.
using System;
using UnityEngine;

namespace EnergyBarToolkit
{
    public class EnergyBarFollowObject : MonoBehaviour
    {
        public GameObject followObject;
        public Vector3 offset;
        public ObjectFinder worldCamera = new ObjectFinder();
        public bool updateLookupReference;

        void Update()
        {
            if (followObject == null)
                return;
            Camera cam = worldCamera.Lookup<Camera>(this);
            if (cam != null)
                MadTransform.SetPosition(transform, cam.WorldToScreenPoint(followObject.transform.position) + offset);
        }
    }

    // Finds the world camera by tag.
    [Serializable]
    public class ObjectFinder
    {
        public string tag = "MainCamera";

        public T Lookup<T>(Component reference) where T : Component
        {
            GameObject go = GameObject.FindGameObjectWithTag(tag);
            return go != null ? go.GetComponent<T>() : null;
        }
    }

    public static class MadTransform
    {
        public static void SetPosition(Transform transform, Vector3 position)
        {
            transform.position = position;
        }

        public static void SetLocalPosition(Transform transform, Vector3 localPosition)
        {
            transform.localPosition = localPosition;
        }
    }
}
