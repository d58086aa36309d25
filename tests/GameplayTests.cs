/*
 * Drives the game through the TestGame harness and checks the results of each gameplay path. Each
 * test seeds PlayerPrefs and SaveData in the setup callback that StartPlaying or Start takes, so
 * the board and managers built at start read those values back. It then sends text commands such
 * as click, drag, send and tap through host.Execute, which returns a result string, and advances
 * the game with Run or RunUntil. Assertions read saved values, board cells and which UI windows
 * are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DoozyUI;
using UnityEngine;
using Xunit;

public class GameplayTests
{
    /// <summary>
    /// Writes one cell under the key "CONTAINER_CUBE_{type}_{index}" with the value "{color as
    /// int},{level}". The tests call it inside the setup callback so the board built at start loads
    /// it, as the first test checks for merge cell 2.
    /// </summary>
    static void SaveCell(int type, int index, CubeSetting.ColorType color, int level)
    {
        PlayerPrefs.SetString("CONTAINER_CUBE_" + type + "_" + index, (int)color + "," + level);
    }

    /// <summary>
    /// Merge cells default to yellow unless a color is given.
    /// </summary>
    static void SaveMerge(int index, int level, CubeSetting.ColorType color = CubeSetting.ColorType.yellow)
    {
        SaveCell((int)SaveData.CONTAINER_DATA_TYPE.MERGE, index, color, level);
    }

    /// <summary>
    /// Turret cells are always saved as yellow.
    /// </summary>
    static void SaveTurret(int index, int level)
    {
        SaveCell((int)SaveData.CONTAINER_DATA_TYPE.TURRET, index, CubeSetting.ColorType.yellow, level);
    }

    /// <summary>
    /// Returns 0 for an empty cell, so empty and filled cells can be compared as one number.
    /// </summary>
    static int Level(CubeContainer cell)
    {
        return cell.Cube == null ? 0 : cell.Cube.CubeLevel;
    }

    /// <summary>
    /// Read from the saved "exmonster_kills" counter, 0 when it is unset.
    /// </summary>
    static int Kills
    {
        get { return SaveData.GetInt("exmonster_kills", 0); }
    }

    [Fact]
    public void StartBuildsTheBoardFromTheSaveAndStartsTheFirstMission()
    {
        // Collects log lines so the PlayMusic entry can be checked after start.
        List<string> log = TestGame.CaptureLog();
        GameHost host = TestGame.StartPlaying(1, () =>
        {
            // A merge map X of 6 unlocks merge cells 0 to 5, so the board counts 6 unlocked cells
            // and cell 6 is the first locked one.
            SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE = 6;
            SaveMerge(2, 3, CubeSetting.ColorType.red);
        });

        CubeManager cubes = GameManager.Instance.CubeManager;
        // The scene holds 16 merge cells and 12 turret cells, while the save decides how many of
        // them are unlocked.
        Assert.Equal(16, GameObject.FindGameObjectWithTag(GameSettings.TAG_CONTAINER_ON_MERGE).GetComponentsInChildren<ContainerOnMerge>().Length);
        Assert.Equal(12, cubes.ContainerOnTurretList.Count);
        Assert.NotNull(cubes.AshcanContainer);
        Assert.Equal(6, cubes.CountUnlockedMergeCell());
        Assert.True(host.MergeCell(6).Locked);
        Assert.Equal(1, cubes.CountUnlockedTurretCell());
        Assert.Equal(CubeSetting.ColorType.red, host.MergeCell(2).Cube.ColorType);
        Assert.Equal(3, host.MergeCell(2).Cube.CubeLevel);
        // The loader bar reads 100 once start has finished.
        Assert.Equal(100, UIManager.GetUiElements("SceneLoader_Panel", "MainUI")[0].GetComponentInChildren<SceneLoader>(true).bar.valueCurrent);
        Assert.Equal(5.55f, Camera.main.fieldOfView, 2);
        Assert.Contains("[DoozyUI] PlayMusic " + GameSettings.MUSIC_STRING, log);
        Assert.NotEmpty(GameManager.Instance.MissionManager.enemyList);
    }

    [Fact]
    public void WonMissionRaisesTheLevelAndUnlocksATurretCell()
    {
        // A level 6 turret is strong enough to win mission 2, so the level goes from 2 to 3.
        GameHost host = TestGame.StartPlaying(2, () => SaveTurret(0, 6));
        TestGame.RunUntil(host, () => SaveData.MISSION_LEVEL.VALUE == 3, 30);

        Assert.Equal(3, SaveData.MISSION_LEVEL.VALUE);
        Assert.Equal(3, SaveData.HISTORY_MAX_MISSION_LEVEL.VALUE);
        // The win also raises the turret map X to 2, which unlocks turret cell 1 and shows the
        // unlock tip.
        Assert.Equal(2, SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE);
        Assert.False(host.TurretCell(1).Locked);
        Assert.True(TestGame.Shown("UnlockedTip_Window"));
    }

    [Fact]
    public void LostMissionLowersTheLevelAndRestarts()
    {
        // With no turret the mission is lost: level 3 drops to 2 and the UFO lost count becomes 1.
        GameHost host = TestGame.StartPlaying(3);
        TestGame.RunUntil(host, () => SaveData.MISSION_LEVEL.VALUE != 3, 30);

        Assert.Equal(2, SaveData.MISSION_LEVEL.VALUE);
        Assert.Equal(1, SaveData.LOST_COUNT_FOR_UFO.VALUE);
        Assert.Empty(GameManager.Instance.MissionManager.enemyList);
        // The enemy list is empty right after the loss and is refilled once the mission restarts.
        host.Run(5);
        Assert.NotEmpty(GameManager.Instance.MissionManager.enemyList);
    }

    [Fact]
    public void LostBossFightOffersTheChallengeUntilTheBossIsBeaten()
    {
        // Level 10 is the boss level used here. Losing it drops the level to 9, and from then on
        // the boss challenge is offered.
        GameHost host = TestGame.StartPlaying(10);
        int offers = 0;
        // Only triggers named "boss-ready-cha" are counted as offers.
        Messenger<string, object, object>.AddListener("simple-trigger", (trigger, a, b) => offers += trigger == "boss-ready-cha" ? 1 : 0);
        // No button exists before the first loss, so the click reports a missing object instead of
        // clicking.
        Assert.Equal("no active object named BossFightButton", host.Execute("click BossFightButton"));
        TestGame.RunUntil(host, () => SaveData.MISSION_LEVEL.VALUE != 10, 60);
        Assert.Equal(9, SaveData.MISSION_LEVEL.VALUE);
        Assert.NotNull(GameObject.Find("BossFightButton"));

        // A win before the boss keeps the level and the challenge.
        GameManager.Instance.CubeManager.AddCube(12, true, CubeSetting.ColorType.yellow, host.TurretCell(0));
        // The win comes from a level 12 cube placed on turret cell 0. The test waits for the
        // second offer while the level stays at 9.
        TestGame.RunUntil(host, () => offers == 2, 60);
        Assert.Equal(2, offers);
        Assert.Equal(9, SaveData.MISSION_LEVEL.VALUE);
        Assert.NotNull(GameObject.Find("BossFightButton"));

        // Clicking the button sets the level back to 10 at once and removes the button before the
        // boss spawns.
        Assert.Equal("clicked BossFightButton", host.Execute("click BossFightButton"));
        Assert.Equal(10, SaveData.MISSION_LEVEL.VALUE);
        Assert.Null(GameObject.Find("BossFightButton"));
        TestGame.RunUntil(host, () => GameManager.Instance.MissionManager.enemyList.Any(e => e.IsBoss), 10);
        // Beating the boss raises the level to 11 and clears READY_TO_FIGHT_BOSS, so no further
        // offer button appears.
        TestGame.RunUntil(host, () => SaveData.MISSION_LEVEL.VALUE != 10, 90);
        Assert.Equal(11, SaveData.MISSION_LEVEL.VALUE);
        Assert.False(SaveData.READY_TO_FIGHT_BOSS.VALUE);
        Assert.Null(GameObject.Find("BossFightButton"));
    }

    [Fact]
    public void TurretShootsTheEnemyInRange()
    {
        // A level 5 turret on cell 0 gets a Turret component at load.
        GameHost host = TestGame.StartPlaying(1, () => SaveTurret(0, 5));
        Cube turret = host.TurretCell(0).Cube;
        Assert.NotNull(turret.Turret);
        Quaternion start = turret.transform.rotation;
        List<Enemy> hit = new List<Enemy>();
        bool barShown = false;
        // Records each hit enemy and whether its life bar was active when the hit event fired.
        Messenger<Enemy, double, CubeSetting.ColorType, bool>.AddListener(DLEvents.UI_HIT_ENEMY, (e, v, c, crit) =>
        {
            hit.Add(e);
            barShown = e.lifeBarContainer.lifeBar.gameObject.activeInHierarchy;
        });

        TestGame.RunUntil(host, () => hit.Count > 0, 10);

        Assert.NotEmpty(hit);
        Assert.True(hit[0].CurrentLife < hit[0].MaxLife);
        Assert.True(barShown);
        Assert.True(GameManager.Instance.BulletContainer.childCount > 0);
        // The turret rotates from its start pose while it aims at the enemy.
        Assert.NotEqual(start, turret.transform.rotation);
        host.Run(3);
        Assert.True(Kills > 0);
    }

    [Fact]
    public void KillsPayGoldAndDoubleCoinPaysTwice()
    {
        // Double coin time of 300 makes each kill pay twice.
        GameHost host = TestGame.StartPlaying(1, () =>
        {
            SaveTurret(0, 6);
            SaveData.ADS_DOUBLE_COIN_TIME.VALUE = 300;
        });
        TestGame.RunUntil(host, () => Kills > 0, 15);
        // Right after the first kill the gold is still the starting 20, and at least two coin
        // objects sit under Coin3DContainer. The payment arrives later.
        Assert.Equal(20u, SaveData.GOLD.GetGold());
        Assert.True(GameManager.Instance.Coin3DContainer.childCount >= 2);

        TestGame.RunUntil(host, () => SaveData.MISSION_LEVEL.VALUE == 2, 20);
        host.Run(4);
        // After the mission ends and 4 more steps, the 10 kills have paid 2 each: 20 + 2×10 = 40.
        Assert.Equal(10, Kills);
        Assert.Equal(20u + 2u * 10u, SaveData.GOLD.GetGold());
        // Each explosion plays once and is gone.
        Assert.DoesNotContain(GameManager.Instance.BulletContainer.GetComponentsInChildren<ParticleSystem>(), p => p.name.StartsWith(GameSettings.RES_ENEMY_EXPLOSION));
    }

    [Fact]
    public void BuyCubeButtonPaysForACubeUntilTheBoardIsFull()
    {
        List<string> log = TestGame.CaptureLog();
        // 80 added to the starting 20 gives 100, which the later sums start from.
        GameHost host = TestGame.StartPlaying(1, () => SaveData.GOLD.AddGold(80, false, false));
        uint price = GameSettings.BUY_CUBE_PRICE(1);

        host.Execute("click BuyCubeButton");
        host.Run(1);
        Assert.Equal(100u - price, SaveData.GOLD.GetGold());
        // One purchase puts exactly one cube on the 16 merge cells, a yellow one in cells 0 to 3.
        Assert.Single(Enumerable.Range(0, 16), i => host.MergeCell(i).Cube != null);
        Assert.Equal(CubeSetting.ColorType.yellow, Enumerable.Range(0, 4).Select(i => host.MergeCell(i).Cube).First(c => c != null).ColorType);

        // Three more purchases fill cells 0 to 3 with level 1 cubes, for 100 − 4 × price gold in
        // total.
        for (int i = 0; i < 3; i++)
            host.Execute("click BuyCubeButton");
        host.Run(1);
        Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(1, Level(host.MergeCell(i))));
        Assert.Equal(100u - 4 * price, SaveData.GOLD.GetGold());

        // The log is cleared so that only the entries from the fifth purchase are checked.
        log.Clear();
        host.Execute("click BuyCubeButton");
        host.Run(1);
        // With cells 0 to 3 full, a fifth purchase adds no cube, takes no gold and logs the error
        // sound.
        Assert.Equal(4, GameManager.Instance.CubeManager.GetCubeNum());
        Assert.Equal(100u - 4 * price, SaveData.GOLD.GetGold());
        Assert.Contains("[DoozyUI] PlaySound Error", log);
    }

    [Fact]
    public void AutoMergeJoinsTwoBoughtCubes()
    {
        // Ad time, the unlocked switch and the switch itself are all set, so auto merge is
        // running.
        GameHost host = TestGame.StartPlaying(1, () =>
        {
            SaveData.ADS_AUTO_MERGE_TIME.VALUE = 300;
            SaveData.AUTO_MERGE_SWITCH_UNLOCKED.VALUE = true;
            SaveData.AUTO_MERGE_SWITCH.VALUE = true;
        });
        host.Execute("click BuyCubeButton");
        host.Execute("click BuyCubeButton");
        host.Run(2);

        List<Cube> cubes = GameManager.Instance.CubeManager.cubeList;
        Assert.Single(cubes);
        // Two bought level 1 cubes become one level 2 cube, and both merge counters, total and
        // yellow, reach 1.
        Assert.Equal(2, cubes[0].CubeLevel);
        Assert.Equal(1, SaveData.GetInt("excount_cube_merges"));
        Assert.Equal(1, SaveData.GetInt("excount_cube_merges_yellow"));
        int index = GameManager.Instance.CubeManager.ContainerIndexOnMerge(cubes[0].Container);
        // The merged level is also saved at the merge index of the cell the cube now sits in.
        Assert.Equal(2, SaveData.CONTAINER_CUBE_DATA_LOAD(SaveData.CONTAINER_DATA_TYPE.MERGE, index).Item2);
    }

    [Fact]
    public void DragBuildsATurretSwapsMergesAndGoesBack()
    {
        // Cells 0, 1 and 2 start at levels 2, 3 and 3, so the drags below cover a move, a swap
        // with different levels and a merge with equal levels.
        GameHost host = TestGame.StartPlaying(1, () =>
        {
            SaveMerge(0, 2);
            SaveMerge(1, 3);
            SaveMerge(2, 3);
        });

        // Moving onto an empty turret cell empties m0 and turns the cube into a turret with a
        // Turret component.
        host.Execute("drag m0 t0");
        Cube turret = host.TurretCell(0).Cube;
        Assert.Null(host.MergeCell(0).Cube);
        Assert.Equal(2, turret.CubeLevel);
        Assert.Equal(CubeSetting.FightType.turret, turret.FightTypeState);
        Assert.NotNull(turret.Turret);

        // Different levels swap places: the turret becomes level 3, and the level 2 cube goes back
        // to m1 as a plain cube, which is saved.
        host.Execute("drag m1 t0");
        Assert.Equal(3, Level(host.TurretCell(0)));
        Assert.Equal(2, Level(host.MergeCell(1)));
        Assert.Equal(CubeSetting.FightType.cube, host.MergeCell(1).Cube.FightTypeState);
        Assert.Equal(2, SaveData.CONTAINER_CUBE_DATA_LOAD(SaveData.CONTAINER_DATA_TYPE.MERGE, 1).Item2);

        // Both cubes are level 3, so they merge into level 4 at m2 and the turret cell is emptied.
        host.Execute("drag t0 m2");
        Assert.Null(host.TurretCell(0).Cube);
        Assert.Equal(4, Level(host.MergeCell(2)));

        // m10 lies past the unlocked merge cells, so the cube returns to m1 at local position
        // zero.
        host.Execute("drag m1 m10");
        Assert.Equal(2, Level(host.MergeCell(1)));
        Assert.Equal(Vector3.zero, host.MergeCell(1).Cube.transform.localPosition);
    }

    [Fact]
    public void AshcanSellsAfterConfirmAndKeepsTheLastThreeCubes()
    {
        // Four cubes at levels 1 to 4 leave one above the minimum of three that is kept.
        GameHost host = TestGame.StartPlaying(1, () =>
        {
            SaveMerge(0, 1);
            SaveMerge(1, 2, CubeSetting.ColorType.red);
            SaveMerge(2, 3);
            SaveMerge(3, 4, CubeSetting.ColorType.red);
        });

        // Dropping a cube on the ashcan only shows the tip; the cube is sold after ConfirmButton.
        host.Execute("drag m3 ashcan");
        Assert.True(TestGame.Shown("Tip_Window"));
        Assert.Equal(4, GameManager.Instance.CubeManager.GetCubeNum());
        host.Execute("click ConfirmButton");
        host.Run(4);
        Assert.Equal(3, GameManager.Instance.CubeManager.GetCubeNum());
        Assert.Null(host.MergeCell(3).Cube);
        // Selling the level 4 cube pays SELL_CUBE_PRICE(4) on top of the starting 20 and sets
        // SOLD_CUBE.
        Assert.Equal(20u + GameSettings.SELL_CUBE_PRICE(4), SaveData.GOLD.GetGold());
        Assert.True(SaveData.SOLD_CUBE.VALUE);

        // With three cubes left the tip has no CancelButton, and confirming keeps the cube, so the
        // board never drops below three.
        host.Execute("drag m0 ashcan");
        Assert.True(TestGame.Shown("Tip_Window"));
        Assert.False(GameObject.Find("CancelButton"));
        host.Execute("click ConfirmButton");
        host.Run(1);
        Assert.Equal(1, Level(host.MergeCell(0)));
        Assert.Equal(3, GameManager.Instance.CubeManager.GetCubeNum());
    }

    [Fact]
    public void CubeCraterUpgradeReplacesLowerCubes()
    {
        // Levels 1, 2 and 5 with 100 more gold. After two CubeCrater upgrades the level reaches 3.
        GameHost host = TestGame.StartPlaying(1, () =>
        {
            SaveMerge(0, 1);
            SaveMerge(1, 2, CubeSetting.ColorType.red);
            SaveMerge(2, 5);
            SaveData.GOLD.AddGold(100, false, false);
        });
        Cube high = host.MergeCell(2).Cube;
        uint gold = SaveData.GOLD.GetGold();
        uint price = GameSettings.UPGRADE_PRICE(UpgradeData.UpgradeDataType.CubeCrater);

        // The reply names the new upgrade level and the price that was paid.
        Assert.Equal("CubeCrater level 2 for " + price + " gold", host.Execute("send UI_UPGRADES CubeCrater"));
        // The price is read again after the first upgrade, because it rises with the level.
        uint secondPrice = GameSettings.UPGRADE_PRICE(UpgradeData.UpgradeDataType.CubeCrater);
        Assert.True(secondPrice > price);
        host.Execute("send UI_UPGRADES CubeCrater");
        host.Run(1);

        Assert.Equal(gold - price - secondPrice, SaveData.GOLD.GetGold());
        Assert.Equal(3, SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.CubeCrater));
        // Cubes below level 3 are replaced by level 3 cubes that keep their color, while the level
        // 5 cube stays as the same object and the cube count stays at 3.
        Assert.Equal(3, Level(host.MergeCell(0)));
        Assert.Equal(3, Level(host.MergeCell(1)));
        Assert.Equal(CubeSetting.ColorType.red, host.MergeCell(1).Cube.ColorType);
        Assert.Same(high, host.MergeCell(2).Cube);
        Assert.Equal(3, SaveData.CONTAINER_CUBE_DATA_LOAD(SaveData.CONTAINER_DATA_TYPE.MERGE, 0).Item2);
        Assert.Equal(3, GameManager.Instance.CubeManager.GetCubeNum());

        // Too little gold: nothing is paid or raised.
        gold = SaveData.GOLD.GetGold();
        // The third upgrade is refused with a "not enough gold" reply, so gold and level stay the
        // same.
        Assert.StartsWith("not enough gold", host.Execute("send UI_UPGRADES CubeCrater"));
        Assert.Equal(gold, SaveData.GOLD.GetGold());
        Assert.Equal(3, SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.CubeCrater));
    }

    [Fact]
    public void TimeLeapCardsAreOpenedOnLoadAndListed()
    {
        // Seeds two unopened CoinDropRate cards at Normal quality and sets the time-leap flag
        // before load.
        GameHost host = TestGame.StartPlaying(1, () =>
        {
            SaveData.IS_LEAPTING_THROUGH_TIME.VALUE = true;
            PlayerPrefs.SetInt("CARD_" + (int)CardsData.CardType.CoinDropRate + "_0_UNOPENED", 2);
        });

        // On load the flag is cleared. LOAD with false returns 0 and with true returns 2, so the
        // two seeded cards were opened.
        Assert.False(SaveData.IS_LEAPTING_THROUGH_TIME.VALUE);
        Assert.Equal(0, SaveData.CARD.LOAD(CardsData.CardType.CoinDropRate, CardsData.Quality.Normal, false));
        Assert.Equal(2, SaveData.CARD.LOAD(CardsData.CardType.CoinDropRate, CardsData.Quality.Normal, true));
        Assert.True(TestGame.Shown("GetNewCard_Window"));
        CardsData.Data row = DataManager.Instance.CardsData.m_Data.First(d => d.type == CardsData.CardType.CoinDropRate && d.quality == CardsData.Quality.Normal);
        // The card bonus is the card count times the row's effectValue, here 2 × effectValue.
        Assert.Equal(2 * row.effectValue, GameSettings.CARDS_ADDITION(CardsData.CardType.CoinDropRate));

        host.Run(3);
        Assert.Equal("clicked CloseButton", host.Execute("click CloseButton"));
        Assert.False(TestGame.Shown("GetNewCard_Window"));
        host.Execute("click CardsButton");
        // Both cards have the same type and quality, so the cards window lists one item.
        Assert.Equal(1, GameObject.Find("Cards_Window").GetComponentsInChildren<CardsListItem>().Length);
    }

    [Fact]
    public void CardShopSellsForGemsAfterConfirmThenRollsANewOffer()
    {
        // 10000 gems is enough for any card offer, and the price is read from the offer's Price
        // text.
        GameHost host = TestGame.StartPlaying(1, () => SaveData.GEM.VALUE = 10000);
        host.Execute("click ShopButton");
        Assert.True(TestGame.Shown("Shop_Window"));
        int price = int.Parse(GameObject.Find("BuyCard_1").transform.Find("Price").GetComponent<UnityEngine.UI.Text>().text);

        // The buy click only opens a confirm tip and takes no gems. The gems are taken on
        // ConfirmButton.
        host.Execute("click BuyCard_1_Buy");
        Assert.True(TestGame.Shown("Tip_Window"));
        Assert.Equal(10000, SaveData.GEM.VALUE);
        host.Execute("click ConfirmButton");
        host.Run(1);

        Assert.Equal(10000 - price, SaveData.GEM.VALUE);
        Assert.True(TestGame.Shown("GetNewCard_Window"));
        // BuyCard_1 maps to product 11 here. Once sold out, its buy button is no longer clickable.
        Assert.True(SaveData.CARD.PRODUCT_SOLD_OUT_STATUS_LOAD(11));
        Assert.Equal("BuyCard_1_Buy is not clickable", host.Click("BuyCard_1_Buy"));

        // Refreshing the card shop clears the sold-out flag and makes the button clickable again.
        Messenger.Broadcast(DLEvents.UI_FLUSH_CARD_SHOP);
        Assert.False(SaveData.CARD.PRODUCT_SOLD_OUT_STATUS_LOAD(11));
        Assert.Equal("clicked BuyCard_1_Buy", host.Click("BuyCard_1_Buy"));
    }

    [Fact]
    public void CardShopWithoutGemsShowsTheTip()
    {
        // The default start has too few gems for offer 2, so the purchase stops at the tip.
        GameHost host = TestGame.StartPlaying();
        host.Execute("click ShopButton");
        host.Execute("click BuyCard_2_Buy");

        Assert.True(TestGame.Shown("Tip_Window"));
        // The tip shows the localized not-enough-gems text with no CancelButton, and product 12 is
        // not marked sold out.
        Assert.Equal(I2.Loc.ScriptLocalization.NotEnoughGems, GameObject.Find("TipText").GetComponent<UnityEngine.UI.Text>().text);
        Assert.False(GameObject.Find("CancelButton"));
        Assert.False(SaveData.CARD.PRODUCT_SOLD_OUT_STATUS_LOAD(12));
    }

    [Fact]
    public void WatchedAdGrantsAttackBoostTime()
    {
        GameHost host = TestGame.StartPlaying();
        // The reward waits for the ad: the boost time stays 0 while the waiting layer is shown.
        host.Execute("click AttackX2_WatchAd");
        Assert.Equal(0, SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE);
        Assert.True(TestGame.Shown("Waiting_Layer"));

        host.Run(2);
        // After the ad completes, 300 is granted, and the countdown leaves between 297 and 300
        // after two steps. The watch-ad counter becomes 1.
        Assert.InRange(SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE, 297, 300);
        Assert.False(TestGame.Shown("Waiting_Layer"));
        Assert.Equal(1, SaveData.GetInt("exwatchad", 0));

        // Closed before it completes: no reward, and the music paused for the video plays again.
        host.Execute("click AttackX2_WatchAd");
        // The music stops while the second ad plays. A close event with funcName onAdClose is then
        // sent before completion.
        TestGame.RunUntil(host, () => !UIManager.MusicAudioSource.isPlaying, 6);
        Assert.False(UIManager.MusicAudioSource.isPlaying);
        int attack = SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE;
        TTAdController.Instance.OnAdPlayEvent("{\"listener\":\"RewardAdInteractionListener\",\"funcName\":\"onAdClose\"}");
        // The close restarts the music and grants nothing: the boost only keeps counting down,
        // staying within 3 of its value before.
        Assert.True(UIManager.MusicAudioSource.isPlaying);
        host.Run(2);
        Assert.InRange(SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE, attack - 3, attack);
    }

    [Fact]
    public void TutorialAttackPhaseGrantsWithoutAnAd()
    {
        // Start, not StartPlaying, opens the tutorial phase. The ConfirmButton click comes before
        // the watch-ad button is used.
        GameHost host = TestGame.Start(() => SaveData.TUTORIAL_PHASE.VALUE = TutorialPhase.ATTACK_X2_ADS);
        host.Execute("click ConfirmButton");
        host.Execute("click AttackX2_WatchAd");

        // In this phase the bonus time is granted directly without an ad: no waiting layer, no
        // watch-ad count, and the phase advances to AUTO_MERGE.
        Assert.Equal(AdsManager.Instance.ads_double_attack_bonus_time, SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE);
        Assert.Equal(TutorialPhase.AUTO_MERGE, SaveData.TUTORIAL_PHASE.VALUE);
        Assert.False(TestGame.Shown("Waiting_Layer"));
        Assert.Equal(0, SaveData.GetInt("exwatchad", 0));
    }

    [Fact]
    public void BoostTimesCountDownAndExpire()
    {
        // Both boosts start at 8, but only the attack boost counts down; the speed time stays at 8
        // even though speed is unlocked.
        GameHost host = TestGame.StartPlaying(1, () =>
        {
            SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE = 8;
            SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE = 8;
        });
        List<AdsManager.AdsType> glowing = new List<AdsManager.AdsType>();
        // Only time-over events with glow set to true are recorded.
        Messenger<AdsManager.AdsType, bool>.AddListener(DLEvents.UI_ADS_TIME_OVER, (type, glow) => { if (glow) glowing.Add(type); });

        Assert.InRange(SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE, 3, 5);
        Assert.True(SaveData.ADS_DOUBLE_ATTACK.VALUE);
        Assert.True(SaveData.DOUBLE_GAME_SPEED_UNLOCKED.VALUE);
        Assert.Equal(8, SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE);

        // After 6 steps the attack time reaches 0 and its flag turns off. AttackX2 glows and
        // SpeedX2 does not.
        host.Run(6);
        Assert.Equal(0, SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE);
        Assert.False(SaveData.ADS_DOUBLE_ATTACK.VALUE);
        Assert.Contains(AdsManager.AdsType.AttackX2, glowing);
        Assert.DoesNotContain(AdsManager.AdsType.SpeedX2, glowing);
    }

    [Fact]
    public void UfoComesFromLevelElevenAndTappingItOpensItsWindow()
    {
        // UFOs only appear from UFO_SHOW_LEVEL. With the timer at 9 and the next UFO due at 10,
        // one spawns within 4 steps.
        GameHost host = TestGame.StartPlaying(GameSettings.UFO_SHOW_LEVEL);
        TestGame.SetField(AdsManager.Instance, "nextUFOTime", 10);
        TestGame.SetField(AdsManager.Instance, "UFOAdTimer", 9);
        host.Run(4);

        Assert.NotNull(GameObject.Find(GameSettings.RES_UFO + "(Clone)"));
        // A successful tap returns null. It removes the UFO, opens its window, counts the click
        // and makes the offer free.
        Assert.Null(host.Execute("tap ufo"));
        Assert.True(TestGame.Shown("UFOAd_Window"));
        Assert.Null(GameObject.Find(GameSettings.RES_UFO + "(Clone)"));
        Assert.Equal(1, SaveData.GetInt("exclickufo", 0));
        Assert.True(AdsManager.Instance.FreeUFO);

        uint gold = SaveData.GOLD.GetGold();
        AdsManager.AdsType reward = AdsManager.Instance.CurrentUFOAdType;
        // The free button closes the window. A Coin reward raises gold, and any other type is
        // checked as 50 to 60 of attack or double-coin time.
        host.Execute("click UFOAd_Free");
        Assert.False(TestGame.Shown("UFOAd_Window"));
        host.Run(6);
        if (reward == AdsManager.AdsType.Coin)
            Assert.True(SaveData.GOLD.GetGold() > gold);
        else
            Assert.InRange((reward == AdsManager.AdsType.AttackX2 ? SaveData.ADS_DOUBLE_ATTACK_TIME : SaveData.ADS_DOUBLE_COIN_TIME).VALUE, 50, 60);

        // A second free UFO: one click of the free button grants its reward once.
        TestGame.SetField(AdsManager.Instance, "forceFreeUFO", true);
        // forceFreeUFO and a fixed AttackX2 type make the second reward predictable.
        TestGame.SetField(AdsManager.Instance, "nextUFOTime", 10);
        TestGame.SetField(AdsManager.Instance, "UFOAdTimer", 9);
        host.Run(4);
        TestGame.SetField(AdsManager.Instance, "currentUFOAdType", AdsManager.AdsType.AttackX2);
        host.Execute("tap ufo");
        int attack = SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE;
        host.Execute("click UFOAd_Free");
        host.Run(2);
        // One click of the free button adds 56 to 60 seconds of attack time, so the reward is
        // granted once and not twice.
        Assert.InRange(SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE - attack, 56, 60);
    }
}
