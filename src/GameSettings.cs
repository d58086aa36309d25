using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Collections.Generic;
using DLFramework;

/// <summary>
/// Game settings.
/// </summary>
public class GameSettings {

	#region Public Static Number

	/// <summary>
	/// The old game speed.
	/// </summary>
	public static float OLD_TIME_SCALE = 1f;

    /// <summary>
    /// The pause count.
    /// </summary>
    static int pause_counter = 0;

    static bool game_paused_ui = false;
    public static bool GAME_PAUSED_UI
    {
        get { return game_paused_ui; }
        set {
            if(value)
            {
                // Only the first pause stores the current time scale, so nested pauses do not
                // record 0 as the speed to restore.
                if(game_paused_ui != value)
                {
                    OLD_TIME_SCALE = Time.timeScale;
                    game_paused_ui = value;
                }
                pause_counter += 1;

                Time.timeScale = 0f;
            }
            else {
                // Each unpause matches one pause, and the speed comes back only when the count
                // reaches zero; extra unpauses are clamped at zero.
                pause_counter -= 1;
                if(pause_counter <= 0)
                {
                    pause_counter = 0;
                    if (game_paused_ui)
                    {
                        game_paused_ui = false;
                        Time.timeScale = OLD_TIME_SCALE;
                    }
                }
            }
        }
    }



    #region 體驗版本---

    /// <summary>
    /// 體驗版本 升級提示
    /// </summary>
    public const int UPGRADE_TIP_STAGE = 6;
    /// <summary>
    /// 廣告教學器上限關卡
    /// </summary>
    public const int ADS_TUTOR_MAX_STAGE = 15;
    /// <summary>
    /// The task tutorial start level.
    /// </summary>
    public const int TASK_TUTORIAL_START_LEVEL = 18;
    /// <summary>
    /// The god finger start stage.
    /// </summary>
    public const int GOD_FINGER_START_STAGE = 11;

    /// <summary>
    /// New user gold value.
    /// </summary>
    public static readonly uint NEW_USER_GOLD_VALUE = 20;

	/// <summary>
	/// New user merge count.
	/// </summary>
	public static readonly int NEW_USER_MERGE_COUNT = 4;
	/// <summary>
	/// New user turret count.
	/// </summary>
	public static readonly int NEW_USER_TURRET_COUNT = 1;
	/// <summary>
	/// The max merge container value.
	/// </summary>
	public const int MAX_MERGE_CONTAINER_VALUE = 16;
	/// <summary>
	/// The max turret container value.
	/// </summary>
	public const int MAX_TURRET_CONTAINER_VALUE = 12;
	/// <summary>
	/// The double game speed.
	/// </summary>
	public static readonly float DOUBLE_GAME_SPEED = 1.6f;
	/// <summary>
	/// 升階的範圍值
	/// </summary>
	public static readonly float CONTAINER_RANGE = 4f;
	/// <summary>
	/// The level at which the UFO shows.
	/// </summary>
	public static readonly int UFO_SHOW_LEVEL = 11;
	#endregion

	#region ------

	/// <summary>
	/// The light color normal.
	/// </summary>
	public static readonly Color LIGHT_COLOR_NORMAL = DLUtils.RGBTOUnityColor (255, 255, 255, 255);
	/// <summary>
	/// The light color boss.
	/// </summary>
	public static readonly Color LIGHT_COLOR_BOSS = DLUtils.RGBTOUnityColor (255, 155, 155, 255);
	/// <summary>
	/// The drag offset.
	/// </summary>
	public static readonly Vector3 DRAG_OFFSET = new Vector3 (0, 0, 1.3f);
	/// <summary>
	/// The gold size value small.
	/// </summary>
	public static readonly float GOLD_SIZE_VALUE_SMALL = 0.5f;
	/// <summary>
	/// The gold size value medium.
	/// </summary>
	public static readonly float GOLD_SIZE_VALUE_MEDIUM = 0.8f;
	/// <summary>
	/// The gold size value big.
	/// </summary>
	public static readonly float GOLD_SIZE_VALUE_BIG = 1.1f;
	/// <summary>
	/// The enemy count per mission.
	/// </summary>
	public static readonly int ENEMY_COUNT_PER_MISSION = 10;
	/// <summary>
	/// The enemy unit interval.
	/// </summary>
	public static readonly float ENEMY_UNIT_INTERVAL = 1f;
	/// <summary>
	/// The mission interval.
	/// </summary>
	public static readonly float MISSION_INTERVAL = 3f;
	/// <summary>
	/// The gold auto pick wait time.
	/// </summary>
	public static readonly float GOLD_AUTO_PICK_WAIT_TIME = 3f;

    /// <summary>
    /// 卡片的飛往自動收取的時間
    /// </summary>
    public static readonly float CARD_AUTO_PICK_WAIT_TIME = 3.3f;

    /// <summary>
    /// The boss mission count.
    /// </summary>
    public static readonly int BOSS_MISSION_COUNT = 10;

