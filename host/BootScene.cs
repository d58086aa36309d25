// Scene 0, the boot scene, as the Unity project's scene file would hold it: the camera and light,
// the managers with the fields an inspector would fill, and the DoozyUI master canvas with every
// window the game opens. Objects are built inactive and switched on at the end, so Awake sees the
// filled fields, as when Unity loads a scene.
using System.IO;
using DG.Tweening;
using DLFramework;
using DoozyUI;
using EnergyBarToolkit;
using I2.Loc;
using LeTai.Asset.TranslucentImage;
using SuperScrollView;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds scene 0 in code. Everything goes under one inactive root and is detached at the end, so
/// no Awake runs until every field below is filled.
/// </summary>
static class BootScene
{
    const string Popup = "Popup";
    const string MainUI = "MainUI";

    public static void Build()
    {
        // Inactive from the start: components added to its children below do not wake until those
        // children leave it.
        GameObject root = Make.Inactive(new GameObject("Boot"));
        Transform r = root.transform;

        // At height 380 with a 90° pitch, the camera's forward (0,0,1) turns to (0,-1,0), so it
        // looks straight down.
        GameObject cameraObject = Make.Obj("Main Camera", r, new Vector3(0, 380, 2), typeof(Camera), typeof(TranslucentImageSource), typeof(AmplifyColorEffect), typeof(CameraFilterManager));
        cameraObject.tag = "MainCamera";
        cameraObject.transform.rotation = Quaternion.Euler(90, 0, 0);
        cameraObject.GetComponent<TranslucentImageSource>().enabled = false;
        // The filter is the AmplifyColorEffect on this same camera object.
        cameraObject.GetComponent<CameraFilterManager>().filter = cameraObject.GetComponent<AmplifyColorEffect>();
        Make.Obj("Directional Light", r, typeof(Light)).transform.rotation = Quaternion.Euler(50, -30, 0);

        Make.Obj("GameManager", r, typeof(GameManager));
        DataManager data = Make.Comp<DataManager>("DataManager", r);
        data.CardsData = ScriptableObject.CreateInstance<CardsData>();
        // JsonUtility cannot create a ScriptableObject from JSON, so the asset is made first and
        // then overwritten. Fields missing from the file keep their defaults, and a missing file
        // throws here, before any later object is built.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(GameHost.DataFolder, "CardsData.json")), data.CardsData);
        data.UpgradeData = ScriptableObject.CreateInstance<UpgradeData>();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(GameHost.DataFolder, "UpgradeData.json")), data.UpgradeData);
        Make.Obj("CacheController", r, typeof(CacheController));
        Make.Obj("AdsManager", r, typeof(AdsManager));
        Make.Obj("TTAdController", r, typeof(TTAdController));
        Make.Obj("UmengSDKController", r, typeof(UmengSDKController));
        Make.Obj("AchievementController", r, typeof(AchievementController));
        Make.Obj("AudioController", r, typeof(AudioController));
        Make.Obj("RuntimeConsole", r, typeof(RuntimeConsole));
        Make.Comp<TutorialController>("TutorialController", r);
        VideoEffects(r);
        Make.Obj("EventSystem", r, typeof(EventSystem));

        // The UI camera sits 10 units back on z, apart from the board camera.
        GameObject uiCameraObject = Make.Obj("UICamera", r, new Vector3(0, 0, -10), typeof(Camera), typeof(UICamera), typeof(ShowFPS_OnGUI));
        uiCameraObject.tag = "UICamera";
        uiCameraObject.GetComponent<UICamera>().uiCamera = uiCameraObject.GetComponent<Camera>();
        uiCameraObject.GetComponent<ShowFPS_OnGUI>().enabled = false;

        // The canvas is sized to the screen as it is at build time; a later change of resolution
        // is not followed here.
        Transform canvas = Make.UI("MasterCanvas", r, typeof(Canvas), typeof(UICanvas)).transform;
        ((RectTransform)canvas).sizeDelta = new Vector2(Screen.width, Screen.height);
        canvas.GetComponent<UICanvas>().isMasterCanvas = true;
        // The master canvas renders through the UI camera, so that camera has to be built before
        // this line.
        canvas.GetComponent<Canvas>().worldCamera = uiCameraObject.GetComponent<Camera>();
        MainUi(canvas);
        Popups(canvas);
        Make.Obj("DonkeyFacePreview", r, typeof(DonkeyFacePreview));

        // Each object becomes a root of the scene, switched on in the order built.
        while (r.childCount > 0)
            r.GetChild(0).SetParent(null, false);
        // The loop above always takes child 0, because each SetParent moves that child out of r; a
        // rising index would skip every other child. Each child whose own activeSelf is true comes
        // on as it leaves, so Awake runs in build order. Elements hidden with SetActive(false)
        // stay off. The now empty root is destroyed at the end of the frame.
        Object.Destroy(root);
    }

    static void VideoEffects(Transform r)
    {
        // Every effect starts inactive, so none plays until VideoEffectManager switches it on.
        VideoEffectManager effects = Make.Comp<VideoEffectManager>("VideoEffectManager", r);
        Transform t = effects.transform;
        effects.wind = Make.Inactive(Make.Obj("Wind", t, typeof(ParticleSystem)));
        effects.leaves = Make.Inactive(Make.Obj("Leaves", t, typeof(ParticleSystem)));
        effects.snow = Make.Inactive(Make.Obj("Snow", t, typeof(ParticleSystem)));
        effects.rain = Make.Inactive(Make.Obj("Rain", t, typeof(ParticleSystem)));
        effects.fog = Make.Inactive(Make.Obj("Fog", t, typeof(ParticleSystem)));
        effects.motes = Make.Inactive(Make.Obj("Motes", t, typeof(ParticleSystem)));
        effects.portal = Make.Inactive(Make.Obj("Portal", t, typeof(ParticleSystem), typeof(PolygonArsenal.PolygonRotation)));
        effects.portal.GetComponent<PolygonArsenal.PolygonRotation>().rotateVector = new Vector3(0, 90, 0);
        effects.lightning = Make.Inactive(Make.Obj("Lightning", t, typeof(ParticleSystem)));
        // Flash is a child of Lightning, so it is active only while Lightning is.
        Make.Obj("Flash", effects.lightning.transform, typeof(Light), typeof(PolygonArsenal.PolygonLightFade));
        effects.flamethrower = Make.Inactive(Make.Obj("Flamethrower", t, typeof(ParticleSystem)));
    }

    /// <summary>A DoozyUI element, hidden until the game shows it.</summary>
    static Transform Element(string name, string category, Transform canvas, bool pauses = false)
    {
        // The name and category must match the pair later passed to UIManager.ShowUiElement and
        // HideUiElement, for example "Shop_Window" with Popup.
        GameObject go = Make.UI(name, canvas, typeof(UIElement));
        UIElement element = go.GetComponent<UIElement>();
        element.elementName = name;
        element.elementCategory = category;
        // Only windows built with pauses get PauseGameWhenOpenWindow, and its private windowName
        // is set to the same element name.
        if (pauses)
        {
            PauseGameWhenOpenWindow pause = go.AddComponent<PauseGameWhenOpenWindow>();
            Make.Field(pause, "windowName", name);
        }
        // Hidden after its parts are added; it stays off when the root is dissolved until the game
        // shows it.
        go.SetActive(false);
        return go.transform;
    }

    static Button NamedButton(string name, Transform parent)
    {
        return Make.UI<Button>(name, parent);
    }

    /// <summary>
    /// Builds a UIAdsWindow with every part it references. The watch-ad button is named after the
    /// offer, for example "ShopGem_WatchAd". productTag stays 0 unless a value is given.
    /// </summary>
    static UIAdsWindow Offer(string name, Transform parent, AdsManager.AdsType type, int productTag = 0)
    {
        UIAdsWindow offer = Make.UI<UIAdsWindow>(name, parent);
        Transform t = offer.transform;
        offer.adType = type;
        offer.productTag = productTag;
        offer.watchAdButton = NamedButton(name + "_WatchAd", t);
        offer.watchAdButtonText = Make.UI<Text>("Label", offer.watchAdButton.transform);
        offer.timerLabel = Make.UI<TextMeshProUGUI>("Timer", t);
        offer.bar = Make.UI<EnergyBar>("Bar", t);
        offer.gemAdWaitingTip = Make.UI("WaitingTip", t);
        offer.glowAnimi = Make.UI<DOTweenAnimation>("Glow", t);
        offer.cardDescription = Make.UI<Text>("CardDescription", t);
        offer.cardSoldOutMask = Make.UI("SoldOut", t);
        return offer;
    }

    static void MainUi(Transform canvas)
    {
        // The player's counters, where gold, cards and gems fly to.
        PlayerController player = Make.Comp<PlayerController>("PlayerController", canvas.parent);
        // The controller sits beside the canvas under the root, so it is detached and woken with
        // the managers. The icons it points to are on the canvas.
        player.ui_gold_icon = Make.UI("GoldIcon", canvas);
        player.ui_gold_icon.transform.position = new Vector3(150, 1800, 0);
        player.ui_timemachine_icon = Make.UI("TimeMachineIcon", canvas);
        player.ui_timemachine_icon.transform.position = new Vector3(980, 1600, 0);
        player.ui_main_gem_icon = Make.UI("GemIcon", canvas);
        player.ui_main_gem_icon.transform.position = new Vector3(500, 1800, 0);
        player.ui_attackx2_icon = Make.UI("AttackX2Icon", canvas);
        player.ui_coinx2_icon = Make.UI("CoinX2Icon", canvas);
        // The range is 1 to 10, and the slider starts at 5.
        Slider slider = Make.UI<Slider>("SpeedSlider", canvas);
        slider.minValue = 1;
        slider.maxValue = 10;
        slider.value = 5;
        player.speedSliderForEditor = slider;

        Make.UI("UIBattle", canvas, typeof(UIBattle));
        UIMainButtons buttons = Make.UI<UIMainButtons>("MainButtons", canvas);
        buttons.buyCubeButton = NamedButton("BuyCubeButton", buttons.transform);
        buttons.bossFightButton = NamedButton("BossFightButton", buttons.transform);
        // Buttons whose on-click list in the scene opens a window.
        NamedButton("ShopButton", buttons.transform).onClick.AddListener(() => UIManager.ShowUiElement("Shop_Window", Popup));
        NamedButton("CardsButton", buttons.transform).onClick.AddListener(() => UIManager.ShowUiElement("Cards_Window", Popup));

        // The ads buttons bar: the two switches and the attack and coin boost offers.
        Transform bar = Element("AdsButtons_Panel", MainUI, canvas);
        UIAds ads = Make.UI<UIAds>("UIAds", bar);
        ads.autoMergeToggle = Make.UI("AutoMergeToggle", ads.transform, typeof(Toggle), typeof(UIToggle)).GetComponent<UIToggle>();
        ads.speedX2Toggle = Make.UI("SpeedX2Toggle", ads.transform, typeof(Toggle), typeof(UIToggle)).GetComponent<UIToggle>();
        UIAdsWindow attack = Offer("AttackX2", ads.transform, AdsManager.AdsType.AttackX2);
        // The DoozyUI UIButton goes on the same object as the offer's watch-ad Button, so both
        // components sit on one button.
        ads.attackX2Button = attack.watchAdButton.gameObject.AddComponent<UIButton>();
        UIAdsWindow coin = Offer("CoinX2", ads.transform, AdsManager.AdsType.CoinX2);
        ads.coinX2Button = coin.watchAdButton.gameObject.AddComponent<UIButton>();

        UIMissionInfo info = Element("MissionInfo_Panel", MainUI, canvas).gameObject.AddComponent<UIMissionInfo>();
        info.itemContainer = Make.UI("Items", info.transform).transform;

        Transform loaderPanel = Element("SceneLoader_Panel", MainUI, canvas);
        SceneLoader loader = Make.UI<SceneLoader>("SceneLoader", loaderPanel);
        loader.bar = Make.UI<EnergyBar>("LoadingBar", loader.transform);
        loader.appVersionLabel = Make.UI<Text>("Version", loader.transform);
        // The loader panel is the only element shown at start. Element hid it, so it is switched
        // back on and marked visible for DoozyUI.
        loaderPanel.gameObject.SetActive(true);
        loaderPanel.GetComponent<UIElement>().isVisible = true;

        Make.UI("Notification", canvas, typeof(NotificationPosFix));
        GameObject superText = Make.UI("SuperText", canvas, typeof(SuperTextMesh), typeof(Localize), typeof(I2_SuperText_Helper));
        superText.GetComponent<Localize>().Term = "MissionCompleted";
    }

    static void Popups(Transform canvas)
    {
        Transform tip = Element("Tip_Window", Popup, canvas, true);
        Make.UI<Text>("TipText", tip);
        NamedButton("ConfirmButton", tip);
        NamedButton("CancelButton", tip);

        Transform unlocked = Element("UnlockedTip_Window", Popup, canvas, true);
        Make.UI("Merge", unlocked);
        Make.UI("Turret", unlocked);
        Make.UI("NewCube", unlocked, typeof(Image));
        NamedButton("CloseButton", unlocked);

        Element("Waiting_Layer", Popup, canvas);
        // Closing hides the window by the same name and category it was built with.
        NamedButton("CloseButton", Element("PremiumBonus_Window", Popup, canvas, true))
            .onClick.AddListener(() => UIManager.HideUiElement("PremiumBonus_Window", Popup));

        Transform newCard = Element("GetNewCard_Window", Popup, canvas, true);
        Make.UI("Cards", newCard);
        NamedButton("CloseButton", newCard);

        UIAdsWindow ufo = Offer("UFOAd_Offer", Element("UFOAd_Window", Popup, canvas, true), AdsManager.AdsType.Coin);
        ufo.UFOADS = true;
        ufo.UFOAD_CoinIcon = Make.UI("CoinIcon", ufo.transform);
        ufo.UFOAD_GemIcon = Make.UI("GemIcon", ufo.transform);
        ufo.UFOAD_AttackX2Icon = Make.UI("AttackX2Icon", ufo.transform);
        ufo.UFOAD_CoinX2Icon = Make.UI("CoinX2Icon", ufo.transform);
        ufo.freeButton = NamedButton("UFOAd_Free", ufo.transform);
        ufo.closeButton = NamedButton("UFOAd_Close", ufo.transform);
        // Both the close button and the free button hide the UFO window by its element name and
        // category.
        ufo.closeButton.onClick.AddListener(() => UIManager.HideUiElement("UFOAd_Window", Popup));
        ufo.freeButton.onClick.AddListener(() => UIManager.HideUiElement("UFOAd_Window", Popup));
        ufo.title = Make.UI<Text>("Title", ufo.transform);

        Offer("AutoMerge", Element("AutoMergeAds_Window", Popup, canvas, true), AdsManager.AdsType.AutoMerge);
        Offer("SpeedX2", Element("DoubleGameSpeedAds_Window", Popup, canvas, true), AdsManager.AdsType.SpeedX2);

        Transform shop = Element("Shop_Window", Popup, canvas, true);
        // Product tags: the three ad offers take 1, 2 and 3, and the card slots take 10 + i, that
        // is 11, 12 and 13, so no two shop items share a tag.
        Offer("ShopGem", shop, AdsManager.AdsType.Gem, 1);
        Offer("ShopCoin", shop, AdsManager.AdsType.Coin, 2);
        Offer("ShopCard", shop, AdsManager.AdsType.Card, 3);
        for (int i = 1; i <= 3; i++)
        {
            UIBuyCard slot = Make.UI<UIBuyCard>("BuyCard_" + i, shop);
            slot.productTag = 10 + i;
            slot.buyButton = NamedButton("BuyCard_" + i + "_Buy", slot.transform);
            slot.priceText = Make.UI<Text>("Price", slot.transform);
            slot.cardDescription = Make.UI<Text>("Description", slot.transform);
            slot.soldOutMask = Make.UI("SoldOut", slot.transform);
        }
        // The shop and cards windows cover the board, so the buy button hides while they are open.
        Make.Field(shop.GetComponent<PauseGameWhenOpenWindow>(), "hideBuyCubeButton", true);
        NamedButton("Shop_Close", shop).onClick.AddListener(() => UIManager.HideUiElement("Shop_Window", Popup));

        Transform cards = Element("Cards_Window", Popup, canvas, true);
        UICards list = cards.gameObject.AddComponent<UICards>();
        list.itemContainer = Make.UI("Items", cards).transform;
        list.itemPrefab = CardsListItemPrefab();
        Make.Field(cards.GetComponent<PauseGameWhenOpenWindow>(), "hideBuyCubeButton", true);
        NamedButton("Cards_Close", cards).onClick.AddListener(() => UIManager.HideUiElement("Cards_Window", Popup));

        Transform offline = Element("OfflineEarnings_Panel", Popup, canvas, true);
        // OfflineManager goes under the root like the other managers; the panels it drives are
        // popup elements on the canvas.
        OfflineManager offlineManager = Make.Comp<OfflineManager>("OfflineManager", canvas.parent);
        offlineManager.offlineEarningPanel = offline.GetComponent<UIElement>();
        offlineManager.waitingForIAP_Panel = Element("WaitingForIAP_Panel", Popup, canvas).GetComponent<UIElement>();
        offlineManager.coinAmountText = Make.UI<Text>("CoinAmount", offline);
        UIAdsWindow doubleOffline = Offer("DoubleOffline", offline, AdsManager.AdsType.DoubleOfflineEarnings);
        // The double-earnings button is the offer's own watch-ad button, not a second button.
        offlineManager.doubleCoinButton = doubleOffline.watchAdButton;
        offlineManager.closeButton = NamedButton("Offline_Close", offline);

        // A plain object, not an Element: it has no UIElement and no pause component, and it is
        // hidden by the SetActive at the end. Its four fields are private, so they are set through
        // Make.Field.
        Transform password = Make.UI("PasswordTip", canvas).transform;
        PasswordConfirmTip passwordTip = password.gameObject.AddComponent<PasswordConfirmTip>();
        Make.Field(passwordTip, "confirmButton", NamedButton("Password_Confirm", password));
        Make.Field(passwordTip, "cancelButton", NamedButton("Password_Cancel", password));
        Make.Field(passwordTip, "tipText", Make.UI<Text>("Password_Tip", password));
        Make.Field(passwordTip, "inputText", Make.UI<InputField>("Password_Input", password));
        password.gameObject.SetActive(false);
    }

    /// <summary>
    /// Built outside the scene root, with BuildingAssets on. The finally sets the flag to false,
    /// not back to its earlier value, so this must not run inside another block that sets it.
    /// </summary>
    static CardsListItem CardsListItemPrefab()
    {
        EngineLoop.BuildingAssets = true;
        try
        {
            GameObject go = Make.UI("CardsListItem", null, typeof(LoopListViewItem2));
            CardsListItem item = go.AddComponent<CardsListItem>();
            item.descriptionText = Make.UI<Text>("Description", go.transform);
            item.additionValueText = Make.UI<Text>("AdditionValue", go.transform);
            item.additionValuePerCardText = Make.UI<Text>("AdditionValuePerCard", go.transform);
            item.newTip = Make.UI("NewTip", go.transform);
            // The icon comes from the same builder as the Resources card icon and is moved under
            // the item, keeping its local layout.
            item.icon = Prefabs.CardIconPrefab().GetComponent<CardIcon>();
            item.icon.transform.SetParent(go.transform, false);
            return item;
        }
        finally
        {
            EngineLoop.BuildingAssets = false;
        }
    }
}
