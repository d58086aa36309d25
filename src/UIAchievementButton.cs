using UnityEngine;
using DoozyUI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Has no behaviour yet beyond existing as a component.
/// </summary>
public class UIAchievementButton : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }
}
