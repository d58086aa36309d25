using UnityEngine;

/// <summary>
/// The mission info panel; its items are the objects under itemContainer.
/// </summary>
public class UIMissionInfo : MonoBehaviour
{
    public Transform itemContainer;

    /// <summary>
    /// Removes every item object, e.g. before the level is reloaded.
    /// </summary>
    public void ResetAllItems()
    {
        for (int i = itemContainer.childCount - 1; i >= 0; i--)
        {
            Destroy(itemContainer.GetChild(i).gameObject);
        }
    }
}