	/// <summary>
	/// The enemy base speed.
	/// </summary>
	public static readonly float ENEMY_BASE_SPEED = 3f;
	/// <summary>
	/// 滕空物件
	/// </summary>
	public static readonly string LAYER_UFO = "UFO";
	/// <summary>
	/// 可互動物件
	/// </summary>
	public static readonly string LAYER_CUBE = "Cube";
	/// <summary>
	/// The layer enemy.
	/// </summary>
	public static readonly string LAYER_ENEMY = "Enemy";
	/// <summary>
	/// 戰鬥與組合區域
	/// </summary>
	public static readonly string LAYER_FLOOR = "Floor";
	/// <summary>
	/// The layer bullet.
	/// </summary>
	public static readonly string LAYER_BULLET = "Bullet";
	/// <summary>
	/// The layer UI.
	/// </summary>
	public static readonly string LAYER_UI = "UI";
	/// <summary>
	/// The layer gold.
	/// </summary>
	public static readonly string LAYER_GOLD = "Gold";

	#region UnityTagName

	/// <summary>
	/// The tag of enemy start point.
	/// </summary>
	public static readonly string TAG_ENEMY_START_POINT = "EnemyStartPoint";
	/// <summary>
	/// The tag of enemy end point.
	/// </summary>
	public static readonly string TAG_ENEMY_END_POINT = "EnemyEndPoint";
	/// <summary>
	/// The tag of enemys container.
	/// </summary>
	public static readonly string TAG_ENEMY_CONTAINER = "EnemysContainer";

	/// <summary>
	/// The tag of container on merge plane central point.
	/// </summary>
	public static readonly string TAG_MERGE_PLANE_CENTER_POINT = "MeggePlaneCenterPoint";
	/// <summary>
	/// The tag of container on merge.
	/// </summary>
	public static readonly string TAG_CONTAINER_ON_MERGE = "ContainerOnMerge";
	/// <summary>
	/// The tag of container on turret.
	/// </summary>
	public static readonly string TAG_CONTAINER_ON_TURRET = "ContainerOnTurret";
	/// <summary>
	/// The tag of container on ashcan.
	/// </summary>
	public static readonly string TAG_CONTAINER_ON_ASHCAN = "ContainerOnAshcan";

	#endregion ---------

	#region LoadingPath

	/// <summary>
	/// The PREF path of mission info label.
	/// </summary>
	public static readonly string RES_MISSION_INFO_LABEL = "MissionInfoLabel";
	/// <summary>
	/// The PREF path of drop point effect.
	/// </summary>
	public static readonly string RES_DROP_POINT_EFFECT = "DropPointEffect";
	/// <summary>
	/// The PREF path of no grid tip effect.
	/// </summary>
	public static readonly string RES_NO_GRID_TIP_EFFECT = "NoGridTipEffect";
	/// <summary>
	/// The PREF path of turret lock.
	/// </summary>
	public static readonly string RES_TURRET_LOCK = "TurretLock";
	/// <summary>
	/// The PREF path of merge lock.
	/// </summary>
	public static readonly string RES_MERGE_LOCK = "MergeLock";
	/// <summary>
	/// The PREF path of enemy life bar.
	/// </summary>
	public static readonly string RES_ENEMY_LIFE_BAR = "EnemyLifeBar";
	/// <summary>
	/// The PREF path of gold.
	/// </summary>
	public static readonly string RES_GOLD_3D = "Icon_gold_3d";
	/// <summary>
	/// The PREF path of tip damage.
	/// </summary>
	public static readonly string RES_TIP_DAMAGE = "Tip_Damage";

    /// <summary>
    /// 關卡開始
    /// </summary>
    public static readonly string RES_TIP_START_MISSION = "Tip_StartMission";
    /// <summary>
    /// BOSS關卡開始
    /// </summary>
    public static readonly string RES_TIP_START_MISSION_BOSS = "Tip_StartMission_Boss";
    /// <summary>
    /// 關卡結束
    /// </summary>
    public static readonly string RES_TIP_END_MISSION = "Tip_EndMission";
    /// <summary>
    /// The Empty Turret Cntainer Tip
    /// </summary>
    public static readonly string RES_TIP_EMPTY_TURRET = "Tip_NewTurrtContainer";
	/// <summary>
	/// The PREF path of card icon.
	/// </summary>
	public static readonly string RES_CARD_ICON = "CardIcon";
	/// <summary>
	/// The PREF path of card icon3 d.
	/// </summary>
	public static readonly string RES_CARD_ICON3D = "CardIcon3D";
	/// <summary>
	/// The PREF path of gem icon.
	/// </summary>
	public static readonly string RES_GEM_ICON = "GemIcon";
	/// <summary>
	/// The PREF path of enemy explosion.
	/// </summary>
	public static readonly string RES_ENEMY_EXPLOSION = "EnemyExplosion";

    /// <summary>
    /// 方塊售出提示的Prefab
    /// </summary>
	public static readonly string RES_SELL_CUBE_TIP = "SellCubeTip";

    /// <summary>
    /// 垃圾桶提示的Prefab
    /// </summary>
	public static readonly string RES_ASHCAN_TIP = "AshcanTip";

    /// <summary>
    /// Ship prefab.
    /// </summary>
    public static readonly string RES_UFO = "UFO";
	#endregion

	#endregion

