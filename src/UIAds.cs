using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using SuperScrollView;
using DoozyUI;

public class UIAds : MonoBehaviour
{
    /// <summary>
    /// The last UIAds to wake becomes the instance; OnDestroy clears it only if it is still the
    /// current one.
    /// </summary>
    static UIAds instance_;

    public static UIAds Instance
    {
        get
        {
            return instance_; 
        }
    }

    /// <summary>
    /// 攻速x2开关
    /// </summary>
    public UIToggle speedX2Toggle;

    /// <summary>
    /// 自动合并开关
    /// </summary>
    public UIToggle autoMergeToggle;

    /// <summary>
    /// 攻击x2
    /// </summary>
    public UIButton attackX2Button;

    /// <summary>
    /// 金币x2按钮
    /// </summary>
    public UIButton coinX2Button;

    void Awake()
    {
        instance_ = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Initialize auto merge toggle value.
        if (autoMergeToggle.gameObject.activeInHierarchy)
        {
            // Toggles are only synced when visible; a hidden toggle keeps its stale state until a
            // listener updates it.
            autoMergeToggle.Toggle.isOn = SaveData.AUTO_MERGE_SWITCH.VALUE;
        }

        // Initialize double attack speed ads.
        if (speedX2Toggle.gameObject.activeInHierarchy)
        {
            speedX2Toggle.Toggle.isOn = SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE;
        }

        // Premium users have the ad-reward buttons disabled.
        CheckAdsButtonStatus(SaveData.IS_PREMIUM_USER.VALUE);
    }

    // 玩家是否VIP的事件
    void PremiumUser_Listener(bool isPremiumUser)
    {
        // Becoming premium also unlocks auto merge, so the switch state is recomputed first.
        AutoMergeUnlocked_Listener();

        CheckAdsButtonStatus(isPremiumUser);
    }

    /// <summary>
    /// According the player is premium(pay user).
    /// </summary>
    void CheckAdsButtonStatus(bool isPremiumUser)
    {
        // Interactable is the inverse of premium status.
        attackX2Button.Interactable = !isPremiumUser;
        coinX2Button.Interactable = !isPremiumUser;
    }
    
    /// <summary>
    /// 自动合并开关解锁
    /// </summary>
    void AutoMergeUnlocked_Listener()
    {
        // Overwrite the switch status if the user VIP or unlock switch.
        SaveData.AUTO_MERGE_SWITCH.VALUE = SaveData.AUTO_MERGE_SWITCH_UNLOCKED.VALUE || SaveData.IS_PREMIUM_USER.VALUE;

        // The saved switch is forced to the unlocked state, which overrides an earlier manual off.
        if (autoMergeToggle.gameObject.activeInHierarchy)
        {
            autoMergeToggle.Toggle.isOn = SaveData.AUTO_MERGE_SWITCH.VALUE;
        }
    }

    /// <summary>
    /// 开启攻速x2开关
    /// </summary>
    void DoubleGameSpeed_Listener()
    {
        // Unlike auto merge, premium status does not unlock double speed.
        SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE = SaveData.DOUBLE_GAME_SPEED_UNLOCKED.VALUE;

        if (speedX2Toggle.gameObject.activeInHierarchy)
        {
            speedX2Toggle.Toggle.isOn = SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE;
        }
    }

    void OnEnable()
    {
        // Premium status is refreshed on every enable because change events are missed while this
        // object is disabled.
        CheckAdsButtonStatus(SaveData.IS_PREMIUM_USER.VALUE);

        // Remove or add premium user/pay user check event/delegate.
        Messenger<bool>.AddListener(DLEvents.UI_PREMIUM_USER, PremiumUser_Listener);

        // Remove or add auto merge unlocked event.
        Messenger.AddListener(DLEvents.UI_AUTO_MERGE_UNLOCKED, AutoMergeUnlocked_Listener);

        // Remove or add unlocked speedX2 event listener.
        Messenger.AddListener(DLEvents.UI_DOUBLE_SPEED_UNLOCKED, DoubleGameSpeed_Listener);

        // 添加自动合并开关按键事件
        autoMergeToggle.OnClickToggleOn.AddListener(ToggleOnAutoMerge);
        // Each AddListener here is paired with a RemoveListener in OnDisable; keep them symmetric
        // or handlers will fire twice.
        autoMergeToggle.OnClickToggleOff.AddListener(ToggleOffAutoMerge);

        // 添加攻速X2开关按键事件
        speedX2Toggle.OnClickToggleOn.AddListener(ToggleOnDoubleGameSpeed);
        speedX2Toggle.OnClickToggleOff.AddListener(ToggleOffDoubleGameSpeed);
    }

    private void OnDisable()
    {
        // Remove or add premium user/pay user check event/delegate.
        Messenger<bool>.RemoveListener(DLEvents.UI_PREMIUM_USER, PremiumUser_Listener);

        // Remove or add auto merge unlocked event.
        Messenger.RemoveListener(DLEvents.UI_AUTO_MERGE_UNLOCKED, AutoMergeUnlocked_Listener);

        // Remove or add unlocked speedX2 event listener.
        Messenger.RemoveListener(DLEvents.UI_DOUBLE_SPEED_UNLOCKED, DoubleGameSpeed_Listener);

        // 移除自动合并开关按键事件
        autoMergeToggle.OnClickToggleOn.RemoveListener(ToggleOnAutoMerge);
        autoMergeToggle.OnClickToggleOff.RemoveListener(ToggleOffAutoMerge);

        // 移除攻速x2开关按键事件
        speedX2Toggle.OnClickToggleOn.RemoveListener(ToggleOnDoubleGameSpeed);
        speedX2Toggle.OnClickToggleOff.RemoveListener(ToggleOffDoubleGameSpeed);
    }

    void ToggleOnAutoMerge()
    {
        // 开关在开或解锁情况下
        if(SaveData.AUTO_MERGE_SWITCH_UNLOCKED.VALUE || SaveData.IS_PREMIUM_USER.VALUE)
        {
            SaveData.AUTO_MERGE_SWITCH.VALUE = true;
        }
        // Advertisement ads.
        else
        {
            // We need update the system experience view.
            autoMergeToggle.IsOn = false;

            // The toggle is turned back off before showing the ad, so it turns on only after the
            // unlock event arrives.
            UICaller.SHOW_AUTO_MERGE_ADS();
        }

        UIManager.PlaySound("Click");
    }

    void ToggleOffAutoMerge()
    {
        SaveData.AUTO_MERGE_SWITCH.VALUE = false;

        UIManager.PlaySound("Click");
    }

    /// <summary>
    /// 双倍攻速开关
    /// </summary>
    void ToggleOnDoubleGameSpeed()
    {
        // 打开开关
        if(SaveData.DOUBLE_GAME_SPEED_UNLOCKED.VALUE)
        {
            SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE = true;
        }
        // Advertisement ads.
        else
        {
            // We need update the system experience view.
            speedX2Toggle.IsOn = false;

            // Same pattern: the toggle reverts until the unlock event sets the switch.
            UICaller.SHOW_DOUBLE_GAME_SPEED_ADS();
        }

        UIManager.PlaySound("Click");
    }

    /// <summary>
    /// 双倍攻速开关
    /// </summary>
    void ToggleOffDoubleGameSpeed()
    {
        SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE = false;

        UIManager.PlaySound("Click");
    }

    void OnDestroy()
    {
        if (instance_ == this)
        {
            instance_ = null;
        }
    }

    /// <summary>
    /// This method currently does nothing.
    /// </summary>
    public void EnableGodFingers(bool enable)
    {

    }
}
