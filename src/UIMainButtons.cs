using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

/// <summary>
/// The main buttons; the buy-cube button buys a cube of the CubeCrater level.
/// </summary>
public class UIMainButtons : MonoBehaviour
{
    public enum NewTipType
    {
        NewTimeMachine,
    }

    public Button buyCubeButton;

    void OnEnable()
    {
        buyCubeButton.onClick.AddListener(OnClickedBuyCubeButton);
        Messenger<bool>.AddListener(DLEvents.UI_SWITCH_BUY_CUBE_BUTTON, SwitchBuyCubeButton_Listener);
    }

    void OnDisable()
    {
        buyCubeButton.onClick.RemoveListener(OnClickedBuyCubeButton);
        Messenger<bool>.RemoveListener(DLEvents.UI_SWITCH_BUY_CUBE_BUTTON, SwitchBuyCubeButton_Listener);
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
