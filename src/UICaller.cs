using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using DoozyUI;
using DLFramework;

/// <summary>
/// Opens and closes the game's DoozyUI windows by element name and category.
/// </summary>
public static class UICaller
{
    public enum TipType
    {
        onlyTip,        // one button, closes the tip
        waitForConfirm, // confirm and cancel buttons
    }

    public enum UnlockedTipType
    {
        Merge,
        Turret,
        NewCube,
    }

    const string CATEGORY_MAIN = "MainUI";
    const string CATEGORY_POPUP = "Popup";

    const string TIP_WINDOW = "Tip_Window";
    const string UNLOCKED_TIP_WINDOW = "UnlockedTip_Window";
    const string WAITING_LAYER = "Waiting_Layer";
    const string UFO_AD_WINDOW = "UFOAd_Window";
    const string OFFLINE_EARNINGS_PANEL = "OfflineEarnings_Panel";
    const string SHOP_WINDOW = "Shop_Window";
    const string AUTO_MERGE_ADS_WINDOW = "AutoMergeAds_Window";
    const string DOUBLE_GAME_SPEED_ADS_WINDOW = "DoubleGameSpeedAds_Window";
    const string ADS_BUTTONS_PANEL = "AdsButtons_Panel";
    const string PREMIUM_BONUS_WINDOW = "PremiumBonus_Window";
    const string GET_NEW_CARD_WINDOW = "GetNewCard_Window";
    const string SCENE_LOADER_PANEL = "SceneLoader_Panel";

    /// <summary>
    /// A window that shows one request at a time; the others wait in line, so no callback is lost.
    /// </summary>
    class WindowQueue
    {
        public Transform window;
        public bool opened;
        public Queue<Action> pending = new Queue<Action>();

        /// <summary>
        /// True when the request has to wait. A rebuilt scene starts a new line.
        /// </summary>
        public bool Wait(Transform current, Action request)
        {
            if (window != current)
            {
                window = current;
                opened = false;
                pending.Clear();
            }
            if (opened)
            {
                pending.Enqueue(request);
                return true;
            }
            opened = true;
            return false;
        }

        public void Closed()
        {
            opened = false;
            if (pending.Count > 0)
                pending.Dequeue()();
        }
    }

    static Transform GetElement(string elementName, string elementCategory)
    {
        return UIManager.GetUiElements(elementName, elementCategory)[0].transform;
    }

    static bool IsVisible(string elementName, string elementCategory)
    {
        List<UIElement> elements = UIManager.GetUiElements(elementName, elementCategory);
        return elements.Count > 0 && elements[0].isVisible;
    }

    /// <summary>
    /// Shows an element that is not shown yet, so its in-animation events (pause, blur) run once.
    /// </summary>
    static void Show(string elementName, string elementCategory)
    {
        if (!IsVisible(elementName, elementCategory))
            UIManager.ShowUiElement(elementName, elementCategory);
    }

    /// <summary>
    /// Hides an element that is shown, so its out-animation events run once.
    /// </summary>
    static void Hide(string elementName, string elementCategory)
    {
        if (IsVisible(elementName, elementCategory))
            UIManager.HideUiElement(elementName, elementCategory);
    }

    #region Tip
    static WindowQueue tipQueue = new WindowQueue();
    static Button tipConfirmButton;
    static Button tipCancelButton;
    static UnityAction tipConfirmListener;
    static UnityAction tipCancelListener;

    /// <summary>
    /// Shows text in the tip window. onlyTip calls confirmCallback when its button closes the tip;
    /// waitForConfirm calls confirmCallback or cancelCallback by the button clicked.
    /// </summary>
    public static void SHOW_TIP(TipType type, string text, Action confirmCallback = null, Action cancelCallback = null)
    {
        Transform window = GetElement(TIP_WINDOW, CATEGORY_POPUP);
        if (tipQueue.Wait(window, () => SHOW_TIP(type, text, confirmCallback, cancelCallback)))
            return;

        window.Find("TipText").GetComponent<Text>().text = text;
        tipConfirmButton = window.Find("ConfirmButton").GetComponent<Button>();
        tipCancelButton = window.Find("CancelButton").GetComponent<Button>();

        tipConfirmListener = () => CloseTip(confirmCallback);
        tipCancelListener = () => CloseTip(cancelCallback);
        tipConfirmButton.onClick.AddListener(tipConfirmListener);
        tipCancelButton.onClick.AddListener(tipCancelListener);
        tipCancelButton.gameObject.SetActive(type == TipType.waitForConfirm);

        Show(TIP_WINDOW, CATEGORY_POPUP);
    }

