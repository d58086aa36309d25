/*
 * Walks a new player through a fixed list of phases, keeping the current phase only in
 * SaveData.TUTORIAL_PHASE. OnGameSceneLoaded has to run first: it subscribes the Messenger
 * handlers and enters the saved phase. EnterPhase records the phase, passes some phases straight
 * on, and otherwise shows that phase's hint. Each handler reads the saved phase, and when its
 * event completes that phase it calls NextPhase, which enters the next entry of PHASES. Entering
 * FINISHED unsubscribes the handlers, and the listening flag keeps subscribing and unsubscribing
 * to once each.
 */
using UnityEngine;
using I2.Loc;

/// <summary>
/// Runs the new player tutorial: each TutorialPhase shows its hint and waits for its
/// TutorialEvents message, then the next phase starts. The phase is saved, so a restart goes on
/// from it.
/// </summary>
public class TutorialController : DLSingleton<TutorialController>
{
    /// <summary>
    /// Set in the scene; false skips the tutorial.
    /// </summary>
    public bool TutorialEnabled = true;

    // In phase order.
    static readonly int[] PHASES =
    {
        TutorialPhase.BUY_CUBES,
        TutorialPhase.MERGE_CUBES,
        TutorialPhase.SETTLE_TURRET,
        TutorialPhase.BUY_CUBES_2,
        TutorialPhase.MERGE_CUBES_2,
        TutorialPhase.UPGRADE_TURRET,
        TutorialPhase.MOVE_TURRET,
        TutorialPhase.ATTACK_X2_ADS,
        TutorialPhase.AUTO_MERGE,
        TutorialPhase.UPGRADE_CRYSTAL,
        TutorialPhase.TIMEMACHINE,
        TutorialPhase.CARDS,
        TutorialPhase.CUBE_SELLING,
        TutorialPhase.FINISHED,
    };

    /// <summary>
    /// Compared with the normalCubes total carried by CUBE_SETTLED, not with a count kept here, so
    /// it serves both buying phases.
    /// </summary>
    const int CUBES_TO_BUY = 2;
    /// <summary>
    /// Counted in mergeCount, which is not saved and is reset on entering MERGE_CUBES_2, so after a
    /// restart all five merges are needed again.
    /// </summary>
    const int MERGES_IN_MERGE_CUBES_2 = 5;
    public const int TASK_TUTOR_KEY = 8921;

    int mergeCount = 0;
    /// <summary>
    /// Guards AddListeners and RemoveListeners, so OnGameSceneLoaded called twice adds no duplicate
    /// handlers, and OnDestroy after FINISHED removes nothing twice.
    /// </summary>
    bool listening = false;

    /// <summary>
    /// Called when the level is ready and the tutorial is not finished.
    /// </summary>
    public void OnGameSceneLoaded()
    {
        // Handlers are added before EnterPhase, because entering FINISHED, directly or through
        // skipped phases, removes them; in the other order they would stay subscribed after the
        // tutorial ends.
        AddListeners();

        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        // The first mission starts at SETTLE_TURRET; a later phase starts it on load.
        if (phase > TutorialPhase.SETTLE_TURRET)
        {
            DLSingleton<GameManager>.Instance.MissionManager.StartFirstMission();
        }
        EnterPhase(phase);
    }

    /// <summary>
    /// Shows the task hint once; the int 8921 marks it as shown.
    /// </summary>
    public void TryStartTaskTutor()
    {
        if (SaveData.GetInt(TASK_TUTOR_KEY, 0) > 0)
            return;

        SaveData.SetInt(TASK_TUTOR_KEY, 1);
        UICaller.SHOW_TIP(UICaller.TipType.onlyTip, LocalizationManager.GetTranslation("Tutorial/TaskTutor"));
    }

    public void ShowCubeSellingTip()
    {
        UICaller.SHOW_TIP(UICaller.TipType.onlyTip, LocalizationManager.GetTranslation("Tutorial/CubeSelling"));
    }

