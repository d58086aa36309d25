using UnityEngine;

/// <summary>
/// Holds the camera that draws the UI canvas.
/// </summary>
public class UICamera : DLSingleton<UICamera>
{
    public Camera uiCamera;
}
