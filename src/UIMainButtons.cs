using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

/// <summary>
/// The main buttons; the buy-cube button buys a cube of the CubeCrater level, the boss button
/// starts the boss fight while one is pending.
/// </summary>
public class UIMainButtons : MonoBehaviour
{
    public enum NewTipType
    {
        NewTimeMachine,
    }

    public Button buyCubeButton;
    public Button bossFightButton;

    void OnEnable()
    {
        buyCubeButton.onClick.AddListener(OnClickedBuyCubeButton);
        bossFightButton.onClick.AddListener(OnClickedBossFightButton);
        Messenger<bool>.AddListener(DLEvents.UI_SWITCH_BUY_CUBE_BUTTON, SwitchBuyCubeButton_Listener);
        Messenger<string, object, object>.AddListener(TutorialEvents.SIMPLE_TRIGGER, SimpleTrigger_Listener);
        bossFightButton.gameObject.SetActive(SaveData.READY_TO_FIGHT_BOSS.VALUE);
    }

    void OnDisable()
    {
        buyCubeButton.onClick.RemoveListener(OnClickedBuyCubeButton);
        bossFightButton.onClick.RemoveListener(OnClickedBossFightButton);
        Messenger<bool>.RemoveListener(DLEvents.UI_SWITCH_BUY_CUBE_BUTTON, SwitchBuyCubeButton_Listener);
        Messenger<string, object, object>.RemoveListener(TutorialEvents.SIMPLE_TRIGGER, SimpleTrigger_Listener);
    }

    // A lost boss fight, and each win on the level before it, offers the boss challenge.
    void SimpleTrigger_Listener(string trigger, object arg1, object arg2)
    {
        if (trigger == TutorialEvents.TRIGGER_BOSS_CHALLENGE_READY)
            bossFightButton.gameObject.SetActive(SaveData.READY_TO_FIGHT_BOSS.VALUE);
    }

    void OnClickedBossFightButton()
    {
        bossFightButton.gameObject.SetActive(false);
        DLSingleton<GameManager>.Instance.MissionManager.BossFight();
    }

    void SwitchBuyCubeButton_Listener(bool show)
    {
        buyCubeButton.gameObject.SetActive(show);
    }

    void OnClickedBuyCubeButton()
    {
        CubeManager cubeManager = DLSingleton<GameManager>.Instance.CubeManager;
        // The board is built 0.8 s after the level loads.
        if (null == cubeManager || !cubeManager.EnableBuyCubes)
            return;

        int level = SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.CubeCrater);
        uint price = GameSettings.BUY_CUBE_PRICE(level);
        if (SaveData.GOLD.GetGold() < price)
        {
            UIManager.PlaySound("Error");
            return;
        }

        // No free cell gives null (AddCube shows the tip and plays the error sound); then no gold is taken.
        if (null != cubeManager.AddCube(level, false))
        {
            SaveData.GOLD.CutGold(price, true, true);
        }
    }
}
