// The host plays the Unity player's part: it builds the boot scene and the prefabs, loads the level
// scene when the game asks for it, runs frames of 1/60 s and turns typed commands into touches,
// clicks, console commands and focus changes. All game logic stays in the game's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DG.Tweening;
using DoozyUI;
using I2.Loc;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.UI;

public class GameHost
{
    public const float FrameTime = 1f / 60f;
    public static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "Data");

    static Action<string> gameEventHandler;
    int pendingLevel = -1;
    bool levelLoaded;

    /// <summary>Starts the game as a player start would: the boot scene with an existing save file.</summary>
    public GameHost(string prefsPath)
    {
        EngineLoop.Reset();
        DOTween.KillAll();
        MessengerInternal.eventTable.Clear();
        PlayerPrefs.FilePath = prefsPath;
        LocalizationManager.LoadTerms(Path.Combine(DataFolder, "Localization.json"));
        // One game at a time listens: a new start replaces the last one.
        UIManager.OnGameEvent -= gameEventHandler;
        gameEventHandler = OnGameEvent;
        UIManager.OnGameEvent += gameEventHandler;
        Prefabs.Register();
        BootScene.Build();
    }

    void OnGameEvent(string gameEvent)
    {
        // The level scene loads asynchronously in Unity: it arrives later, not within this call.
        if (gameEvent.StartsWith("LoadLevel_"))
            pendingLevel = int.Parse(gameEvent.Substring("LoadLevel_".Length));
    }

    public void Frame()
    {
        EngineLoop.Frame(FrameTime);
        // The level scene arrives once the frame has ended, after an unloaded level is gone.
        if (pendingLevel >= 0)
        {
            int level = pendingLevel;
            pendingLevel = -1;
            LevelScene.Load(level);
            GameManager.Instance.OnSceneLoadCompleted();
            // The boot scene's loading panel closes once the first level has arrived; a reload's
            // panel is closed by the game itself.
            if (!levelLoaded)
                UIManager.HideUiElement("SceneLoader_Panel", "MainUI");
            levelLoaded = true;
        }
    }

    public void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += FrameTime)
            Frame();
    }

    public CubeContainer MergeCell(int index)
    {
        return GameObject.FindGameObjectWithTag(GameSettings.TAG_CONTAINER_ON_MERGE).transform.GetChild(index).GetComponent<CubeContainer>();
    }

    public CubeContainer TurretCell(int index)
    {
        return GameObject.FindGameObjectWithTag(GameSettings.TAG_CONTAINER_ON_TURRET).transform.GetChild(index).GetComponent<CubeContainer>();
    }

    public CubeContainer Cell(string name)
    {
        if (name == "ashcan")
            return GameObject.FindGameObjectWithTag(GameSettings.TAG_CONTAINER_ON_ASHCAN).GetComponent<CubeContainer>();
        int index = int.Parse(name.Substring(1));
        return name[0] == 't' ? TurretCell(index) : MergeCell(index);
    }

    static Vector2 ScreenPoint(Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        return new Vector2(p.x, p.y);
    }

    static Touch TouchAt(Vector2 position, TouchPhase phase)
    {
        Touch touch = new Touch();
        touch.position = position;
        touch.phase = phase;
        return touch;
    }

    /// <summary>A finger put on the cube of one cell, moved to another cell and lifted.</summary>
    public void Drag(CubeContainer from, CubeContainer to)
    {
        Vector2 start = ScreenPoint(from.transform.position);
        // The held cube floats at height 3 and DRAG_OFFSET ahead of the finger, so the finger
        // stops that far before the target cell.
        Vector2 end = ScreenPoint(to.transform.position + new Vector3(0, 3, 0) - GameSettings.DRAG_OFFSET * 2);
        Input.SetTouches(TouchAt(start, TouchPhase.Began));
        Frame();
        for (int i = 1; i <= 10; i++)
        {
            Input.SetTouches(TouchAt(Vector2.Lerp(start, end, i / 10f), TouchPhase.Moved));
            Frame();
        }
        Input.SetTouches();
        Frame();
    }

    public void Tap(Vector3 world)
    {
        Input.SetTouches(TouchAt(ScreenPoint(world), TouchPhase.Began));
        Frame();
        Input.SetTouches();
        Frame();
    }

    /// <summary>A click on the named UI object: a button, a toggle or a DoozyUI toggle.</summary>
    public string Click(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null)
            return "no active object named " + name;
        if (UIManager.Instance.ButtonClicksDisabled)
            return "button clicks are disabled";
        Toggle toggle = go.GetComponent<Toggle>();
        Button button = go.GetComponent<Button>();
        if (toggle != null)
            toggle.isOn = !toggle.isOn;
        else if (button != null && button.interactable)
            button.onClick.Invoke();
        else
            return name + " is not clickable";
        return "clicked " + name;
    }

    public string Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return null;
        switch (words[0])
        {
            case "run":
                Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                return null;
            case "drag":
                Drag(Cell(words[1]), Cell(words[2]));
                Run(1f);
                return null;
            case "tap":
                GameObject ufo = GameObject.Find(GameSettings.RES_UFO + "(Clone)");
                if (ufo == null)
                    return "no UFO in the sky";
                Tap(ufo.transform.position);
                return null;
            case "click":
                string result = Click(words[1]);
                Frame();
                return result;
            case "type":
                GameObject field = GameObject.Find(words[1]);
                if (field == null || field.GetComponent<InputField>() == null)
                    return "no input field named " + words[1];
                field.GetComponent<InputField>().text = words.Length > 2 ? string.Join(" ", words.Skip(2)) : "";
                return null;
            case "console":
                return words.Length == 1 ? string.Join("\n", CommandHandlers.List()) : CommandHandlers.Execute(string.Join(" ", words.Skip(1)));
            case "focus":
                EngineLoop.Focus(words[1] == "on");
                Frame();
                return null;
            case "send":
                return Send(words[1], words.Length > 2 ? words[2] : null);
            case "password":
                // The cheat system's entry, which lies outside the game's code, asks for the password.
                GameObject.Find("MasterCanvas").GetComponentsInChildren<PasswordConfirmTip>(true)[0]
                    .Initializ(words[1], () => Debug.Log("password accepted"));
                return null;
            case "state":
                return State();
            case "quit":
                EngineLoop.Quit();
                return "saved";
            default:
                return "unknown command: " + words[0];
        }
    }

    /// <summary>
    /// The messages whose senders lie outside the game's code: the upgrade panel, the card shop's
    /// refresh and the purchase of premium.
    /// </summary>
    static string Send(string message, string argument)
    {
        switch (message)
        {
            case "UI_UPGRADES":
                // The upgrade panel pays the price from the gold and raises the saved level first.
                UpgradeData.UpgradeDataType type = (UpgradeData.UpgradeDataType)Enum.Parse(typeof(UpgradeData.UpgradeDataType), argument);
                uint price = GameSettings.UPGRADE_PRICE(type);
                if (SaveData.GOLD.GetGold() < price)
                    return "not enough gold: " + type + " costs " + price;
                SaveData.GOLD.CutGold(price, true, true);
                SaveData.SetInt("UPGRADES_LEVEL_" + (int)type, SaveData.GET_UPGRADES_LEVEL(type) + 1);
                Messenger<UpgradeData.UpgradeDataType>.Broadcast(DLEvents.UI_UPGRADES, type);
                return type + " level " + SaveData.GET_UPGRADES_LEVEL(type) + " for " + price + " gold";
            case "UI_FLUSH_CARD_SHOP":
                Messenger.Broadcast(DLEvents.UI_FLUSH_CARD_SHOP);
                return null;
            case "UI_PREMIUM_USER":
                Messenger<bool>.Broadcast(DLEvents.UI_PREMIUM_USER, bool.Parse(argument));
                return null;
            default:
                return "unknown message: " + message;
        }
    }

    public string State()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("level " + SaveData.MISSION_LEVEL.VALUE + ", gold " + SaveData.GOLD.GetGold() + ", gems " + SaveData.GEM.VALUE + ", time scale " + Time.timeScale);
        GameManager gm = GameManager.Instance;
        if (gm != null && gm.CubeManager != null)
        {
            sb.Append("cells:");
            for (int i = 0; i < 16; i++) sb.Append(" m" + i + "=" + CellText(MergeCell(i)));
            sb.AppendLine();
            sb.Append("turrets:");
            for (int i = 0; i < 12; i++) sb.Append(" t" + i + "=" + CellText(TurretCell(i)));
            sb.AppendLine();
            sb.AppendLine("enemies " + gm.MissionManager.enemyList.Count);
        }
        sb.AppendLine("panels: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<UIElement>().Where(e => e.isVisible).Select(e => e.elementName)));
        GameObject passwordTip = GameObject.Find("Password_Tip");
        if (passwordTip != null)
            sb.AppendLine("password tip: " + passwordTip.GetComponent<Text>().text);
        sb.Append("boosts: auto-merge " + SaveData.ADS_AUTO_MERGE_TIME.VALUE + " s, speed " + SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE
            + " s, attack " + SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE + " s, coin " + SaveData.ADS_DOUBLE_COIN_TIME.VALUE + " s");
        return sb.ToString();
    }

    static string CellText(CubeContainer cell)
    {
        if (cell.Locked) return "locked";
        if (cell.Cube == null) return "-";
        return CubeSetting.StringFromColorType(cell.Cube.ColorType) + cell.Cube.CubeLevel;
    }
}