	public static float baseTimeScale = 1;
    /// <summary>
    /// 解鎖格子的關卡
    /// </summary>
    public static readonly int[] UNLOCK_NEW_CONTAINER_TURRET_MISSION = { 2, 4, 7, 15, 23, 38, 50, 65, 80, 95, 115 };
	/// <summary>
	/// Unlocks the new container merge mission.
    /// </summary>
    public static readonly int[] UNLOCK_NEW_CONTAINER_MERGE_MISSION = { 5, 12, 14, 17, 32, 35, 45, 55, 70, 85, 105, 125 };
    /// <summary>
    /// 解鎖方塊顏色的關卡
    /// </summary>
    public static readonly int[] UNLOCK_NEW_CUBE_COLOR_MISSION = { 0, 10, 40, 100 };
    #endregion

    #region --- Delegate Cal ---

    /// <summary>
    /// Offlines the Earning type.
    /// </summary>
    public enum OfflineEarningType
    {
        Offline = 0,
        Ads = 1
    }

    /// <summary>
    /// Drops the gold value.
    /// </summary>
    /// <returns>The gold value.</returns>
    /// <param name="isElite">If set to <c>true</c> is elite.</param>
    /// <param name="isBoss">If set to <c>true</c> is boss.</param>
    public static uint DROP_GOLD_VALUE(bool isElite, bool isBoss)
	{
		// 當前關卡% 除以 5 玩家就獲得1顆金幣
		uint goldValue = (uint)SaveData.MISSION_LEVEL.VALUE / 5;
		// Mission levels below 5 divide to 0, so every kill still pays at least one gold.
		if (goldValue < 1)
			goldValue = 1;

		// 菁英 x2 boss x8
		if (isElite) {
			// Elite takes priority over boss when both flags are set, so such an enemy pays only
			// the x2 bonus.
			goldValue *=2;
		} else if (isBoss) {
			goldValue *= 8;
		}

        //當金幣大於10顆的情況下，隨機加上額外金幣
        if (goldValue > 10)
        {
            // Extra gold is a random bonus from 0 to a fifth of the current value, inclusive,
            // since the int overload of Random.Range excludes its upper bound; at 20 gold that
            // adds 0 to 4.
            goldValue += Convert.ToUInt32(UnityEngine.Random.Range(0, (int)(goldValue / 5) + 1));
        }

		// 乘算益處
		double addition = CARDS_ADDITION (CardsData.CardType.CoinDropRate)/100d;
		// Coin-drop cards scale the total, so a 25 percent bonus turns 12 gold into 15; the cast
		// to uint truncates any fraction.
		goldValue = (uint)(goldValue + goldValue * addition);
		return goldValue;
	}

