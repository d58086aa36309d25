using System;
using UnityEngine;

/// <summary>
/// The player's save, kept in PlayerPrefs. Every value is read from PlayerPrefs when asked for, so
/// an absent key gives the new player's default. SAVE_ALL_TO_PLAYER_PREFS writes the file out.
/// </summary>
public static class SaveData
{
    #region Progress

    public static readonly SaveValue<int> MISSION_LEVEL = new SaveValue<int>("MISSION_LEVEL", 1);
    public static readonly SaveValue<int> HISTORY_MAX_MISSION_LEVEL = new SaveValue<int>("HISTORY_MAX_MISSION_LEVEL", 1);
    public static readonly SaveValue<int> NUMBER_OF_LEAPT_THROUGH_TIME = new SaveValue<int>("NUMBER_OF_LEAPT_THROUGH_TIME", 0);
    public static readonly SaveValue<bool> IS_LEAPTING_THROUGH_TIME = new SaveValue<bool>("IS_LEAPTING_THROUGH_TIME", false);
    public static readonly SaveValue<bool> READY_TO_FIGHT_BOSS = new SaveValue<bool>("READY_TO_FIGHT_BOSS", false);
    public static readonly SaveValue<int> BOSS_CHALLENGE_LOST_STAGE = new SaveValue<int>("BOSS_CHALLENGE_LOST_STAGE", 0);
    public static readonly SaveValue<int> BOSS_CHALLENGE_LOST_FIRSTTIME = new SaveValue<int>("BOSS_CHALLENGE_LOST_FIRSTTIME", 0);
    public static readonly SaveValue<int> LOST_COUNT_FOR_UFO = new SaveValue<int>("LOST_COUNT_FOR_UFO", 0);
    public static readonly SaveDailyCount FREE_UFO_AMOUNT_PER_DAY = new SaveDailyCount("FREE_UFO_AMOUNT_PER_DAY");

    /// <summary>
    /// Unlocked cells and cube colours: a new player has the first NEW_USER_* cells and one colour.
    /// </summary>
    public static readonly SaveValue<int> CONTAINER_ON_MERGE_LEVEL_MAP_X = new SaveValue<int>("CONTAINER_ON_MERGE_LEVEL_MAP_X", GameSettings.NEW_USER_MERGE_COUNT);
    public static readonly SaveValue<int> CONTAINER_ON_TURRET_LEVEL_MAP_X = new SaveValue<int>("CONTAINER_ON_TURRET_LEVEL_MAP_X", GameSettings.NEW_USER_TURRET_COUNT);
    public static readonly SaveValue<int> UNLOCKED_CUBE = new SaveValue<int>("UNLOCKED_CUBE", 1);

    public static readonly SaveValue<int> TUTORIAL_PHASE = new SaveValue<int>("TUTORIAL_PHASE", 0);
    public static readonly SaveValue<int> TUTORIAL_UPGRADE_CRYSTAL = new SaveValue<int>("TUTORIAL_UPGRADE_CRYSTAL", 0);
    public static readonly SaveValue<bool> CUBE_SELLING_PASSED = new SaveValue<bool>("CUBE_SELLING_PASSED", false);
    public static readonly SaveValue<bool> SOLD_CUBE = new SaveValue<bool>("SOLD_CUBE", false);

    /// <summary>
    /// Set by SAVE_ALL_TO_PLAYER_PREFS, so it stays false until the first save is written.
    /// </summary>
    public static readonly SaveValue<bool> HAS_SAVE_DATA = new SaveValue<bool>("HAS_SAVE_DATA", false);

    #endregion

    #region Ads, switches and time

