/*
 * One gem-shop card slot, keyed by productTag, whose offer persists in save data. Start restores
 * the slot: it shows it as sold out, reuses the first saved card with a positive amount for this
 * tag, or else rolls a new card. The flush event rolls a new card at any time. A purchase goes
 * through a confirm tip, and on confirmation gems are spent, the card is granted, its saved entry
 * is cleared and the slot is marked sold out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBuyCard : MonoBehaviour
{
    public Button buyButton;
    public Text priceText;
    public int productTag = 0;
    public Text cardDescription;
    public GameObject soldOutMask;

    /// <summary>
    /// Both cardData and cardIcon are null while the slot is sold out, and FlushAllText skips its
    /// work in that case.
    /// </summary>
    CardsData.Data cardData;
    CardIcon cardIcon;
    /// <summary>
    /// Set when the confirm tip opens. Cancelling clears it, and so does a reroll. A confirmation
    /// marks the slot sold out only if the flag is still set, so an offer rolled while the tip was
    /// open stays buyable.
    /// </summary>
    bool waitingForConfirm;

    void Start()
    {
        if (!SaveData.CARD.PRODUCT_SOLD_OUT_STATUS_LOAD(productTag))
        {
            bool generatedByLastData = false;
            foreach (var cd in DLSingleton<DataManager>.Instance.CardsData.m_Data)
            {
                int amount = SaveData.CARD.LOAD_SHOP_CARD_PRODUCT(cd.type, cd.quality, productTag);
                if (amount > 0)
                {
                    cardData = CardsData.GetCopy(cd, amount);
                    ShowCardIcon();
                    generatedByLastData = true;
                    break;
                }
            }
            if (!generatedByLastData)
            {
                FlushCardProduct();
            }
        }
        else
        {
            ProductSoldOut();
        }
    }

    void Awake()
    {
        // Registered in Awake and removed in OnDestroy rather than in OnEnable and OnDisable, so
        // the slot rerolls even while it is inactive.
        Messenger.AddListener(DLEvents.UI_FLUSH_CARD_SHOP, FlushCardProduct);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener(DLEvents.UI_FLUSH_CARD_SHOP, FlushCardProduct);
    }

    void OnEnable()
    {
        buyButton.onClick.AddListener(OnClickedBuyButton);

        // OnEnable runs before Start, so on the first enable nothing is shown yet and ShowCardIcon
        // fills in the text later.
        FlushAllText();
    }

    void OnDisable()
    {
        buyButton.onClick.RemoveListener(OnClickedBuyButton);
    }

    void FlushAllText()
    {
        if (null == cardData || null == cardIcon)
        {
            return;
        }
            
        priceText.text = cardData.GetGemPrice.ToString();
        cardDescription.text = I2.Loc.LocalizationManager.GetTranslation(cardData.descriptionTerm) + " <color=#01F6FF>" + cardData.GetEffectValue.ToString() + "%</color>";
    }

    void FlushCardProduct()
    {
        soldOutMask.SetActive(false);
        buyButton.interactable = true;
        waitingForConfirm = false;
        // Clears the sold-out flag and removes the previous card's saved entry before rolling a
        // new one.
        SaveData.CARD.PRODUCT_SOLD_OUT_STATUS_SAVE(false, productTag);
        if (null != cardData)
        {
            SaveData.CARD.CLEAN_OLD_SHOP_CARD_PRODUCT(cardData, productTag);
        }

        cardData = GameSettings.DROP_CARD(true, false, 0)[0];
        // a is half the leap count clamped to 1..3. Random.Range excludes its int maximum but
        // returns 1 for Range(1,1). For example, 6 leaps give a=3 and an amount of 1 or 2, while 0
        // leaps give a=1 and an amount of 1.
        int a = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE / 2;
        a = Mathf.Clamp(a, 1, 3);
        int randomAmount = Random.Range(1, a);
        cardData.Amount = randomAmount;
        SaveData.CARD.SAVE_SHOP_CARD_PRODUCT(cardData, productTag);

        ShowCardIcon();
    }

    void ShowCardIcon()
    {
        if (null != cardIcon)
        {
            Destroy(cardIcon.gameObject);
        }

        // Replaces any previous icon with a new one at 65% scale, centred in the slot.
        cardIcon = Instantiate(Resources.Load<CardIcon>(GameSettings.RES_CARD_ICON), this.GetComponent<RectTransform>());
        cardIcon.InitializeCard(cardData);
        cardIcon.ShowFrontNoAnimation();
        cardIcon.GetComponent<RectTransform>().localScale = Vector3.one * 0.65f;
        cardIcon.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

        FlushAllText();
    }

    void OnClickedBuyButton()
    {
        if (SaveData.GEM.VALUE < cardData.GetGemPrice)
        {
            UICaller.SHOW_TIP(UICaller.TipType.onlyTip, I2.Loc.ScriptLocalization.NotEnoughGems);
            return;
        }
        // A snapshot is taken so that the confirm callback charges for and grants this offer even
        // if a reroll replaces cardData first.
        CardsData.Data newCardData = CardsData.GetCopy(cardData, cardData.Amount);
        waitingForConfirm = true;
        UICaller.SHOW_TIP(UICaller.TipType.waitForConfirm, I2.Loc.ScriptLocalization.BuyItemNotice, () =>
        {
            DoozyUI.UIManager.PlaySound("SpendGem");
            SaveData.GEM.VALUE -= newCardData.GetGemPrice;
            // Tells listeners to refresh the displayed gem total.
            Messenger<bool, int, int>.Broadcast(DLEvents.UI_UPDATE_GEM_AMOUNT, false, 0, 0);

            List<CardsData.Data> cardDatas = new List<CardsData.Data>();
            cardDatas.Add(newCardData);
            UICaller.SHOW_GET_NEW_CARD_UI(cardDatas);

            SaveData.CARD.CLEAN_OLD_SHOP_CARD_PRODUCT(newCardData, productTag);
            if (waitingForConfirm)
            {
                ProductSoldOut();
            }

        }, () =>
        {
            waitingForConfirm = false;
        });
        DoozyUI.UIManager.PlaySound("Click");
    }

    /// <summary>
    /// Persists the sold-out flag, shows placeholders, disables buying and discards the icon and
    /// card.
    /// </summary>
    void ProductSoldOut()
    {
        SaveData.CARD.PRODUCT_SOLD_OUT_STATUS_SAVE(true, productTag);
        soldOutMask.SetActive(true);
        cardDescription.text = "--";
        priceText.text = "--";
        buyButton.interactable = false;
        if (null != cardIcon)
        {
            Destroy(cardIcon.gameObject);
        }
        cardIcon = null;
        cardData = null;
    }

}