    /// <summary>
    /// Drops the card.
    /// </summary>
    /// <returns>The card.</returns>
    /// <param name="productModel">If set to <c>true</c> product model.</param>
    /// <param name="adsProduct">If set to <c>true</c> product model.</param>
    public static List<CardsData.Data> DROP_CARD(bool productModel = false,bool adsProduct = false,int editorAssignAmount = 0)
    {
        // 取得當前關卡
        var missionLevel = SaveData.MISSION_LEVEL.VALUE;

        var missionLvRateCoefficient = 50;

        // Without a product or editor count, one card drops per 49 mission levels, rounded up:
        // level 1 gives 1, level 50 gives 2, level 99 gives 3.
        var dropCardCount = productModel? 1 : (editorAssignAmount > 0? editorAssignAmount : (int)System.Math.Ceiling((double)missionLevel / (missionLvRateCoefficient - 1f)));

        var mLevel = 0;

        // Product and ad drops add a level bonus before the quality roll, so they reach the
        // legendary and rare caps much sooner.
        if (productModel)
            mLevel = 1000;
        else if (adsProduct)
            mLevel = 200;

        var quality_rate = GET_CARD_QUALITY_RATE(missionLevel + mLevel);

		List<CardsData.Data> drop_card_list = new List<CardsData.Data>();

        int cardLimitAmount = 0;

        // Card counts are summed across types only until more than one card is found, because
        // later steps only need to know whether the player owns zero, one or more.
        foreach(CardsData.CardType _type in Enum.GetValues(typeof(CardsData.CardType)))
        {
            cardLimitAmount += SaveData.CARD.LOAD(_type, CardsData.Quality.Normal, true);
            cardLimitAmount += SaveData.CARD.LOAD(_type, CardsData.Quality.Rare, true);
            cardLimitAmount += SaveData.CARD.LOAD(_type, CardsData.Quality.Legendary, true);

            cardLimitAmount += SaveData.CARD.LOAD(_type, CardsData.Quality.Normal, false);
            cardLimitAmount += SaveData.CARD.LOAD(_type, CardsData.Quality.Rare, false);
            cardLimitAmount += SaveData.CARD.LOAD(_type, CardsData.Quality.Legendary, false);

            if (cardLimitAmount > 1)
                break;
        }

        // An editor-assigned count skips the 1 to 20 clamp, so it can ask for any number of cards.
        if (editorAssignAmount == 0)
        {
            dropCardCount = Mathf.Clamp(dropCardCount, 1, 20);
        }

        do
        {
            CardsData.Data card_data;
            // A player with no cards gets one fixed legendary first, and a player with exactly one
            // gets one fixed rare, before any random drops.
            if (!productModel && (cardLimitAmount == 0 || cardLimitAmount == 1) && drop_card_list.Count == 0)
            {
                if (cardLimitAmount == 0)
                {
                    card_data = new CardsData.Data
                    {
                        type = CardsData.CardType.CubeDamage,
                        quality = CardsData.Quality.Legendary,
                        Amount = 1
                    };
                    drop_card_list.Add(card_data);
                    // In a do-while, continue still checks the loop condition, so the loop stops
                    // once the list reaches the drop count.
                    continue;
                }
                else if (cardLimitAmount == 1)
                {
                    card_data = new CardsData.Data
                    {
                        type = CardsData.CardType.CubeUpgradeDiscount,
                        quality = CardsData.Quality.Rare,
                        Amount = 1
                    };
                    drop_card_list.Add(card_data);
                    continue;
                }
            }

            // 如果是第一次體驗瞬間移動中的掉落判定，取得暴擊機率卡片
            if (!productModel && SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 1 && SaveData.CARD.LOAD(CardsData.CardType.CubeCritRate, CardsData.Quality.Legendary, false) < 1 && SaveData.CARD.LOAD(CardsData.CardType.CubeCritRate, CardsData.Quality.Legendary, true) < 1  && drop_card_list.Count == 0)
            {
                card_data = new CardsData.Data
                {
                    type = CardsData.CardType.CubeCritRate,
                    quality = CardsData.Quality.Legendary,
                    Amount = 1
                };

                drop_card_list.Add(card_data);
            }
            else if (!productModel && SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 2 && SaveData.CARD.LOAD(CardsData.CardType.CubeCritDamage, CardsData.Quality.Legendary, false) < 1 && SaveData.CARD.LOAD(CardsData.CardType.CubeCritDamage, CardsData.Quality.Legendary, true) < 1 && drop_card_list.Count == 0)
            {
                card_data = new CardsData.Data
                {
                    type = CardsData.CardType.CubeCritDamage,
                    quality = CardsData.Quality.Legendary,
                    Amount = 1
                };
                drop_card_list.Add(card_data);
            }
            else
            {
                //亂數選取道具
                card_data = DLSingleton<DataManager>.Instance.CardsData.m_Data[UnityEngine.Random.Range(0, DLSingleton<DataManager>.Instance.CardsData.m_Data.Length)];

                //亂數選取品質
                int randomQuality = (int)GET_RANDOM_CARD_QUALITY(quality_rate.Item1, quality_rate.Item2, quality_rate.Item3);
                //取出選取道具牌品質
                int cardQuality = (int)card_data.quality;
                //算出卡片位置
                int index = Array.IndexOf(DLSingleton<DataManager>.Instance.CardsData.m_Data, card_data) + (randomQuality - cardQuality);
                //重新取出卡片
                card_data = DLSingleton<DataManager>.Instance.CardsData.m_Data[index];

                //廣告獲得之卡片不給傳說品質，降一級
                if(adsProduct && card_data.quality == CardsData.Quality.Legendary)
                    card_data = DLSingleton<DataManager>.Instance.CardsData.m_Data[index - 1];

                card_data.Amount = 1;

                // A card already at its maximum is not added and the loop rolls again, so the drop
                // count is reached only while some card still has room.
                if (!CARD_IS_MAX_AMOUNT(card_data,drop_card_list))
                {
                    // 排除寶石卡
                    if (productModel)
                    {
                        if (card_data.type != CardsData.CardType.Gem)
                        {
                            drop_card_list.Add(card_data);
                        }
                    }
                    else {
                        drop_card_list.Add(card_data);
                    }

                }
            }
        } 
        while (drop_card_list.Count < dropCardCount);

        return drop_card_list;
    }

    /// <summary>
    /// 算出一系列品質的比例
    /// </summary>
    /// <returns>計算結果Tuple</returns>
    /// <param name="missionLevel">當前關卡</param>
    private static Tuple<int, int, int> GET_CARD_QUALITY_RATE(int missionLevel)
    {
		// Rates are per 1000 rolls; legendary is level/10, capped at 100, and rare is at least
		// three times legendary, capped at 200. At level 250 legendary is 25 and rare is 75.
		int base_value = 1000;
        // 傳說卡片基礎掉落率 = 1/10關卡
		int legendaryRate = missionLevel / 10;
        // 稀有卡片 = 傳說卡片 * 3
        int rareRate = legendaryRate * 3;
        // 限制值物 1/10 方便計算
        legendaryRate = Mathf.Clamp(legendaryRate, 1, base_value/10);
        rareRate = Mathf.Clamp(rareRate, legendaryRate * 3, base_value/5);

        return new Tuple<int, int, int>(legendaryRate, rareRate, base_value);
    }

    /// <summary>
    /// 取得隨機卡片品質
    /// </summary>
    /// <returns>亂數產出之卡片品質</returns>
    /// <param name="legendaryRate">High Quality Rate</param>
    /// <param name="rareRate">Middle Quality Rate</param>
    /// <param name="maxRate">Max Rate</param>
    private static CardsData.Quality GET_RANDOM_CARD_QUALITY(int legendaryRate, int rareRate, int maxRate)
    {
        CardsData.Quality card_quality;
		// Rare is checked as r below rareRate, so its real share is rareRate minus legendaryRate:
		// with 25 and 75, legendary is 2.5 percent and rare is 5 percent.
		int r = UnityEngine.Random.Range(0, maxRate);
		if (r < legendaryRate)
        {
            card_quality = CardsData.Quality.Legendary;
        }
        else if (r < rareRate)
        {
            card_quality = CardsData.Quality.Rare;
        }
        else {
            card_quality = CardsData.Quality.Normal;
        }
        return card_quality;
    }

