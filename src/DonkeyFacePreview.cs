/*
 * Destroys its own GameObject from Awake and OnApplicationFocus; these callbacks also run in edit
 * mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DonkeyFacePreview : MonoBehaviour
{
    void Awake()
    {
        CheckDonkeyFace();
    }

    void OnApplicationFocus()
    {
        CheckDonkeyFace();
    }

    void CheckDonkeyFace()
    {
        Destroy(gameObject);
    }
}
