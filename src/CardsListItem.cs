/*
 * Fills one row of a scrolling card list. SetItemData binds the card data, shows its icon face
 * without animation, and writes the localized description and effect percentages. While the row is
 * enabled it listens for language changes and refreshes the description.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SuperScrollView;
using I2.Loc;

public class CardsListItem : MonoBehaviour
{
    CardsData.Data data;

    // Item description and additional value. 
    public Text descriptionText;
    public Text additionValueText;

    public CardIcon icon;
    public GameObject newTip;
    public Text additionValuePerCardText;

    int itemDataIndex = -1; 

    public void SetItemData(CardsData.Data itemData, int itemDataIndex)
    {
        data = itemData;
        this.itemDataIndex = itemDataIndex;
        icon.InitializeCard(data);
        icon.ShowFrontNoAnimation();
        OnChangeLanguage_Listener(); 
        FlushAdditionValueText();
    }

    private void OnEnable()
    {
        LocalizationManager.OnLocalizeEvent += OnChangeLanguage_Listener;

        // Rows the list has already initialized refresh their texts when re-enabled, since the
        // language may have changed while they were disabled.
        LoopListViewItem2 itemScript = this.gameObject.GetComponent<LoopListViewItem2>();

        if (null != itemScript && itemScript.IsInitHandlerCalled)
        {
            OnChangeLanguage_Listener();
            FlushAdditionValueText();
        }
    }

    private void OnDisable()
    {
        LocalizationManager.OnLocalizeEvent -= OnChangeLanguage_Listener;
    }

    /// <summary>
    /// Changed language, update the item description text.
    /// </summary>
    void OnChangeLanguage_Listener()
    {
        descriptionText.text = I2.Loc.LocalizationManager.GetTranslation(data.descriptionTerm); 
    }

    /// <summary>
    /// Flush the item additional text.
    /// </summary>
    void FlushAdditionValueText()
    {
        // The total effect from GetEffectValue and the per-card effectValue are both shown as
        // percentages.
        additionValueText.text = data.GetEffectValue.ToString() + "%";
        additionValuePerCardText.text = data.effectValue.ToString() + "%";
    }
}