    public static readonly SaveValue<int> ADS_AUTO_MERGE_TIME = new SaveValue<int>("ADS_AUTO_MERGE_TIME", 0);
    public static readonly SaveValue<int> ADS_DOUBLE_GAME_SPEED_TIME = new SaveValue<int>("ADS_DOUBLE_GAME_SPEED_TIME", 0);
    public static readonly SaveValue<int> ADS_DOUBLE_ATTACK_TIME = new SaveValue<int>("ADS_DOUBLE_ATTACK_TIME", 0);
    public static readonly SaveValue<int> ADS_DOUBLE_COIN_TIME = new SaveValue<int>("ADS_DOUBLE_COIN_TIME", 0);

    public static readonly SaveValue<bool> ADS_DOUBLE_ATTACK = new SaveValue<bool>("ADS_DOUBLE_ATTACK", false,
        v => Messenger.Broadcast(DLEvents.UI_DOUBLE_ATTACK));
    public static readonly SaveValue<bool> ADS_DOUBLE_COIN = new SaveValue<bool>("ADS_DOUBLE_COIN", false);

    public static readonly SaveValue<bool> AUTO_MERGE_SWITCH = new SaveValue<bool>("AUTO_MERGE_SWITCH", false,
        v => Messenger.Broadcast(DLEvents.UI_AUTO_MERGE_SWITCH));
    public static readonly SaveValue<bool> AUTO_MERGE_SWITCH_UNLOCKED = new SaveValue<bool>("AUTO_MERGE_SWITCH_UNLOCKED", false,
        v => Messenger.Broadcast(DLEvents.UI_AUTO_MERGE_UNLOCKED));
    public static readonly SaveValue<bool> DOUBLE_GAME_SPEED_UNLOCKED = new SaveValue<bool>("DOUBLE_GAME_SPEED_UNLOCKED", false,
        v => Messenger.Broadcast(DLEvents.UI_DOUBLE_SPEED_UNLOCKED));

    public static readonly SaveValue<bool> DOUBLE_GAME_SPEED_SWITCH = new SaveValue<bool>("DOUBLE_GAME_SPEED_SWITCH", false);

    public static readonly SaveValue<bool> IS_PREMIUM_USER = new SaveValue<bool>("IS_PREMIUM_USER", false);
    public static readonly SaveValue<long> PREMIUM_BONUS_GAIN_TIME = new SaveValue<long>("PREMIUM_BONUS_GAIN_TIME", 0L);
    public static readonly SaveValue<long> CURRENT_TIME = new SaveValue<long>("CURRENT_TIME", 0L);

    public static readonly SaveTimeByTag GEM_AD_NEXT_ENABLE_TIME = new SaveTimeByTag("GEM_AD_NEXT_ENABLE_TIME");
    public static readonly SaveTimeByTag COIN_AD_NEXT_ENABLE_TIME = new SaveTimeByTag("COIN_AD_NEXT_ENABLE_TIME");

    /// <summary>
    /// Bit 1 music, bit 2 sound; AudioController plays audio for 1 and 3.
    /// </summary>
    public static readonly SaveValue<int> AUDIO_STATE = new SaveValue<int>("AUDIO_STATE", 3);

    #endregion

    #region Wallet

    public static readonly SaveValue<int> GEM = new SaveValue<int>("GEM", 0);

    public static class GOLD
    {
        static readonly SaveValue<long> gold = new SaveValue<long>("GOLD", GameSettings.NEW_USER_GOLD_VALUE);

        public static uint GetGold()
        {
            return (uint)gold.VALUE;
        }

        /// <summary>
        /// Adds gold, capped at uint.MaxValue. With sendMessage the gold counter is told through
        /// UI_ADD_GOLD (animate, amount, new total); animate is true for gold that flew to it.
        /// </summary>
        public static void AddGold(uint value, bool animate, bool sendMessage)
        {
            gold.VALUE = Math.Min((long)uint.MaxValue, gold.VALUE + value);
            if (sendMessage)
            {
                Messenger<bool, uint, uint>.Broadcast(DLEvents.UI_ADD_GOLD, animate, value, GetGold());
            }
        }

