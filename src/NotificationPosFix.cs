/*
 * On Start, zeroes both RectTransform offsets so the rect fills its anchors.
 */
using UnityEngine;

public class NotificationPosFix : MonoBehaviour
{
    void Start()
    {
        GetComponent<RectTransform>().offsetMax = Vector2.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
    }
}