    static void CloseTip(Action callback)
    {
        // Listeners go first, so a second click does nothing.
        tipConfirmButton.onClick.RemoveListener(tipConfirmListener);
        tipCancelButton.onClick.RemoveListener(tipCancelListener);

        Hide(TIP_WINDOW, CATEGORY_POPUP);
        if (null != callback)
            callback();

        tipQueue.Closed();
    }
    #endregion

    #region Unlocked tip
    static WindowQueue unlockedTipQueue = new WindowQueue();

    /// <summary>
    /// Shows the part of the unlocked tip that matches the type; a new cube shows its colour.
    /// </summary>
    public static void SHOW_UNLOCKED_TIP(UnlockedTipType type, CubeSetting.ColorType colorType)
    {
        Transform window = GetElement(UNLOCKED_TIP_WINDOW, CATEGORY_POPUP);
        if (unlockedTipQueue.Wait(window, () => SHOW_UNLOCKED_TIP(type, colorType)))
            return;

        window.Find("Merge").gameObject.SetActive(type == UnlockedTipType.Merge);
        window.Find("Turret").gameObject.SetActive(type == UnlockedTipType.Turret);
        Transform newCube = window.Find("NewCube");
        newCube.gameObject.SetActive(type == UnlockedTipType.NewCube);
        newCube.GetComponent<Image>().color = CubeSetting.ColorFromColorType(colorType);

        Button closeButton = window.Find("CloseButton").GetComponent<Button>();
        UnityAction close = null;
        close = () =>
        {
            closeButton.onClick.RemoveListener(close);
            Hide(UNLOCKED_TIP_WINDOW, CATEGORY_POPUP);
            unlockedTipQueue.Closed();
        };
        closeButton.onClick.AddListener(close);

        Show(UNLOCKED_TIP_WINDOW, CATEGORY_POPUP);
    }
    #endregion

    #region Waiting layer
    static Tween waitingTween;

    public static void SHOW_WAITING_LAYER()
    {
        Show(WAITING_LAYER, CATEGORY_POPUP);
    }

    /// <summary>
    /// Asks poll every interval seconds (real time) until it answers true; after timeOut seconds
    /// without it, timeOutCallback runs. Either way the layer closes. A new call replaces the old one.
    /// </summary>
    public static void SHOW_WAITING_LAYER(float interval, float timeOut, Func<bool> poll, Action timeOutCallback)
    {
        SHOW_WAITING_LAYER();

        if (null != waitingTween)
            waitingTween.Kill();

        float waited = 0;
        Tween tween = null;
        tween = DOVirtual.DelayedCall(interval, () =>
        {
            waited += interval;
            if (poll())
            {
                tween.Kill();
                HIDE_WAITING_LAYER();
            }
            else if (waited >= timeOut)
            {
                tween.Kill();
                HIDE_WAITING_LAYER();
                timeOutCallback();
            }
        }, true).SetLoops(-1);
        waitingTween = tween;
    }

    public static void HIDE_WAITING_LAYER()
    {
        Hide(WAITING_LAYER, CATEGORY_POPUP);
    }
    #endregion

    #region Ads windows
    public static void SHOW_UFO_AD_WINDOW()
    {
        Show(UFO_AD_WINDOW, CATEGORY_POPUP);
    }

    public static void HIDE_UFO_AD_WINDOW()
    {
        Hide(UFO_AD_WINDOW, CATEGORY_POPUP);
    }

    public static void SHOW_OFFLINE_EARNINGS()
    {
        // The double button stays off after an earlier doubling; each new earning may be doubled.
        OfflineManager.Instance.doubleCoinButton.interactable = true;
        Show(OFFLINE_EARNINGS_PANEL, CATEGORY_POPUP);
    }

    public static void HIDE_OFFLINE_EARNINGS()
    {
        Hide(OFFLINE_EARNINGS_PANEL, CATEGORY_POPUP);
    }

    public static void HIDE_SHOP()
    {
        Hide(SHOP_WINDOW, CATEGORY_POPUP);
    }

    public static void SHOW_AUTO_MERGE_ADS()
    {
        Show(AUTO_MERGE_ADS_WINDOW, CATEGORY_POPUP);
    }

    public static void HIDE_AUTO_MERGE_ADS()
    {
        Hide(AUTO_MERGE_ADS_WINDOW, CATEGORY_POPUP);
    }

    public static void SHOW_DOUBLE_GAME_SPEED_ADS()
    {
        Show(DOUBLE_GAME_SPEED_ADS_WINDOW, CATEGORY_POPUP);
    }

    public static void HIDE_DOUBLE_GAME_SPEED_ADS()
    {
        Hide(DOUBLE_GAME_SPEED_ADS_WINDOW, CATEGORY_POPUP);
    }

