/*
 * Keeps an enemy life bar placed over its followed object on a UI canvas, using the offset and
 * world camera from EnergyBarFollowObject. Each Update finds the parent canvas and camera when
 * needed, then places the bar according to the canvas render mode.
 */
using System;
using UnityEngine;
using CyleVia.Utils;
using EnergyBarToolkit;

public class EnemyLifeBar : EnergyBarFollowObject
{
    public EnergyBar lifeBar;
    public GameObject eliteIcon;
    public GameObject bossIcon;

    private Canvas _canvas;
    private Camera _cameraReference;

    void Update()
    {
        if (followObject == null)
            return;

        // Outside play mode, the canvas and camera are looked up every frame. In play they are
        // cached and refreshed only when missing, or, for the camera, when updateLookupReference
        // is set.
        if (!Application.isPlaying || _canvas == null) {
            _canvas = GetComponentInParent<Canvas>();
            if (_canvas == null) {
                Debug.LogError("This object should be placed under a canvas", this);
            }
        }

        if (!Application.isPlaying || _cameraReference == null || updateLookupReference) {
            _cameraReference = worldCamera.Lookup<Camera>(this);
        }

        UpdateFollowObject();
    }

    void UpdateFollowObject()
    {
        switch (_canvas.renderMode) {
        case RenderMode.ScreenSpaceOverlay:
            UpdateFollowObjectScreenSpaceOverlay();
            break;
        case RenderMode.ScreenSpaceCamera:
            UpdateFollowObjectScreenSpaceCamera();
            break;
        case RenderMode.WorldSpace:
            UpdateFollowObjectWorldSpace();
            break;
        default:
            // Any render mode outside the three handled values throws.
            throw new ArgumentOutOfRangeException();
        }
    }

    void UpdateFollowObjectScreenSpaceOverlay()
    {
        UpdateScreenSpace();
    }

    void UpdateFollowObjectScreenSpaceCamera()
    {
        UpdateScreenSpace();
    }

    void UpdateScreenSpace()
    {
        if (_cameraReference == null) {
            Debug.LogError("Render Camera must be set for the follow script to work.", this);
            return;
        }

        Rect rect = _canvas.pixelRect;
        // The bar's local position is relative to the canvas centre, so half the pixel size is
        // subtracted and the result divided by scaleFactor. On a 1920×1080 canvas with scale 2 and
        // zero offset, a screen point of (1200, 700) becomes (240, 160) and then (120, 80).
        Vector3 center = new Vector3(rect.width / 2f, rect.height / 2f);
        Vector3 screenPoint = _cameraReference.WorldToScreenPoint(followObject.transform.position) + offset - center;
        float scale = _canvas.scaleFactor;
        MadTransform.SetLocalPosition(transform, new Vector3(screenPoint.x / scale, screenPoint.y / scale));
    }

    void UpdateFollowObjectWorldSpace()
    {
        MadTransform.SetPosition(transform, followObject.transform.position + offset);
    }
}