    void EnterPhase(int phase)
    {
        // The phase is saved before anything else because NextPhase searches from the saved value;
        // a skipped phase saved too late would make NextPhase enter this same phase again and
        // loop.
        SaveData.TUTORIAL_PHASE.VALUE = phase;

        switch (phase)
        {
            // Their panels are not in this code: passed at once.
            case TutorialPhase.UPGRADE_TURRET:
            case TutorialPhase.UPGRADE_CRYSTAL:
            case TutorialPhase.TIMEMACHINE:
                // Example: entering UPGRADE_TURRET saves it, and NextPhase then enters
                // MOVE_TURRET, the next entry of PHASES.
                NextPhase();
                return;
            case TutorialPhase.FINISHED:
                RemoveListeners();
                // FINISHED shows no hint; it turns the ads buttons and the god fingers back on.
                UICaller.SHOW_ADS_BUTTONS(true);
                UIAds.Instance.EnableGodFingers(true);
                return;
            case TutorialPhase.MERGE_CUBES_2:
                mergeCount = 0;
                break;
            case TutorialPhase.ATTACK_X2_ADS:
            case TutorialPhase.AUTO_MERGE:
                // The attack button and the auto-merge switch sit on the ads buttons.
                UICaller.SHOW_ADS_BUTTONS(true);
                break;
        }

        // SHOW_TIP waits in its queue while another tip is open, so this hint may appear only
        // after the earlier tip is closed.
        UICaller.SHOW_TIP(UICaller.TipType.onlyTip, LocalizationManager.GetTranslation(HintTerm(phase)));
    }

    void NextPhase()
    {
        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        // Enters the first entry greater than the saved phase, so PHASES must be in ascending
        // order of value. A saved phase at or past the last entry enters nothing.
        foreach (int p in PHASES)
        {
            if (p > phase)
            {
                EnterPhase(p);
                return;
            }
        }
    }

    static string HintTerm(int phase)
    {
        switch (phase)
        {
            case TutorialPhase.BUY_CUBES: return "Tutorial/BuyCubes";
            case TutorialPhase.MERGE_CUBES: return "Tutorial/MergeCubes";
            case TutorialPhase.SETTLE_TURRET: return "Tutorial/SettleTurret";
            case TutorialPhase.BUY_CUBES_2: return "Tutorial/BuyCubes2";
            case TutorialPhase.MERGE_CUBES_2: return "Tutorial/MergeCubes2";
            case TutorialPhase.MOVE_TURRET: return "Tutorial/MoveTurret";
            case TutorialPhase.ATTACK_X2_ADS: return "Tutorial/AttackX2Ads";
            case TutorialPhase.AUTO_MERGE: return "Tutorial/AutoMerge";
            case TutorialPhase.CARDS: return "Tutorial/Cards";
            case TutorialPhase.CUBE_SELLING: return "Tutorial/CubeSelling";
        }
        // Reached only by phases missing from the switch; the term is built from the number, so a
        // phase of value 7 gives "Tutorial/7".
        return "Tutorial/" + phase;
    }

    void AddListeners()
    {
        if (listening)
            return;
        listening = true;

        Messenger<Cube, int>.AddListener(TutorialEvents.CUBE_SETTLED, CubeSettled_Listener);
        Messenger<Cube, Cube, Cube>.AddListener(TutorialEvents.CUBES_MERGED, CubesMerged_Listener);
        Messenger<Cube, bool>.AddListener(TutorialEvents.TURRET_SETTLED, TurretSettled_Listener);
        Messenger<string, object, object>.AddListener(TutorialEvents.SIMPLE_TRIGGER, SimpleTrigger_Listener);
        Messenger<string>.AddListener(TutorialEvents.BUTTON_CLICKED, ButtonClicked_Listener);
        Messenger<Cube>.AddListener(TutorialEvents.CUBE_SOLD, CubeSold_Listener);
        Messenger<string, GameObject>.AddListener(TutorialEvents.PANEL_OPENED, PanelOpened_Listener);
    }

