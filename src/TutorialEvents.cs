/*
 * Holds the string identifiers that name tutorial trigger events. Each value is distinct, so
 * senders and listeners can match events by comparing these strings.
 */
using UnityEngine;

// -----------------------------------------------------------------------
// All tutorial trigger event must be defined here.
// -----------------------------------------------------------------------
public class TutorialEvents
{
    //---------------- EVENT IDENTIFIERS (TYPE) -----------------
    public const string ADD_CUBE                        = "add-cube";
    public const string CUBE_SETTLED                = "cube-settled";
    public const string MANUAL_MERGE_BEGIN          = "manual-merge-begin";
    public const string CUBE_PICKED                 = "cube-picked";
    public const string CUBES_MERGED                = "cubes-merged";
    public const string TURRET_SETTLED              = "turret-settled";
    /// <summary>
    /// Four panel identifiers tell apart the moments before and after a panel opens or closes.
    /// </summary>
    public const string PANEL_WILL_OPEN             = "panel-will-open";
    public const string PANEL_OPENED                = "panel-opened";
    public const string PANEL_WILL_CLOSE            = "panel-will-close";
    public const string PANEL_CLOSED                = "panel-closed";
    public const string BUTTON_CLICKED              = "button-clcked";
    public const string SIMPLE_TRIGGER              = "simple-trigger";
    public const string UPGRADE_BTN_CLICKED         = "upgrade-btn-clicked";
    /// <summary>
    /// Values do not always mirror the constant names, e.g. TRIGGER_TURRET_MOVED is "turret-moved",
    /// so referring to the constants rather than retyping strings keeps matches exact.
    /// </summary>
    public const string TRIGGER_TURRET_MOVED        = "turret-moved";
    public const string TRIGGER_BOSS_CHALLENGE_READY= "boss-ready-cha";
    public const string TRIGGER_MISSION_FAILED      = "mission-failed";
    public const string TRIGGER_MISSION_START       = "mission-start";

    public const string CUBE_SOLD                   = "cube-sold";

    public const string MISSION_LEVEL_UPDATE        = "mission-level-update";
}// class TutorialEvents