    /// <summary>
    /// true shows the ads buttons bar, false hides it.
    /// </summary>
    public static void SHOW_ADS_BUTTONS(bool show)
    {
        if (show)
            Show(ADS_BUTTONS_PANEL, CATEGORY_MAIN);
        else
            Hide(ADS_BUTTONS_PANEL, CATEGORY_MAIN);
    }

    /// <summary>
    /// true shows the premium bonus window, false hides it.
    /// </summary>
    public static void SHOW_PREMIUM_BONUS(bool show)
    {
        if (show)
            Show(PREMIUM_BONUS_WINDOW, CATEGORY_POPUP);
        else
            Hide(PREMIUM_BONUS_WINDOW, CATEGORY_POPUP);
    }
    #endregion

    #region Get new card
    static WindowQueue newCardQueue = new WindowQueue();

    /// <summary>
    /// The cards are saved as opened at once; the window then flips them one by one and shows its
    /// close button after the last one.
    /// </summary>
    public static void SHOW_GET_NEW_CARD_UI(List<CardsData.Data> cards)
    {
        foreach (CardsData.Data card in cards)
        {
            card.isOpened = true;
            SaveData.CARD.SAVE(card);

            // A gem card pays its gems when it is opened.
            if (card.type == CardsData.CardType.Gem && card.GemAmount > 0)
            {
                int gemValue = SaveData.GEM.VALUE + card.GemAmount;
                SaveData.GEM.VALUE = gemValue;
                Messenger<int>.Broadcast(DLEvents.ADD_GEM, card.GemAmount);
                Messenger<bool, int, int>.Broadcast(DLEvents.UI_UPDATE_GEM_AMOUNT, true, card.GemAmount, gemValue);
            }
        }
        UICards.FlushCurrentCardsList();
        Messenger.Broadcast(DLEvents.UI_UPDATE_CARD_LIST);

        ShowNewCards(cards);
    }

    static void ShowNewCards(List<CardsData.Data> cards)
    {
        Transform window = GetElement(GET_NEW_CARD_WINDOW, CATEGORY_POPUP);
        if (newCardQueue.Wait(window, () => ShowNewCards(cards)))
            return;

        Transform container = window.Find("Cards");
        for (int i = container.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(container.GetChild(i).gameObject);
        }

        // Five cards a row, centred.
        const int perRow = 5;
        const float space = 260f;
        List<CardIcon> icons = new List<CardIcon>();
        for (int i = 0; i < cards.Count; i++)
        {
            CardIcon icon = UnityEngine.Object.Instantiate(Resources.Load<CardIcon>(GameSettings.RES_CARD_ICON), container);
            icon.InitializeCard(cards[i]);
            int inRow = Mathf.Min(perRow, cards.Count - i / perRow * perRow);
            float x = (i % perRow - (inRow - 1) * 0.5f) * space;
            float y = -(i / perRow) * space * 1.4f;
            icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            icons.Add(icon);
        }

        Button closeButton = window.Find("CloseButton").GetComponent<Button>();
        closeButton.gameObject.SetActive(false);
        UnityAction close = null;
        close = () =>
        {
            closeButton.onClick.RemoveListener(close);
            Hide(GET_NEW_CARD_WINDOW, CATEGORY_POPUP);
            newCardQueue.Closed();
        };
        closeButton.onClick.AddListener(close);

        Show(GET_NEW_CARD_WINDOW, CATEGORY_POPUP);

        FlipCard(window, icons, 0, closeButton);
    }

    static void FlipCard(Transform window, List<CardIcon> icons, int index, Button closeButton)
    {
        if (index >= icons.Count)
        {
            closeButton.gameObject.SetActive(true);
            return;
        }
        // Rare and legendary cards shake the window by the strength they give.
        icons[index].ShowFrontAnimation(
            (float strength) => { window.DOPunchScale(Vector3.one * 0.05f * strength, 0.3f, 10, 1).SetUpdate(true); },
            () => { FlipCard(window, icons, index + 1, closeButton); });
    }
    #endregion

    #region Scene loader
    /// <summary>
    /// Shows the loader, unloads the level scene and loads it again; the loader hides when its
    /// bar is full (1 second).
    /// </summary>
    public static void SHOW_SCENE_LOADER(bool ignoreTimeScale)
    {
        Show(SCENE_LOADER_PANEL, CATEGORY_MAIN);

        SceneLoader loader = GetElement(SCENE_LOADER_PANEL, CATEGORY_MAIN).GetComponentInChildren<SceneLoader>(true);
        loader.UnloadLevel();
        loader.LoadLevel(GameSettings.GET_SCENE_AND_WAY_CODE().Item1, ignoreTimeScale);

        DOVirtual.DelayedCall(1.0f, () =>
        {
            Hide(SCENE_LOADER_PANEL, CATEGORY_MAIN);
        }, ignoreTimeScale);
    }
    #endregion
}