    /// <summary>
    /// Cards the is max amount.
    /// </summary>
    /// <returns><c>true</c>, if is max amount was carded, <c>false</c> otherwise.</returns>
    /// <param name="card">Card.</param>
    /// <param name="currentList">Current list.</param>
    private static bool CARD_IS_MAX_AMOUNT(CardsData.Data card,List<CardsData.Data> currentList)
    {
        // A negative maximum means the card has no limit.
        if (card.maxAmount < 0)
            return false;

        int amount = 0;

        // 紀錄的等級
        amount = SaveData.CARD.LOAD(card.type, card.quality, true);
        amount += SaveData.CARD.LOAD(card.type, card.quality, false);

		// 當前產出的卡片列表
		foreach (var c in currentList)
        {
            // Cards already drawn in this batch count toward the limit, so a single batch cannot
            // go over it.
            if (c.type == card.type && c.quality == card.quality)
                amount++;
        }
		Debug.Log ("DLAC +++++ CardMaxAmount: "+card.maxAmount+" | HasAmount: "+amount);
		return amount >= card.maxAmount;
    }
    #endregion

    #region --- Constants ---
    /// <summary>
    /// 獎牌卡片效果加算
    /// </summary>
    /// <returns>的加數百分比</returns>
    /// <param name="type">卡片效果的指定類型</param>
    public static int CARDS_ADDITION(CardsData.CardType type) {
		// The total is a plain sum of the effect percentages of matching cards in the current card
		// list, so two 10 percent cards give 20.
		int addition = 0;
        // 購買的效果牌值
        foreach (var card in UICards.currentCardsList)
        {
            if (type == card.type)
                addition += card.GetEffectValue;
        }
        return addition;
    }

    /// <summary>
    /// 取得寶石卡的寶石數
    /// </summary>
    /// <returns>The gem count from gem card.</returns>
    /// <param name="quality">品質</param>
    /// <param name="cardAmount">張數量</param>
	public static int GET_GEM_COUNT_FROM_GEM_CARD(CardsData.Quality quality, int cardAmount) {
		int count = 0;
		for (int i = 0; i < cardAmount; i++) {
			// Qualities outside these three add no gems.
			if (quality == CardsData.Quality.Normal) {
				count += 2;
			} else if (quality == CardsData.Quality.Rare) {
				// Random.Range(-1, 1) with ints returns only -1 or 0, so a rare card gives 2 or 3
				// gems and a legendary gives 4 or 5.
				count += 3 + UnityEngine.Random.Range (-1, 1);
			} else if (quality == CardsData.Quality.Legendary) {
				count += 5 + UnityEngine.Random.Range (-1, 1);
			}
		}
		return count;
	}

	/// <summary>
	/// Gets the enemy life.
	/// </summary>
	/// <returns>The enemy life.</returns>
	/// <param name="isElite">If set to <c>true</c> is elite.</param>
	/// <param name="isBoss">If set to <c>true</c> is boss.</param>
	public static double GET_ENEMY_LIFE(bool isElite,bool isBoss)
	{
        double enemy_pow = 0;

        int _currentMissionLevel = SaveData.MISSION_LEVEL.VALUE;

        int _currentLeaptKeyLevel = GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE);

        // Past the next leap level the exponent grows with the force step for each level instead
        // of the normal step.
        if (_currentMissionLevel > _currentLeaptKeyLevel)
        {
            enemy_pow = _currentMissionLevel * (double)DLSingleton<AdsManager>.Instance.enemy_life_pow_add_per_level_force;
        }
        else
        {
            enemy_pow = _currentMissionLevel * (double)DLSingleton<AdsManager>.Instance.enemy_life_pow_add_per_level;
        }

        enemy_pow += SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE * (double)DLSingleton<AdsManager>.Instance.enemy_life_pow_add_per_world;

        double default_base = 12;
        double pow = Convert.ToDouble(DLSingleton<AdsManager>.Instance.enemy_life_pow) + enemy_pow;
        // Life is level raised to (base exponent plus level and world terms), times the
        // correction, plus 12, so level 1 always has life equal to the correction plus 12.
        double life = Math.Pow(_currentMissionLevel, pow) * Convert.ToDouble(DLSingleton<AdsManager>.Instance.enemy_life_correction) + default_base;
		double addition = 0;

		if (isElite) {
			addition = CARDS_ADDITION (CardsData.CardType.EliteLifeDiscount)/100d;
			life -= life * addition;
			// Elite and boss discounts are applied before their multipliers, so a 10 percent card
			// takes 10 percent off the final value.
			return life * 2;
		} else if (isBoss) {
			addition = CARDS_ADDITION (CardsData.CardType.BossLifeDiscount)/100d;
			life -= life * addition;
            //防呆機制
            //如果是瞬間移動的門檻前，血量並不升高
            if (_currentMissionLevel >= GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE))
            {
                double addPercentage = 0.5;
                double leapPercentage = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE * 0.1;

                if (leapPercentage > addPercentage)
                    leapPercentage = addPercentage;
                
                life += life * leapPercentage;
            }

