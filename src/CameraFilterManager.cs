using UnityEngine;

/// <summary>
/// Turns the color effect off at start so the camera begins unfiltered.
/// </summary>
public class CameraFilterManager : MonoBehaviour
{
    public AmplifyColorEffect filter;
    
    // Start is called before the first frame update
    void Start()
    {
        // Throws if the filter is not assigned in the inspector.
        filter.enabled = false;
    }
}
