/*
 * Runs one ad-reward panel. In shop mode it is a shop or timed-boost slot keyed by productTag.
 * When UFOADS is set it is a popup whose reward type is read from AdsManager each time it is
 * enabled. Awake fills in missing cooldown timestamps and subscribes card panels to shop
 * refreshes, and Start restores or rolls the card on offer. OnEnable and OnDisable pair up button
 * listeners, messenger subscriptions and a repeating one-second tween that redraws the countdown
 * bar and label. The watch button calls AdsManager.SHOW_REWARD_VIDEO with a callback that grants
 * the reward for adType, writing boost seconds, cooldown end times or card state to SaveData.
 * cardData, cardIcon and cardWaitingForAd are shared by the shop refresh, the icon builder and
 * that callback.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using DoozyUI;

public class UIAdsWindow : MonoBehaviour
{
    /// <summary>
    /// Selects which reward this panel grants and displays; on a UFO panel it is overwritten from
    /// AdsManager every time OnEnable runs.
    /// </summary>
    public AdsManager.AdsType adType;
    public Button watchAdButton;
    public Text watchAdButtonText;
    public TextMeshProUGUI timerLabel;
    public EnergyBar bar;
    public GameObject gemAdWaitingTip;
    /// <summary>
    /// Key for the per-product SaveData entries (gem and coin next-enable times, saved card
    /// product, sold-out flag), so panels with the same tag read and write the same values.
    /// </summary>
    public int productTag;
    public DOTweenAnimation glowAnimi;
    public Text cardDescription;
    public GameObject cardSoldOutMask;
    /// <summary>
    /// Popup mode: Start, Awake, OnDestroy, SwitchAdButton and ProductSoldOut return early, so a
    /// UFO panel keeps no saved card, cooldown or sold-out state.
    /// </summary>
    public bool UFOADS;
    public GameObject UFOAD_CoinIcon;
    public GameObject UFOAD_GemIcon;
    public GameObject UFOAD_AttackX2Icon;
    public GameObject UFOAD_CoinX2Icon;
    public Button freeButton;
    public Button closeButton;
    public Text title;

    CardsData.Data cardData;
    /// <summary>
    /// Copy taken at click time, so the reward callback grants the card that was shown when the ad
    /// was requested even if a shop refresh replaces cardData while the ad plays.
    /// </summary>
    CardsData.Data newCardData;
    CardIcon cardIcon;
    /// <summary>
    /// Set on click and cleared by FlushCardProduct; if the shop refreshes during the ad, the flag
    /// is false when the callback runs and the freshly rolled product is not marked sold out.
    /// </summary>
    bool cardWaitingForAd;

    /// <summary>
    /// Created only for non-UFO panels in OnEnable and killed in OnDisable.
    /// </summary>
    Tween timerTween;

    /// <summary>
    /// Unity calls this after Awake, so card panels are already subscribed to shop refreshes when
    /// the saved product is restored here.
    /// </summary>
    void Start()
    {
        if (UFOADS)
            return;

        if (adType == AdsManager.AdsType.Card)
        {
            if (SaveData.CARD.PRODUCT_SOLD_OUT_STATUS_LOAD(productTag) == false)
            {
                bool foundSavedCard = false;
                // Scans every card definition and takes the first one with a saved amount above
                // zero for this productTag, showing a copy that carries that amount.
                for (int i = 0; i < DataManager.Instance.CardsData.m_Data.Length; ++i)
                {
                    CardsData.Data data = DataManager.Instance.CardsData.m_Data[i];
                    int SavedAmount = SaveData.CARD.LOAD_SHOP_CARD_PRODUCT(data.type, data.quality, productTag);
                    if (SavedAmount <= 0)
                        continue;

                    cardData = CardsData.GetCopy(data, SavedAmount);
                    ShowCardIcon();
                    foundSavedCard = true;
                    break;
                }
                // Nothing saved for this slot, so a new product is rolled and persisted.
                if (foundSavedCard == false)
                {
                    FlushCardProduct();
                }
            }
            else
            {
                // The saved sold-out flag wins over any saved card, so the slot reopens sold out
                // until a refresh clears it.
                ProductSoldOut();
            }
        }
    }

    private void Awake()
    {
        if (UFOADS)
            return;

        //--去除时光穿越会影响bug
        long t_value = SaveData.GEM_AD_NEXT_ENABLE_TIME.LOAD(productTag);
        long t_current = UnbiasedTime.Instance.Now().ToBinary();
        // An unset timestamp decodes to year 1. Replacing it with the current time treats the
        // cooldown as already reached. Without it, the gap from year 1 to now in seconds is far
        // beyond Int32 range and Convert.ToInt32 in FlushBarAndTimerLabel would throw.
        if (System.DateTime.FromBinary(t_value).Year <= 1)
        {
            SaveData.GEM_AD_NEXT_ENABLE_TIME.SAVE(t_current, productTag);
        }
        t_value = SaveData.COIN_AD_NEXT_ENABLE_TIME.LOAD(productTag);
        if (System.DateTime.FromBinary(t_value).Year <= 1)
        {
            SaveData.COIN_AD_NEXT_ENABLE_TIME.SAVE(t_current, productTag);
        }

        if (adType == AdsManager.AdsType.Card)
        {
            // Added here and removed in OnDestroy rather than OnDisable, so a hidden card panel
            // still rerolls on shop refresh. FlushCardText returns at once here because cardData
            // and cardIcon are still null.
            Messenger.AddListener(DLEvents.UI_FLUSH_CARD_SHOP, FlushCardProduct);
            FlushCardText();
        }
    }

    private void OnDestroy()
    {
        if (UFOADS)
            return;

        if (adType == AdsManager.AdsType.Card)
        {
            Messenger.RemoveListener(DLEvents.UI_FLUSH_CARD_SHOP, FlushCardProduct);
        }
    }

    void OnEnable()
    {
        // Button visibility is reset on every enable, because the free-UFO branch below hides the
        // watch and close buttons.
        if (null != watchAdButton)
        {
            watchAdButton.gameObject.SetActive(true);
        }

        if (null != closeButton)
        {
            closeButton.gameObject.SetActive(true);
        }

        if (null != freeButton)
        {
            freeButton.gameObject.SetActive(false);
        }

        if (UFOADS)
        {
            // Read on every enable, so the same popup object can show a different reward each time
            // it opens.
            adType = AdsManager.Instance.CurrentUFOAdType;

            // Any card from the previous opening is discarded; a card type rolls a fresh one
            // below.
            if (null != cardIcon)
            {
                Destroy(cardIcon.gameObject);
            }
            cardIcon = null;
            cardData = null;

            // In free mode only the free button can claim the reward; the watch and close buttons
            // are hidden.
            if (AdsManager.Instance.FreeUFO)
            {
                watchAdButton.gameObject.SetActive(false);
                closeButton.gameObject.SetActive(false);
                freeButton.gameObject.SetActive(true);
                // This listener is removed in OnDisable; the free button is hidden or shown only here.
                freeButton.onClick.AddListener(OnClickFreeButton);

                // 在免费的情况下,用文字间的 "|time|" 表示效应的时间,点击按钮时根据参数播放动画.
                title.text = I2.Loc.ScriptLocalization.BusinessTimeFreeDes;
                // In free mode the Coin label is drawn at 102 and every other type at 80; outside
                // free mode it is always 102.
                if (adType == AdsManager.AdsType.Coin)
                {
                    watchAdButtonText.fontSize = 102;
                }
                else
                {
                    watchAdButtonText.fontSize = 80;
                }
            }
            else
            {
                title.text = I2.Loc.ScriptLocalization.BusinessTimeDes;
                watchAdButtonText.fontSize = 102;
            }

            // Card rewards show the card description instead of the button text;
            // FlushCardProduct_UFO rolls a card without saving it.
            bool isCardType = adType == AdsManager.AdsType.Card;
            if (isCardType == true)
            {
                FlushCardProduct_UFO();
            }
            cardDescription.gameObject.SetActive(isCardType);
            watchAdButtonText.gameObject.SetActive(!isCardType);

            // At most one of the four reward icons is active; other types show none.
            UFOAD_CoinIcon.SetActive(adType == AdsManager.AdsType.Coin);
            UFOAD_GemIcon.SetActive(adType == AdsManager.AdsType.Gem);
            UFOAD_AttackX2Icon.SetActive(adType == AdsManager.AdsType.AttackX2);
            UFOAD_CoinX2Icon.SetActive(adType == AdsManager.AdsType.CoinX2);
        }
        else
        {
            // Paired with the RemoveListener in OnDisable, so each enable holds exactly one
            // subscription.
            Messenger<AdsManager.AdsType, bool>.AddListener(DLEvents.UI_ADS_TIME_OVER, ShowTimeOverAnimation);

            //定时刷新Bar和Label
            timerTween = DOVirtual.DelayedCall(1, FlushBarAndTimerLabel).SetLoops(-1, LoopType.Restart);

            FlushBarAndTimerLabel();
        }

        // Runs after the UFO branch so the label uses the freshly read adType.
        FlushAdButtonLabel();

        if (null != watchAdButton)
        {
            // Added on every enable and removed in OnDisable, which keeps a single listener per
            // enable cycle.
            watchAdButton.onClick.AddListener(OnClickedWatchAdButton);
        }

        // The bar range is four times one ad's bonus seconds. For example, a bonus of 300 gives a
        // max of 1200, so the bar fills after four stacked ads. The bar's current value is the
        // remaining seconds.
        if (AdsManager.AdsType.AttackX2 == adType)
        {
            if (null != bar)
            {
                bar.valueMin = 0;
                bar.valueMax = AdsManager.Instance.ads_double_attack_bonus_time * 4;
            }
        }
        else if (AdsManager.AdsType.CoinX2 == adType)
        {
            if (null != bar)
            {
                bar.valueMin = 0;
                bar.valueMax = AdsManager.Instance.ads_double_coin_bonus_time * 4;
            }
        }
    }

    void OnDisable()
    {
        if (null != watchAdButton)
        {
            watchAdButton.onClick.RemoveListener(OnClickedWatchAdButton);
        }

        if (UFOADS)
        {
            if (null != freeButton)
            {
                freeButton.onClick.RemoveListener(OnClickFreeButton);
            }
        }
        else
        {
            Messenger<AdsManager.AdsType, bool>.RemoveListener(DLEvents.UI_ADS_TIME_OVER, ShowTimeOverAnimation);

            // Kill(false) stops the repeating call without firing its completion.
            timerTween.Kill(false);
        }
    }

    /// <summary>
    /// Premium users only get the glow snapped to its end and never restarted, for every type
    /// except SpeedX2. Otherwise only the panel whose adType matches the broadcast type completes
    /// the glow, and restarts it when animation is true.
    /// </summary>
    void ShowTimeOverAnimation(AdsManager.AdsType type, bool animation)
    {
        if (AdsManager.AdsType.SpeedX2 != adType)
        {
            if (SaveData.IS_PREMIUM_USER.VALUE)
            {
                if (null != glowAnimi)
                {
                    glowAnimi.DOComplete();
                }
                return;
            }
        }

        if (adType == type)
        {
            if (null != glowAnimi)
            {
                glowAnimi.DOComplete();

                if (animation)
                {
                    glowAnimi.DORestart();
                }
            }
        }
    }

    /// <summary>
    /// Timed boosts show their bonus in minutes, using the free-UFO 60 seconds when applicable. Gem
    /// shows "+" and the configured gem amount, which the free UFO does not change. Coin shows the
    /// offline-earning-scaled amount. Card and DoubleOfflineEarnings leave the text as it is.
    /// </summary>
    void FlushAdButtonLabel()
    {
        if (null == watchAdButtonText)
            return;

        int t_Time = 0;
        switch (adType)
        {
            case AdsManager.AdsType.AttackX2:
                t_Time = AdsManager.Instance.ads_double_attack_bonus_time;
                if (UFOADS && AdsManager.Instance.FreeUFO)
                    t_Time = FreeUFOBonusTime;
                watchAdButtonText.text = GetStringFromTimeTypeAds(adType, t_Time);
                break;
            case AdsManager.AdsType.CoinX2:
                t_Time = AdsManager.Instance.ads_double_coin_bonus_time;
                if (UFOADS && AdsManager.Instance.FreeUFO)
                    t_Time = FreeUFOBonusTime;
                watchAdButtonText.text = GetStringFromTimeTypeAds(adType, t_Time);
                break;
            case AdsManager.AdsType.SpeedX2:
                t_Time = AdsManager.Instance.ads_double_game_speed_bonus_time;
                if (UFOADS && AdsManager.Instance.FreeUFO)
                    t_Time = FreeUFOBonusTime;
                watchAdButtonText.text = GetStringFromTimeTypeAds(adType, t_Time);
                break;
            case AdsManager.AdsType.AutoMerge:
                t_Time = AdsManager.Instance.ads_auto_merge_bonus_time;
                if (UFOADS && AdsManager.Instance.FreeUFO)
                    t_Time = FreeUFOBonusTime;
                watchAdButtonText.text = GetStringFromTimeTypeAds(adType, t_Time);
                break;
            case AdsManager.AdsType.Gem:
                t_Time = AdsManager.Instance.shop_gem_bonus_pre_ads;
                watchAdButtonText.text = "+" + t_Time.ToString();
                break;
            case AdsManager.AdsType.Coin:
                uint t_coin_bonus = GameSettings.GET_OFFLINE_EARNING_COIN(System.Convert.ToUInt32(AdsManager.Instance.shop_coin_bonus_pre_ads), GameSettings.OfflineEarningType.Ads);
                if (UFOADS && AdsManager.Instance.FreeUFO)
                    t_coin_bonus = FreeUFOBonusCoin;
                watchAdButtonText.text = "+" + DLUtils.ConvertIntToString(t_coin_bonus, 2);
                break;
            case AdsManager.AdsType.DoubleOfflineEarnings:
                break;
            case AdsManager.AdsType.Card:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Fixed bonus for a free UFO claim, shown on the button as 1 minute.
    /// </summary>
    int FreeUFOBonusTime
    {
        get { return 60; }
    }

    /// <summary>
    /// A free claim pays the ad coin reward divided by 4, or by 2 when NUMBER_OF_LEAPT_THROUGH_TIME
    /// is 0. With an ad reward of 1001 that gives 250 (integer division truncates), or 500.
    /// </summary>
    uint FreeUFOBonusCoin
    {
        get
        {
            uint free_multi = 4;
            if (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 0)
                free_multi = 2;
            return GameSettings.GET_OFFLINE_EARNING_COIN(System.Convert.ToUInt32(AdsManager.Instance.shop_coin_bonus_pre_ads), GameSettings.OfflineEarningType.Ads) / free_multi;
        }
    }

    string GetStringFromTimeTypeAds(AdsManager.AdsType adType, int time)
    {
        // Integer division truncates to whole minutes, so 90 seconds shows as 1 and 30 seconds as
        // 0.
        return ScriptLocalization.AdForMoreTime.Replace("|time|", (time / 60).ToString());
    }

    /// <summary>
    /// Premium users see a full bar and "MAX" for AttackX2, CoinX2 and AutoMerge without any timer
    /// being read. Without a timerLabel, nothing is updated, including the bar.
    /// </summary>
    void FlushBarAndTimerLabel()
    {
        if (SaveData.IS_PREMIUM_USER.VALUE)
        {
            if (AdsManager.AdsType.AttackX2 == adType ||
                AdsManager.AdsType.CoinX2 == adType ||
                AdsManager.AdsType.AutoMerge == adType)
            {
                if (null != bar)
                {
                    bar.valueCurrent = bar.valueMax;
                }

                if (null != timerLabel)
                {
                    timerLabel.text = "MAX";
                }
                return;
            }
        }

        if (null == timerLabel)
        {
            return;
        }

        long t_value = 0;

        // Boost types store their remaining seconds directly. Gem and Coin instead compute the
        // seconds left until their saved next-enable time, which goes negative once that time has
        // passed.
        if (AdsManager.AdsType.AutoMerge == adType)
        {
            t_value = SaveData.ADS_AUTO_MERGE_TIME.VALUE;
        }
        else if (AdsManager.AdsType.SpeedX2 == adType)
        {
            t_value = SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE;
        }
        else if (AdsManager.AdsType.AttackX2 == adType)
        {
            t_value = SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE;
        }
        else if (AdsManager.AdsType.CoinX2 == adType)
        {
            t_value = SaveData.ADS_DOUBLE_COIN_TIME.VALUE;
        }
        else if (AdsManager.AdsType.Gem == adType)
        {
            System.DateTime dt_next = System.DateTime.FromBinary(SaveData.GEM_AD_NEXT_ENABLE_TIME.LOAD(productTag));
            System.DateTime dt_current = UnbiasedTime.Instance.Now();
            System.TimeSpan return_time = dt_next - dt_current;
            // Convert.ToInt32 rounds to the nearest whole number, so 12.6 seconds becomes 13.
            t_value = System.Convert.ToInt32(return_time.TotalSeconds);
            // The ad button turns on only once the remaining time is strictly negative.
            SwitchAdButton(t_value < 0);
        }
        else if (adType == AdsManager.AdsType.Coin)
        {
            System.DateTime t_current = UnbiasedTime.Instance.Now();
            System.DateTime t_next = System.DateTime.FromBinary(SaveData.COIN_AD_NEXT_ENABLE_TIME.LOAD(productTag));
            System.TimeSpan t_return = t_next - t_current;
            t_value = System.Convert.ToInt32(t_return.TotalSeconds);
            SwitchAdButton(t_value < 0);
        }

        if (null != bar)
        {
            // The bar receives the raw value, which can be negative for Gem and Coin.
            bar.valueCurrent = (int)t_value;
        }

        if (t_value <= 0)
        {
            // Expired AutoMerge and SpeedX2 timers blank the label; other types fall through and
            // format zero.
            if (AdsManager.AdsType.AutoMerge == adType ||
                AdsManager.AdsType.SpeedX2 == adType)
            {
                timerLabel.text = "";
                return;
            }
        }

        if (t_value < 0)
        {
            t_value = 0;
        }

        timerLabel.text = DLUtils.FormatTime_HH_MM_SS((int)(t_value));
    }

    void OnClickedWatchAdButton()
    {
        // Ignores clicks while DoozyUI has button clicks disabled.
        if (DoozyUI.UIManager.Instance.ButtonClicksDisabled)
            return;

        Debug.Log("DLAC +++++ Clicked Show AD: " + System.Enum.GetName(typeof(AdsManager.AdsType), adType));

        if (AdsManager.AdsType.AttackX2 == adType)
        {
            //是否在伊卡拉介绍双倍攻击??? 如是则处理一下逻辑.

            int iTutorialPhase = SaveData.TUTORIAL_PHASE.VALUE;
            // During this tutorial phase the bonus is granted directly and a tutorial event is
            // broadcast, with no ad shown.
            if (TutorialPhase.ATTACK_X2_ADS == iTutorialPhase)
            {
                SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE += AdsManager.Instance.ads_double_attack_bonus_time;

                Messenger<string>.Broadcast(TutorialEvents.BUTTON_CLICKED, "watchads-attack", MessengerMode.DONT_REQUIRE_LISTENER);
                return;
            }
        }
        else if (AdsManager.AdsType.AutoMerge == adType)
        {
            int iTutorialPhase = SaveData.TUTORIAL_PHASE.VALUE;
            if (TutorialPhase.AUTO_MERGE == iTutorialPhase)
            {
                SaveData.ADS_AUTO_MERGE_TIME.VALUE += AdsManager.Instance.ads_auto_merge_bonus_time;

                Messenger<string>.Broadcast(TutorialEvents.BUTTON_CLICKED, "watchads-automerge", MessengerMode.DONT_REQUIRE_LISTENER);
                return;
            }
        }

        if (adType == AdsManager.AdsType.Card)
        {
            // Snapshot of the offered card, so the reward stays fixed even if cardData changes
            // before the callback.
            newCardData = CardsData.GetCopy(cardData, cardData.Amount);
            cardWaitingForAd = true;
        }

        // A "_UFO" suffix separates popup clicks from shop clicks in the analytics event.
        UmengSDKController.AdsEvent(UmengSDKController.ADS_CLICK, adType.ToString() + (UFOADS ? "_UFO" : ""));

        // The callback reads the adType and UFOADS fields at the moment it runs, not at click
        // time.
        AdsManager.SHOW_REWARD_VIDEO("pid",
            (string nothing) =>
            {
                Debug.Log("DLAC +++++ AD PlayFinished: " + System.Enum.GetName(typeof(AdsManager.AdsType), adType));

                UmengSDKController.AdsEvent(UmengSDKController.ADS_FINISHED, adType.ToString() + (UFOADS ? "_UFO" : ""));

                switch (adType)
                {
                    case AdsManager.AdsType.AttackX2:
                        {
                            // Boost rewards add to whatever time is left, so repeated ads stack
                            // their durations.
                            SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE += AdsManager.Instance.ads_double_attack_bonus_time;
                        }
                        break;
                    case AdsManager.AdsType.CoinX2:
                        {
                            SaveData.ADS_DOUBLE_COIN_TIME.VALUE += AdsManager.Instance.ads_double_coin_bonus_time;
                        }
                        break;
                    case AdsManager.AdsType.SpeedX2:
                        {
                            SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE += AdsManager.Instance.ads_double_game_speed_bonus_time;

                            UICaller.HIDE_DOUBLE_GAME_SPEED_ADS();
                        }
                        break;
                    case AdsManager.AdsType.AutoMerge:
                        {
                            SaveData.ADS_AUTO_MERGE_TIME.VALUE += AdsManager.Instance.ads_auto_merge_bonus_time;

                            UICaller.HIDE_AUTO_MERGE_ADS();
                        }
                        break;
                    case AdsManager.AdsType.DoubleOfflineEarnings:
                        {
                            OfflineManager.Instance.WatchAdFinished();
                        }
                        break;
                    case AdsManager.AdsType.Gem:
                        {
                            // Only the shop panel hides its button and starts the gem cooldown;
                            // UFO gem rewards leave the cooldown untouched.
                            if (!UFOADS)
                            {
                                SwitchAdButton(false);

                                System.DateTime dt_current = UnbiasedTime.Instance.Now();
                                System.DateTime dt_next = dt_current.AddSeconds(AdsManager.Instance.shop_gem_bonus_ads_interval);
                                SaveData.GEM_AD_NEXT_ENABLE_TIME.SAVE(dt_next.ToBinary(), productTag);
                            }

                            // The gems are saved before any animation runs. One flying icon is
                            // spawned per gem, so a 5-gem reward spawns 5 icons.
                            SaveData.GEM.VALUE += AdsManager.Instance.shop_gem_bonus_pre_ads;
                            Messenger<int>.Broadcast(DLEvents.ADD_GEM, AdsManager.Instance.shop_gem_bonus_pre_ads);
                            for (int i = 0; i < AdsManager.Instance.shop_gem_bonus_pre_ads; ++i)
                            {
                                GameObject t_GemIcon = Instantiate(Resources.Load<GameObject>(GameSettings.RES_GEM_ICON), DoozyUI.UIManager.GetMasterCanvas(true).RectTransform);
                                RectTransform t_GemIconRt = t_GemIcon.GetComponent<RectTransform>();

                                // An overriding canvas on the last sorting layer draws each icon
                                // above the rest of the UI.
                                var canvas = t_GemIcon.AddComponent<Canvas>();
                                canvas.overrideSorting = true;
                                canvas.sortingLayerID = SortingLayer.layers[SortingLayer.layers.Length - 1].id;

                                t_GemIconRt.anchoredPosition = Vector3.zero;
                                // SetUpdate(true) runs these tweens on unscaled time, so they
                                // still animate when the game's time scale changes.
                                t_GemIconRt.DOScale(Vector3.one * Random.Range(1.2f, 1.6f), 0.34f).SetEase(Ease.OutExpo).SetUpdate(true);
                                t_GemIconRt.DOAnchorPos(new Vector3(Random.Range(-200f, 200f), Random.Range(-200f, 200f), 0), 0.35f).SetEase(Ease.OutExpo).SetUpdate(true)
                                    .OnComplete(delegate ()
                                    {
                                        // Reparenting to the main gem icon makes the zero anchored
                                        // position below fly the icon onto it. It shrinks to
                                        // nothing for the shop panel and keeps full scale for the
                                        // UFO popup.
                                        t_GemIconRt.SetParent(DLSingleton<PlayerController>.Instance.ui_main_gem_icon.transform);
                                        float t_delay = Random.Range(0.4f, 0.8f);
                                        Vector3 t_Dest = Vector3.zero;
                                        if (UFOADS)
                                        {
                                            t_Dest = Vector3.one;
                                        }
                                        t_GemIconRt.DOScale(t_Dest, Random.Range(0.8f, 1.0f)).SetEase(Ease.OutExpo).SetUpdate(true).SetDelay(t_delay);
                                        t_GemIconRt.DOAnchorPos(Vector2.zero, Random.Range(1.0f, 1.6f)).SetEase(Ease.OutExpo).SetUpdate(true).SetDelay(t_delay)
                                            .OnComplete(() =>
                                            {
                                                // Each arriving icon is destroyed, refreshes the
                                                // displayed gem amount and plays a sound.
                                                Destroy(t_GemIconRt.gameObject);

                                                Messenger<bool, int, int>.Broadcast(DLEvents.UI_UPDATE_GEM_AMOUNT, true, 0, 0);

                                                DoozyUI.UIManager.PlaySound("GetGem");
                                            });
                                    });
                            }
                        }
                        break;
                    case AdsManager.AdsType.Coin:
                        {
                            if (!UFOADS)
                            {
                                System.DateTime dt_current = UnbiasedTime.Instance.Now();
                                System.DateTime dt_next = dt_current.AddSeconds(AdsManager.Instance.shop_coin_bonus_ads_interval);
                                // The shop coin panel starts its cooldown and closes the shop; a
                                // UFO coin reward does neither.
                                SaveData.COIN_AD_NEXT_ENABLE_TIME.SAVE(dt_next.ToBinary(), productTag);

                                UICaller.HIDE_SHOP();
                            }

                            uint t_Coin = GameSettings.GET_OFFLINE_EARNING_COIN(System.Convert.ToUInt32(AdsManager.Instance.shop_coin_bonus_pre_ads), GameSettings.OfflineEarningType.Ads);
                            // Random.Range with int bounds excludes the upper bound, so the gold
                            // is split into 10 to 24 drops.
                            OfflineManager.Instance.DropGold(Random.Range(10, 25), t_Coin);
                        }
                        break;
                    case AdsManager.AdsType.Card:
                        {
                            List<CardsData.Data> t_Data = new List<CardsData.Data>();
                            t_Data.Add(newCardData);
                            // The card is granted through the new-card UI as a one-item list. The
                            // shop panel then removes the saved product for this slot.
                            UICaller.SHOW_GET_NEW_CARD_UI(t_Data);
                            if (!UFOADS)
                            {
                                //购买第1件成功过后.
                                SaveData.CARD.CLEAN_OLD_SHOP_CARD_PRODUCT(newCardData, productTag);
                            }

                            // The slot is marked sold out only if no shop refresh happened while
                            // the ad played.
                            if (cardWaitingForAd)
                            {
                                ProductSoldOut();
                            }
                        }
                        break;
                    default:
                        break;
                }

                if (AdsManager.AdsType.SpeedX2 == adType)
                {
                    // Activation counts are persisted and broadcast with the new total.
                    int t_Value = SaveData.GetInt("exacspd2", 0) + 1;
                    SaveData.SetInt("exacspd2", t_Value);
                    Messenger<string, int>.Broadcast(DLEvents.GAME_SIGNAL, "active-speedx2", t_Value);
                }
                else if (AdsManager.AdsType.AutoMerge == adType)
                {
                    int t_Value = SaveData.GetInt("exactam2", 0) + 1;
                    SaveData.SetInt("exactam2", t_Value);
                    Messenger<string, int>.Broadcast(DLEvents.GAME_SIGNAL, "active-automerge", t_Value);
                }

                if(UFOADS)
                {
                    // Every rewarded UFO ad closes the popup.
                    UICaller.HIDE_UFO_AD_WINDOW();
                }
            }
        );
    }

    /// <summary>
    /// true means the ad is available: the waiting tip hides, and for Gem and Coin the watch button
    /// shows. UFO panels ignore this.
    /// </summary>
    void SwitchAdButton(bool switchValue)
    {
        if (UFOADS)
            return;

        if (null != gemAdWaitingTip)
        {
            gemAdWaitingTip.gameObject.SetActive(!switchValue);
        }
        if (AdsManager.AdsType.Gem == adType || AdsManager.AdsType.Coin == adType)
        {
            watchAdButton.gameObject.SetActive(switchValue);
        }
    }

    void OnClickFreeButton()
    {
        // 为了与UFO关联,在点击按钮时,能量为零;普通用户此广告为零,升级玩家此广告使用.
        SaveData.LOST_COUNT_FOR_UFO.VALUE = 0;
        {
            if (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE > 0)
            {
                SaveData.FREE_UFO_AMOUNT_PER_DAY.VALUE++;
            }
        }
        GameObject flyingIcon = null;
        float duration = 1.3f;
        Ease ease = Ease.OutExpo;
        // For AttackX2 and CoinX2, a copy of the HUD icon flies from the popup to the HUD icon
        // over 1.3 seconds and the 60 bonus seconds are added when it arrives. If the HUD icon is
        // missing, the bonus is added immediately. Coin drops the reduced free amount, and any
        // other type grants nothing here.
        switch (adType)
        {
            case AdsManager.AdsType.AttackX2:
                if (null != DLSingleton<PlayerController>.Instance.ui_attackx2_icon)
                {
                    flyingIcon = Instantiate(DLSingleton<PlayerController>.Instance.ui_attackx2_icon, UFOAD_AttackX2Icon.transform.position, Quaternion.identity, DoozyUI.UIManager.GetMasterCanvas(true).Canvas.transform);
                    flyingIcon.transform.DOMove(DLSingleton<PlayerController>.Instance.ui_attackx2_icon.transform.position, duration).SetEase(ease).OnComplete(() =>
                    {
                        SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE += FreeUFOBonusTime;
                        Destroy(flyingIcon);
                    }).SetUpdate(true);
                }
                else
                {
                    SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE += FreeUFOBonusTime;
                }
                break;
            case AdsManager.AdsType.CoinX2:
                if (null != DLSingleton<PlayerController>.Instance.ui_coinx2_icon)
                {
                    flyingIcon = Instantiate(DLSingleton<PlayerController>.Instance.ui_coinx2_icon, UFOAD_AttackX2Icon.transform.position, Quaternion.identity, DoozyUI.UIManager.GetMasterCanvas(true).Canvas.transform);
                    flyingIcon.transform.DOMove(DLSingleton<PlayerController>.Instance.ui_coinx2_icon.transform.position, duration).SetEase(ease).OnComplete(() =>
                    {
                        SaveData.ADS_DOUBLE_COIN_TIME.VALUE += FreeUFOBonusTime;
                        Destroy(flyingIcon);
                    }).SetUpdate(true);
                }
                else
                {
                    SaveData.ADS_DOUBLE_COIN_TIME.VALUE += FreeUFOBonusTime;
                }
                break;
            case AdsManager.AdsType.Coin:
                uint t_Coin = FreeUFOBonusCoin;
                OfflineManager.Instance.DropGold(Random.Range(10, 25), t_Coin);
                break;
            default:
                break;
        }
    }

    void FlushCardText()
    {
        // Requires both a card and a built icon. It appends the effect value as a percentage in a
        // rich-text colour tag.
        if (cardData == null || (cardIcon == null))
            return;
        cardDescription.text = LocalizationManager.GetTranslation(cardData.descriptionTerm) + " <color=#01F6FF>" + cardData.GetEffectValue.ToString() + "%</color>";
    }

    /// <summary>
    /// Clears sold-out state, removes this slot's previously saved card, rolls one new card (the
    /// first entry DROP_CARD returns, with its amount forced to 1), saves it and rebuilds the icon.
    /// Start calls it when nothing is saved, and the shop refresh event calls it too.
    /// </summary>
    void FlushCardProduct()
    {
        cardSoldOutMask.SetActive(false);
        watchAdButton.interactable = true;
        cardWaitingForAd = false;
        SaveData.CARD.PRODUCT_SOLD_OUT_STATUS_SAVE(false, productTag);
        if (cardData != null)
        {
            // Removing the old record first means Start's scan will not restore the replaced card
            // on the next load.
            SaveData.CARD.CLEAN_OLD_SHOP_CARD_PRODUCT(cardData, productTag);
        }
        cardData = GameSettings.DROP_CARD(true, true, 0)[0];
        cardData.Amount = 1;
        SaveData.CARD.SAVE_SHOP_CARD_PRODUCT(cardData, productTag);

        ShowCardIcon();
    }

    /// <summary>
    /// Popup variant: the card is rolled and shown but never saved, and the sold-out mask is left
    /// as it is.
    /// </summary>
    void FlushCardProduct_UFO()
    {
        watchAdButton.interactable = true;
        cardWaitingForAd = false;
        cardData = GameSettings.DROP_CARD(true, true, 0)[0];
        cardData.Amount = 1;

        ShowCardIcon();
    }

    void ShowCardIcon()
    {
        if (null != cardIcon)
        {
            Destroy(cardIcon.gameObject);
        }
        // The prefab is parented to this panel; any previous icon was destroyed first, so only one
        // card icon exists at a time.
        cardIcon = Instantiate(Resources.Load<CardIcon>(GameSettings.RES_CARD_ICON), GetComponent<RectTransform>());
        cardIcon.InitializeCard(cardData);
        cardIcon.ShowFrontNoAnimation();
        // The card is drawn at scale 1.1 on the UFO popup and 0.65 in the shop, centred in the
        // panel.
        cardIcon.GetComponent<RectTransform>().localScale = Vector3.one * (UFOADS ? 1.1f : 0.65f);
        cardIcon.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // Called after cardIcon is assigned, because FlushCardText returns early while cardIcon is
        // null.
        FlushCardText();
    }

    void ProductSoldOut()
    {
        if (UFOADS)
            return;

        // The persisted flag makes Start show this slot as sold out on later loads until
        // FlushCardProduct clears it. The button is disabled and the card state is cleared.
        SaveData.CARD.PRODUCT_SOLD_OUT_STATUS_SAVE(true, productTag);
        cardSoldOutMask.SetActive(true);
        cardDescription.text = "--";
        watchAdButton.interactable = false;
        if (null != cardIcon)
        {
            Destroy(cardIcon.gameObject);
        }
        cardIcon = null;
        cardData = null;
    }
}