    void RemoveListeners()
    {
        if (!listening)
            return;
        listening = false;

        Messenger<Cube, int>.RemoveListener(TutorialEvents.CUBE_SETTLED, CubeSettled_Listener);
        Messenger<Cube, Cube, Cube>.RemoveListener(TutorialEvents.CUBES_MERGED, CubesMerged_Listener);
        Messenger<Cube, bool>.RemoveListener(TutorialEvents.TURRET_SETTLED, TurretSettled_Listener);
        Messenger<string, object, object>.RemoveListener(TutorialEvents.SIMPLE_TRIGGER, SimpleTrigger_Listener);
        Messenger<string>.RemoveListener(TutorialEvents.BUTTON_CLICKED, ButtonClicked_Listener);
        Messenger<Cube>.RemoveListener(TutorialEvents.CUBE_SOLD, CubeSold_Listener);
        Messenger<string, GameObject>.RemoveListener(TutorialEvents.PANEL_OPENED, PanelOpened_Listener);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribes here too, so Messenger holds no handlers of a destroyed controller when the
        // tutorial never reached FINISHED.
        RemoveListeners();
    }

    void CubeSettled_Listener(Cube cube, int normalCubes)
    {
        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        // A settled cube in any other phase, or with fewer than two normal cubes, is ignored.
        if ((phase == TutorialPhase.BUY_CUBES || phase == TutorialPhase.BUY_CUBES_2) && normalCubes >= CUBES_TO_BUY)
            NextPhase();
    }

    void CubesMerged_Listener(Cube c1, Cube c2, Cube newCube)
    {
        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        if (phase == TutorialPhase.MERGE_CUBES)
        {
            NextPhase();
        }
        else if (phase == TutorialPhase.MERGE_CUBES_2)
        {
            mergeCount++;
            if (mergeCount >= MERGES_IN_MERGE_CUBES_2)
                NextPhase();
        }
    }

    void TurretSettled_Listener(Cube cube, bool diffContainer)
    {
        if (SaveData.TUTORIAL_PHASE.VALUE != TutorialPhase.SETTLE_TURRET)
            return;

        // The first mission starts before the phase moves on, matching OnGameSceneLoaded, which
        // starts it on load only for phases after SETTLE_TURRET.
        DLSingleton<GameManager>.Instance.MissionManager.StartFirstMission();
        NextPhase();
    }

    void SimpleTrigger_Listener(string trigger, object arg1, object arg2)
    {
        if (SaveData.TUTORIAL_PHASE.VALUE == TutorialPhase.MOVE_TURRET && trigger == TutorialEvents.TRIGGER_TURRET_MOVED)
            NextPhase();
    }

    void ButtonClicked_Listener(string button)
    {
        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        // The button is identified by its string name only; clicks on other buttons, or in other
        // phases, do nothing.
        if (phase == TutorialPhase.ATTACK_X2_ADS && button == "watchads-attack")
        {
            NextPhase();
        }
        else if (phase == TutorialPhase.AUTO_MERGE && button == "watchads-automerge")
        {
            // The reward came without an ad, so the offer window is closed here.
            UICaller.HIDE_AUTO_MERGE_ADS();
            NextPhase();
        }
    }

    void PanelOpened_Listener(string panel, GameObject window)
    {
        // Only the window's component is checked, not the panel name; any opened window carrying
        // UICards passes the CARDS phase.
        if (SaveData.TUTORIAL_PHASE.VALUE == TutorialPhase.CARDS && null != window.GetComponent<DLFramework.UICards>())
            NextPhase();
    }

    void CubeSold_Listener(Cube cube)
    {
        // Any sold cube completes the phase.
        if (SaveData.TUTORIAL_PHASE.VALUE == TutorialPhase.CUBE_SELLING)
            NextPhase();
    }
}
