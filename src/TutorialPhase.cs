using UnityEngine;

public class TutorialPhase
{
    /// <summary>
    /// Zero means no phase is running; the real phases start at 100.
    /// </summary>
    public const int NONE = 0;      // not playing, bug exist!?

    // These tutorial phase ids will detect as first time material in register.
    // The reset for first time user experience will automatically excute.
    public const int BUY_CUBES          = 100;
    /// <summary>
    /// Phases are spaced by 100 (450 sits between 400 and 500), which leaves room to insert new
    /// steps without renumbering the existing ones.
    /// </summary>
    public const int MERGE_CUBES        = 200;
    public const int SETTLE_TURRET      = 300;      // 攻击炮塔
    public const int BUY_CUBES_2        = 400;
    public const int MERGE_CUBES_2      = 450;      // Tutorial cube merge, must merge 5 shapes.
    public const int UPGRADE_TURRET     = 500;      // 炮塔升级
    public const int MOVE_TURRET        = 600;
    public const int ATTACK_X2_ADS      = 700;
    public const int AUTO_MERGE         = 800;
    public const int UPGRADE_CRYSTAL    = 900;
    public const int TIMEMACHINE        = 1000;
    public const int CARDS              = 1100;
    public const int CUBE_SELLING       = 1200;
    /// <summary>
    /// The largest value marks completion, so any new phase must stay below 2000.
    /// </summary>
    public const int FINISHED           = 2000; // Completed tutorial.
}