			return life * 4;
		} else {
			addition = CARDS_ADDITION (CardsData.CardType.MonsterLifeDiscount)/100d;
			 life -= life * addition;
			return life;
		}
	}
	/// <summary>
	/// Buies the cube price.
	/// </summary>
	/// <returns>The cube price.</returns>
	/// <param name="cubeLevel">Cube level.</param>
	public static uint BUY_CUBE_PRICE(int cubeLevel) {
		float pow = 2;
		uint basePrice = 4;

		// Price is 4 times the level squared, so level 3 costs 36 and level 0 costs 0.
		return Convert.ToUInt32(Mathf.Pow(cubeLevel,pow) * basePrice);
	}
	/// <summary>
	/// Sells the cube price.
	/// </summary>
	/// <returns>The cube price.</returns>
	/// <param name="cubeLevel">Cube level.</param>
	public static uint SELL_CUBE_PRICE(int cubeLevel) {
		// 賣的時候固定30%
		return BUY_CUBE_PRICE(cubeLevel) / 3 + 1;
	}
	/// <summary>
	/// Upgrades the price.
	/// </summary>
	/// <returns>The price.</returns>
	/// <param name="type">Type.</param>
	public static uint UPGRADE_PRICE(UpgradeData.UpgradeDataType type) {
		float pow = 2;
		int level = SaveData.GET_UPGRADES_LEVEL (type);
		uint basePrice = 0;
		uint basePlus = 25;
		double discount = 0;
		switch (type) {
		case UpgradeData.UpgradeDataType.CubeCrater:
			// The cube crater price grows with the cube of its level; crystals grow with the
			// square of their level on a base raised by 25.
			pow = 3;
			basePrice = DLSingleton<DataManager>.Instance.UpgradeData.m_Data [0].basePrice;
			discount = CARDS_ADDITION (CardsData.CardType.CubeCreaterUpgradeDiscount) / 100d;
			break;
		case UpgradeData.UpgradeDataType.YellowCrystal:
			basePrice = DLSingleton<DataManager>.Instance.UpgradeData.m_Data [1].basePrice + basePlus;
			discount = CARDS_ADDITION (CardsData.CardType.CubeUpgradeDiscount) / 100d;
			break;	
		case UpgradeData.UpgradeDataType.RedCrystal:
			basePrice = DLSingleton<DataManager>.Instance.UpgradeData.m_Data [2].basePrice + basePlus;
			discount = CARDS_ADDITION (CardsData.CardType.CubeUpgradeDiscount) / 100d;
			break;
		case UpgradeData.UpgradeDataType.GreenCrystal:
			basePrice = DLSingleton<DataManager>.Instance.UpgradeData.m_Data [3].basePrice + basePlus;
			discount = CARDS_ADDITION (CardsData.CardType.CubeUpgradeDiscount) / 100d;
			break;
		case UpgradeData.UpgradeDataType.BlueCrystal:	
			basePrice = DLSingleton<DataManager>.Instance.UpgradeData.m_Data [4].basePrice + basePlus;
			discount = CARDS_ADDITION (CardsData.CardType.CubeUpgradeDiscount) / 100d;
			break;
		}
		var price = Convert.ToUInt32(Mathf.Pow (level, pow) * basePrice);
		// The discount is taken from the already rounded price; at 100 percent or more the uint
		// subtraction gives zero or wraps around.
		return price - (uint)(price * discount);
	}
	/// <summary>
	/// Upgrades the price.
	/// </summary>
	/// <returns>The price.</returns>
	/// <param name="type">Type.</param>
	public static uint UPGRADE_ADDITION(UpgradeData.UpgradeDataType type) {
		uint damage;
		int level = SaveData.GET_UPGRADES_LEVEL (type);
		switch (type) {
		case UpgradeData.UpgradeDataType.CubeCrater:
			damage = (uint)level;
			break;
		case UpgradeData.UpgradeDataType.YellowCrystal:
			damage = (uint)(level * DLSingleton<DataManager>.Instance.UpgradeData.m_Data [1].baseDamage * UPGRADE_ADDITION_MULTIPLE (type,level));
			break;	
		case UpgradeData.UpgradeDataType.RedCrystal:
			damage = (uint)(level * DLSingleton<DataManager>.Instance.UpgradeData.m_Data [2].baseDamage * UPGRADE_ADDITION_MULTIPLE (type,level));
			break;
		case UpgradeData.UpgradeDataType.GreenCrystal:
			damage = (uint)(level * DLSingleton<DataManager>.Instance.UpgradeData.m_Data [3].baseDamage * UPGRADE_ADDITION_MULTIPLE (type,level));
			break;
		case UpgradeData.UpgradeDataType.BlueCrystal:
			damage = (uint)(level * DLSingleton<DataManager>.Instance.UpgradeData.m_Data [4].baseDamage * UPGRADE_ADDITION_MULTIPLE (type,level));
			break;
		default:
			damage = (uint)(level * DLSingleton<DataManager>.Instance.UpgradeData.m_Data [5].baseDamage * UPGRADE_ADDITION_MULTIPLE (type,level));
			break;
		}
		return damage;
	}

    /// <summary>
    /// 升級素質的等級關鍵分數index
    /// </summary>
    /// <returns>索引值，配置在DataManager</returns>
    /// <param name="type">Type.</param>
    /// <param name="level">Level.</param>
	public static int UPGRADE_ADDITION_INDEX(UpgradeData.UpgradeDataType type, int level) {
        // Upgrade types index the data table from one, so type n reads row n-1.
        int[] levelKeyPoints = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[((int)type)-1].levelKeyPoints;
        
        int result = levelKeyPoints.Length-1;

        for (int i = 0; i < levelKeyPoints.Length; i++)
        {
            // The result is the last key point the level has reached, -1 below the first one, and
            // the last index once every key point is reached.
            if (level < levelKeyPoints[i])
            {
                result = i-1;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// 攻擊力
    /// </summary>
    /// <returns>加成倍數</returns>
    /// <param name="type">Type.</param>
    /// <param name="level">Level.</param>
	public static uint UPGRADE_ADDITION_MULTIPLE(UpgradeData.UpgradeDataType type, int level) {
		uint multiple = 1;
        do
        {
            // Each pass adds the bonuses of every key point reached, then removes maxLevel and
            // goes again, so levels beyond the maximum add the bonuses once more per full cycle.
            int result = UPGRADE_ADDITION_INDEX(type, level);

            //result會有-1，因為如果未達到第一個關鍵值，會自動減1
            if(result >= 0)
            {
                int[] bonusAry = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[((int)type) - 1].levelKeyPointBonus;

                //加總關鍵值之後的所有加成數值
                for (int i = 0; i < bonusAry.Length; i++)
                {
                    if (result >= i)
                    {
                        multiple += (uint)bonusAry[i];
                    }
                }
            }

            //依據升級物件最高值重新計算等級數為之後可以重新加權
            // ex.黃晶晶石最高99，原本等級為120的話則是21級再加回一次累加
            level = level - DLSingleton<DataManager>.Instance.UpgradeData.m_Data[((int)type) - 1].maxLevel;

        }
        while (level > 0);

        return multiple;
    }

	/// <summary>
	/// Determines whether this instance is boss mission.
	/// </summary>
	/// <returns><c>true</c> if this instance is boss mission; otherwise, <c>false</c>.</returns>
	public static bool IS_BOSS_MISSION(int missionLevel) {
		// Every tenth mission is a boss mission, mission 0 included.
		return missionLevel % BOSS_MISSION_COUNT == 0;
	}
    /// <summary>
    /// The leapt through time need level.
    /// </summary>
    public const int LEAPT_THROUGH_TIME_NEED_LEVEL = 30;
    /// <summary>
    /// Gets the next leapt through time level.
    /// </summary>
    /// <returns>The next leapt through time level.</returns>
    /// <param name="numberOfLeaptThroughTime">Number of leapt through time.</param>
	public static int GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(int numberOfLeaptThroughTime) {
        // The threshold starts at 30 and each leap made adds 60, 90, 100, 120, then 150 for each
        // one after that: 0 leaps give 30, 1 gives 90, 2 gives 180.
        int level = LEAPT_THROUGH_TIME_NEED_LEVEL;
        for (; numberOfLeaptThroughTime > 0; numberOfLeaptThroughTime--)
        {
            if (numberOfLeaptThroughTime == 1)
            {
                level += 60;
            }else if( numberOfLeaptThroughTime == 2 )
            {
                level += 90;
            }else if (numberOfLeaptThroughTime == 3)
            {
                level += 100;
            }else if( numberOfLeaptThroughTime == 4 )
            {
                level += 120;
            }
            else {
                level += 150;
            }
        }
        return level;
    }

    /// <summary>
    /// Gets the offline earning coin. 取得離線金幣
    /// </summary>
    /// <returns>The offline earning coin.</returns>
    /// <param name="minutes">Minutes.</param>
    /// <param name="type">Type.</param>
    public static uint GET_OFFLINE_EARNING_COIN(uint minutes,OfflineEarningType type) {
		//離線收益最多只能保留4小時
		//所以大於4小時的只以4小時計算
		uint overTime = 240;
		// Minutes over 240 are counted as 240.
		if (minutes > overTime)
		{
			minutes = overTime;
		}

		uint share = 1;
		if (type == OfflineEarningType.Offline)
		{
			share = 12;
		}
		else if (type == OfflineEarningType.Ads) {
			share = 5;
		}

		// Offline play earns level times minutes over 12, and the ads path over 5; at level 60 for
		// 240 minutes that is 1200 or 2880. The product is taken before dividing, so the cast
		// drops the remainder.
		uint tmpOfflineEarningCoin = (uint)(SaveData.MISSION_LEVEL.VALUE * minutes) / share;

		double addition = CARDS_ADDITION (CardsData.CardType.CoinDropRate) / 100d;

		// The remote offline factor scales only the card bonus, not the base earnings.
		addition *= DLSingleton<AdsManager>.Instance.offline_earning_addition;

		tmpOfflineEarningCoin =(uint)(tmpOfflineEarningCoin + tmpOfflineEarningCoin * addition);

		return tmpOfflineEarningCoin;
	}

	/// <summary>
	/// 取得當前場景與路線編號
	/// </summary>
	/// <returns>The scene and way code.</returns>
	public static Tuple<int,int> GET_SCENE_AND_WAY_CODE() {

		// Scenes cycle 1 to 5 with each leap, and the route moves up by one every 5 leaps,
		// wrapping from 3 back to 1: 5 leaps give scene 1, route 2.
		int sid = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE + 1;
		int wid = 1;

		while (sid > GameSettings.TOTAL_MAP_AMOUNT) {
			sid -= GameSettings.TOTAL_MAP_AMOUNT;
			wid += 1;
			if (wid > 3) {
				wid = 1;
			}
		}
		sid = Mathf.Clamp (sid, 1, GameSettings.TOTAL_MAP_AMOUNT);
		wid = Mathf.Clamp (wid, 1, 3);
		return new Tuple<int,int>(sid,wid);
	}

	/// <summary>
	/// The total map amount.
	/// </summary>
	private const int TOTAL_MAP_AMOUNT = 5;

	/// <summary>
	/// 依照版本取得音樂文字
	/// </summary>
	/// <value>The music string.</value>
	public static string MUSIC_STRING {
		get
		{
			// Scene numbers outside 1 to 5 keep the default track.
			string music_name = "BGMusic";
			var combo = GameSettings.GET_SCENE_AND_WAY_CODE ();
			switch (combo.Item1) {
			case 1:
				music_name = "BGMusic";
				break;
			case 2:
				music_name = "BGMusic2";
				break;
			case 3:
				music_name = "BGMusic3";
				break;
			case 4:
				music_name = "BGMusic4";
				break;
			case 5:
				music_name = "BGMusic5";
				break;
			}
			return music_name;
		}
	}

    /// <summary>
    /// Checks the lower mission level and unlocks containers and cube colors.
    /// </summary>
    public static void CHECK_LOWER_MISSION_LEVEL() {
		if (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE > 0) {
            // After a leap the mission level is raised to one past the previous threshold, and
            // gold is topped up only when this happens.
            if (SaveData.MISSION_LEVEL.VALUE < GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE-1) + 1)
            {
                SaveData.MISSION_LEVEL.VALUE = GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE - 1) + 1;

				//如果玩家現有的金幣低於5000*瞬移多少次
				//則補上 5000 * 瞬間移動次數
				if (SaveData.GOLD.GetGold() < (uint)(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE*5000))
				{
					SaveData.GOLD.AddGold((uint)(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE*5000) - SaveData.GOLD.GetGold(), false, true);
				}
            }
			int currentMission = SaveData.MISSION_LEVEL.VALUE;

			foreach (var mission in UNLOCK_NEW_CONTAINER_MERGE_MISSION) {
				// The owned count is read again on each pass, so the increments made earlier in
				// the loop count toward later thresholds.
				var mergeHasPlayerAmount = SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE - NEW_USER_MERGE_COUNT;
				if (currentMission >= mission) {
					// IndexOf relies on the threshold values in each array being unique.
					var missionIndex = Array.IndexOf(UNLOCK_NEW_CONTAINER_MERGE_MISSION, mission);
					if (mergeHasPlayerAmount <= missionIndex) {
						SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE++;
                        // Save data is updated even when no game scene is loaded; the containers
                        // are rebuilt only when the managers exist.
                        if(DLSingleton<GameManager>.Instance != null && DLSingleton<GameManager>.Instance.CubeManager != null)
                            DLSingleton<GameManager>.Instance.CubeManager.FlushNewMergeContainer ();

                    }
				}
			}
			foreach (var mission in UNLOCK_NEW_CONTAINER_TURRET_MISSION) {
				var turretHasPlayerAmount = SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE - NEW_USER_TURRET_COUNT;
				if (currentMission >= mission) {
					var missionIndex = Array.IndexOf(UNLOCK_NEW_CONTAINER_TURRET_MISSION, mission);
					if (turretHasPlayerAmount <= missionIndex) {
						SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE++;
                        if (DLSingleton<GameManager>.Instance != null && DLSingleton<GameManager>.Instance.CubeManager != null)
                            DLSingleton<GameManager>.Instance.CubeManager.FlushNewTurretContainer ();
                    }
				}
			}
            //解鎖方塊顏色
            foreach (var mission in UNLOCK_NEW_CUBE_COLOR_MISSION)
            {
                var hasUnlockCampAmount = SaveData.UNLOCKED_CUBE.VALUE;
                if (currentMission >= mission)
                {
                    var missionIndex = Array.IndexOf(UNLOCK_NEW_CUBE_COLOR_MISSION, mission);
                    if (hasUnlockCampAmount <= missionIndex)
                    {
                        // Colors unlock in order, one per reached threshold, whatever the stored
                        // count was before.
                        SaveData.UNLOCKED_CUBE.VALUE = hasUnlockCampAmount+1;
                    }
                }
            }
		}
	}

    #endregion

    #region --- Settings ---
    /// <summary>
    /// 字串色碼枚舉
    /// </summary>
    public const string STRING_COLOR_YELLOW = "yellow";
    public const string STRING_COLOR_RED = "red";
    public const string STRING_COLOR_GREEN = "green";
    public const string STRING_COLOR_BLUE = "blue";
    public const string STRING_COLOR_ORANGE = "orange";
    public const string STRING_COLOR_PURPLE = "purple";

    #endregion

    #region --- 金流設定 ---
    public const string REMOTE_KEY_PASSWORD = "CheatPassWord";
    /// <summary>
    /// Apple的升級代管ID
    /// </summary>
    public const string APP_ID_APPLE = "YOUR_APPLE_APP_ID";

    public const string MANAGEMENT_PREMIUM_URL = "https://buy.itunes.apple.com/WebObjects/MZFinance.woa/wa/manageSubscriptions";



    #endregion
}
