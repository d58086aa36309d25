/*
 * Holds the event name strings that senders and listeners share. Enemy, for example, broadcasts
 * UI_HIT_ENEMY through Messenger with the enemy, hit value, colour and crit flag. Names match by
 * string value, so a listener must use the same constant as the sender.
 */
using UnityEngine;

public class DLEvents
{
    /// <summary>
    /// Compile-time constants are copied into the calling code, while the static readonly fields
    /// below are read when used.
    /// </summary>
    public const string GAME_SIGNAL = "game-event-0";
    public const string KILL_MONSTER = "g-KILL_MONSTER";
    public const string KILL_BOSS = "g-KILL_BOSS";
    public const string KILL_ELITE = "g-KILL_ELITE";
    public const string KILL_EVENT = "g-kill-event";
    public const string WATCH_AD = "g-WATCH_AD";
    public const string CRYSTAL_UPGRADE = "g-CRYSTAL_UPGRADE";
    public const string STORE_UPGRADE = "g-store-upgrade";
    public const string OPEN_CARD = "g-open-card";
    public const string ADD_GEM = "g-add-gem";
    public const string ADD_GOLD = "g-add-gold";
    public const string ACHIEVEMENT_SIGNAL = "g-ach-signal";
    public const string DAILY_TASK_STATE = "g-task-state";
    public const string ACHIEVEMENT_STATE = "g-achi-state";
    public const string CARDS_ANIM_LAUNCH = "g-cards-launch";

    /// <summary>
    /// In this UI group each string equals its field name, apart from UI_END_MISSION.
    /// </summary>
    public static readonly string UI_HIT_ENEMY = "UI_HIT_ENEMY";
    public static readonly string UI_NEW_ENEMY = "UI_NEW_ENEMY";
    public static readonly string UI_DELETE_ENEMY = "UI_DELETE_ENEMY";

    public static readonly string UI_START_MISSION = "UI_START_MISSION";
    /// <summary>
    /// The string value is "UI_COMPLETED_MISSION", not the field name; anything matching the raw
    /// string must use that value.
    /// </summary>
    public static readonly string UI_END_MISSION = "UI_COMPLETED_MISSION";
    public static readonly string UI_LOST_MISSION = "UI_LOST_MISSION";

    public static readonly string UI_ADD_GOLD = "UI_ADD_GOLD";
    public static readonly string UI_CUT_GOLD = "UI_CUT_GOLD";
    public static readonly string UI_UPGRADES = "UI_UPGRADES";

    public static readonly string UI_SWITCH_BUY_CUBE_BUTTON = "UI_SWITCH_BUY_CUBE_BUTTON";

    public static readonly string UI_TIME_MACHINE_NEW_CARD_TIP = "UI_TIME_MACHINE_NEW_CARD_TIP";
    public static readonly string UI_UPDATE_GEM_AMOUNT = "UI_UPDATE_GEM_AMOUNT";
    public static readonly string UI_UPDATE_CARD_LIST = "UI_UPDATE_CARD_LIST";
    public static readonly string UI_DOUBLE_ATTACK = "UI_DOUBLE_ATTACK";
    public static readonly string UI_NEW_TIP_SHOW = "UI_NEW_TIP_SHOW";
    public static readonly string UI_NEW_TIP_HIDE = "UI_NEW_TIP_HIDE";

    public static readonly string UI_AUTO_MERGE_UNLOCKED = "UI_AUTO_MERGE_UNLOCKED";
    public static readonly string UI_AUTO_MERGE_SWITCH = "UI_AUTO_MERGE_SWITCH";
    public static readonly string UI_DOUBLE_SPEED_UNLOCKED = "UI_DOUBLE_SPEED_UNLOCKED";
    public static readonly string UI_PREMIUM_USER = "UI_PREMIUM_USER";
    public static readonly string UI_FLUSH_CARD_SHOP = "UI_FLUSH_CARD_SHOP";
    public static readonly string UI_ADS_TIME_OVER = "UI_ADS_TIME_OVER";
}