        /// <summary>
        /// Takes gold, never below zero. With sendMessage the counter is told through UI_CUT_GOLD
        /// (animate, amount, new total).
        /// </summary>
        public static void CutGold(uint value, bool animate, bool sendMessage)
        {
            gold.VALUE = Math.Max(0L, gold.VALUE - value);
            if (sendMessage)
            {
                Messenger<bool, uint, uint>.Broadcast(DLEvents.UI_CUT_GOLD, animate, value, GetGold());
            }
        }
    }

    #endregion

    #region Cards

    public static class CARD
    {
        static string CountKey(CardsData.CardType type, CardsData.Quality quality, bool isOpened)
        {
            return "CARD_" + (int)type + "_" + (int)quality + (isOpened ? "_OPENED" : "_UNOPENED");
        }

        static string ShopKey(CardsData.CardType type, CardsData.Quality quality, int productTag)
        {
            return "SHOP_CARD_" + productTag + "_" + (int)type + "_" + (int)quality;
        }

        /// <summary>
        /// Cards held of a type and quality, opened or still face down.
        /// </summary>
        public static int LOAD(CardsData.CardType type, CardsData.Quality quality, bool isOpened)
        {
            return PlayerPrefs.GetInt(CountKey(type, quality, isOpened), 0);
        }

        /// <summary>
        /// Adds the card's Amount to the opened or unopened count, as its isOpened says.
        /// </summary>
        public static void SAVE(CardsData.Data card)
        {
            string key = CountKey(card.type, card.quality, card.isOpened);
            PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + card.Amount);
        }

        /// <summary>
        /// Takes the card's Amount off the unopened count (the cards are being turned over).
        /// </summary>
        public static void CLEAN_BACK_CARD(CardsData.Data card)
        {
            string key = CountKey(card.type, card.quality, false);
            PlayerPrefs.SetInt(key, Mathf.Max(0, PlayerPrefs.GetInt(key, 0) - card.Amount));
        }

        public static int LOAD_SHOP_CARD_PRODUCT(CardsData.CardType type, CardsData.Quality quality, int productTag)
        {
            return PlayerPrefs.GetInt(ShopKey(type, quality, productTag), 0);
        }

        public static void SAVE_SHOP_CARD_PRODUCT(CardsData.Data card, int productTag)
        {
            PlayerPrefs.SetInt(ShopKey(card.type, card.quality, productTag), card.Amount);
        }

        public static void CLEAN_OLD_SHOP_CARD_PRODUCT(CardsData.Data card, int productTag)
        {
            PlayerPrefs.DeleteKey(ShopKey(card.type, card.quality, productTag));
        }

        public static bool PRODUCT_SOLD_OUT_STATUS_LOAD(int productTag)
        {
            return Read("SHOP_SOLD_OUT_" + productTag, false);
        }

        public static void PRODUCT_SOLD_OUT_STATUS_SAVE(bool soldOut, int productTag)
        {
            Write("SHOP_SOLD_OUT_" + productTag, soldOut);
        }
    }

    #endregion

    #region Upgrades

    /// <summary>
    /// Saved under "UPGRADES_LEVEL_" + (int)type; CubeCrater starts at 1, the crystals at 0.
    /// </summary>
    public static int GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType type)
    {
        return GetInt("UPGRADES_LEVEL_" + (int)type, type == UpgradeData.UpgradeDataType.CubeCrater ? 1 : 0);
    }

    #endregion

    #region Board

    /// <summary>
    /// Kinds of board cell in the cube save keys.
    /// </summary>
    public enum CONTAINER_DATA_TYPE
    {
        MERGE = 1,
        TURRET = 2
    }

    static string ContainerKey(int type, int index)
    {
        return "CONTAINER_CUBE_" + type + "_" + index;
    }

    /// <summary>
    /// Finds the cell kind and index of the cube's container on the current board; false for the
    /// ashcan, no container or no board.
    /// </summary>
    static bool ContainerOf(Cube cube, out int type, out int index)
    {
        type = 0;
        index = -1;
        GameManager gameManager = DLSingleton<GameManager>.Instance;
        if (null == cube || null == cube.Container || null == gameManager || null == gameManager.CubeManager)
            return false;

        index = gameManager.CubeManager.ContainerIndexOnMerge(cube.Container);
        if (index >= 0)
        {
            type = (int)CONTAINER_DATA_TYPE.MERGE;
            return true;
        }
        index = gameManager.CubeManager.ContainerIndexOnTurret(cube.Container);
        if (index >= 0)
        {
            type = (int)CONTAINER_DATA_TYPE.TURRET;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Saves the cube's colour and level under its cell.
    /// </summary>
    public static void CONTAINER_CUBE_DATA_SAVE(Cube cube)
    {
        int type, index;
        if (ContainerOf(cube, out type, out index))
        {
            PlayerPrefs.SetString(ContainerKey(type, index), (int)cube.ColorType + "," + cube.CubeLevel);
        }
    }

    /// <summary>
    /// The colour and level saved for a cell, or null when it holds no cube.
    /// </summary>
    public static Tuple<CubeSetting.ColorType, int> CONTAINER_CUBE_DATA_LOAD(CONTAINER_DATA_TYPE type, int index)
    {
        string key = ContainerKey((int)type, index);
        if (!PlayerPrefs.HasKey(key))
            return null;
        string[] parts = PlayerPrefs.GetString(key, "").Split(',');
        return new Tuple<CubeSetting.ColorType, int>((CubeSetting.ColorType)int.Parse(parts[0]), int.Parse(parts[1]));
    }

    /// <summary>
    /// Clears the save of the cell the cube sits in.
    /// </summary>
    public static void CONTAINER_CUBE_DATA_CLEAR(Cube cube)
    {
        int type, index;
        if (ContainerOf(cube, out type, out index))
        {
            CONTAINER_CUBE_DATA_CLEAR(type, index);
        }
    }

    /// <summary>
    /// Clears a cell's save; type is a CONTAINER_DATA_TYPE value.
    /// </summary>
    public static void CONTAINER_CUBE_DATA_CLEAR(int type, int index)
    {
        PlayerPrefs.DeleteKey(ContainerKey(type, index));
    }

    #endregion

    #region Plain keys

    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static int GetInt(int key, int defaultValue = 0)
    {
        return GetInt(key.ToString(), defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static void SetInt(int key, int value)
    {
        SetInt(key.ToString(), value);
    }

    public static void SetLong(int key, long value)
    {
        Write(key.ToString(), value);
    }

    public static bool ContainsData(int key)
    {
        return PlayerPrefs.HasKey(key.ToString());
    }

    /// <summary>
    /// Marks the save as present and writes PlayerPrefs out.
    /// </summary>
    public static void SAVE_ALL_TO_PLAYER_PREFS()
    {
        HAS_SAVE_DATA.VALUE = true;
        PlayerPrefs.Save();
    }

    #endregion

    #region PlayerPrefs by type

    /// <summary>
    /// int as PlayerPrefs has it; bool as an int 0/1; long as a string.
    /// </summary>
    internal static T Read<T>(string key, T defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
            return defaultValue;

        object value;
        if (typeof(T) == typeof(int))
            value = PlayerPrefs.GetInt(key, 0);
        else if (typeof(T) == typeof(bool))
            value = PlayerPrefs.GetInt(key, 0) != 0;
        else
            value = long.Parse(PlayerPrefs.GetString(key, "0"));
        return (T)value;
    }

    internal static void Write<T>(string key, T value)
    {
        object v = value;
        if (v is int)
            PlayerPrefs.SetInt(key, (int)v);
        else if (v is bool)
            PlayerPrefs.SetInt(key, (bool)v ? 1 : 0);
        else
            PlayerPrefs.SetString(key, ((long)v).ToString());
    }

    #endregion
}
