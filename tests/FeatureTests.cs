/*
 * Feature tests drive whole game sessions: TestGame starts the game, optionally on a given prefs
 * file and with a setup action that fills SaveData before the game reads it, and the returned
 * GameHost takes text commands (click, drag, type, focus, console, quit) and advances game time
 * with Run. Assertions then read the shared game state directly: SaveData values, Time.timeScale,
 * active objects found by name, Messenger broadcasts and captured log lines. Tests that restart
 * pass the same prefs path to a second Start, so it begins from what the first session saved.
 * Board.Place sets up cubes on named cells without buying them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using brivario.plugin.toutiao;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

static class Board
{
    public static Cube Place(GameHost host, string cell, int level)
    {
        return GameManager.Instance.CubeManager.AddCube(level, true, CubeSetting.ColorType.yellow, host.Cell(cell));
    }
}

public class SwitchTests
{
    /// <summary>
    /// While auto merge is locked, its toggle only opens the ad offer, and both the toggle and the
    /// saved switch stay off; once time is granted, the switch turns on by itself, clicks then flip
    /// it, and the offer stays closed.
    /// </summary>
    [Fact]
    public void AutoMergeSwitchOffersTheAdWhileLockedAndTurnsOnOnceUnlocked()
    {
        GameHost host = TestGame.StartPlaying();
        host.Execute("click AutoMergeToggle");
        Assert.True(TestGame.Shown("AutoMergeAds_Window"));
        Assert.False(GameObject.Find("AutoMergeToggle").GetComponent<Toggle>().isOn);
        Assert.False(SaveData.AUTO_MERGE_SWITCH.VALUE);
        // Closes the offer through UICaller instead of a click, so no ad is watched and the switch
        // is still off when time is granted.
        UICaller.HIDE_AUTO_MERGE_ADS();

        // This console command grants 30 seconds of auto merge; the assertion after the 1.1-second
        // run expects the switch to have turned on without a click.
        host.Execute("console 自动合并时间增加： +30");
        host.Run(1.1f);
        Assert.True(SaveData.AUTO_MERGE_SWITCH.VALUE);
        host.Execute("click AutoMergeToggle");
        Assert.False(SaveData.AUTO_MERGE_SWITCH.VALUE);
        host.Execute("click AutoMergeToggle");
        Assert.True(SaveData.AUTO_MERGE_SWITCH.VALUE);
        Assert.False(TestGame.Shown("AutoMergeAds_Window"));

        // Nothing has granted double speed, so its toggle is expected to open its own offer and
        // leave that switch off.
        host.Execute("click SpeedX2Toggle");
        Assert.True(TestGame.Shown("DoubleGameSpeedAds_Window"));
        Assert.False(SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE);
    }

    /// <summary>
    /// Interactable is checked before and after the premium broadcast, so the buttons must change
    /// in response to UI_PREMIUM_USER and not only at start-up.
    /// </summary>
    [Fact]
    public void PremiumDisablesTheAttackAndCoinAdButtons()
    {
        GameHost host = TestGame.StartPlaying();
        Assert.True(GameObject.Find("AttackX2_WatchAd").GetComponent<Button>().interactable);
        SaveData.IS_PREMIUM_USER.VALUE = true;
        Messenger<bool>.Broadcast(DLEvents.UI_PREMIUM_USER, true);
        Assert.False(GameObject.Find("AttackX2_WatchAd").GetComponent<Button>().interactable);
        Assert.False(GameObject.Find("CoinX2_WatchAd").GetComponent<Button>().interactable);
        // Unlike the locked start in the test above, auto merge reads as on once the user is
        // premium, with no time granted.
        Assert.True(SaveData.AUTO_MERGE_SWITCH.VALUE);

        // An offer with no glow animation passes the time-over ticks on to the listeners after it.
        TestGame.SetField(GameObject.Find("CoinX2").GetComponent<UIAdsWindow>(), "glowAnimi", null);
        SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE = 10;
        host.Execute("click CloseButton");
        int ticks = 0;
        // The listener is added after the click, so only ticks during the run below are counted.
        Messenger<AdsManager.AdsType, bool>.AddListener(DLEvents.UI_ADS_TIME_OVER, (type, glow) => ticks++);
        host.Run(3);
        // Two or three ticks are accepted over the 3-second run, so the check does not depend on
        // which side of the run's end the last tick falls.
        Assert.InRange(ticks, 2, 3);
    }
}

public class OfflineTests
{
    /// <summary>
    /// Starting with CURRENT_TIME an hour back makes the game count 60 minutes away: the earnings
    /// panel opens with the game paused, watching the ad doubles the payout, and closing pays it.
    /// </summary>
    [Fact]
    public void HourAwayShowsThePanelAdDoublesAndCloseDropsTheGold()
    {
        // The setup runs before the game reads CURRENT_TIME, so this stored time alone decides how
        // long the player was away.
        GameHost host = TestGame.StartPlaying(12, () =>
            SaveData.CURRENT_TIME.VALUE = UnbiasedTime.Instance.Now().AddMinutes(-60).ToBinary());
        Assert.True(TestGame.Shown("OfflineEarnings_Panel"));
        Assert.Equal(0f, Time.timeScale);
        uint coins = GameSettings.GET_OFFLINE_EARNING_COIN(60, GameSettings.OfflineEarningType.Offline);
        // The label must match the formatted amount for 60 minutes exactly, so a change to the
        // offline formula or its formatting shows up here.
        Assert.Equal(DLUtils.ConvertIntToString(coins, 2), GameObject.Find("CoinAmount").GetComponent<Text>().text);
        uint gold = SaveData.GOLD.GetGold();

        host.Execute("click DoubleOffline_WatchAd");
        host.Run(2f);
        // Two seconds after the ad click, its button is expected to be disabled, so the doubling
        // is offered once.
        Assert.False(GameObject.Find("DoubleOffline_WatchAd").GetComponent<Button>().interactable);
        host.Execute("click Offline_Close");
        Assert.False(TestGame.Shown("OfflineEarnings_Panel"));
        // Gold is checked only after 8 more seconds; it is expected to have grown by twice the
        // panel amount, e.g. coins = 100 gives gold + 200.
        host.Run(8f);
        Assert.Equal(gold + 2 * coins, SaveData.GOLD.GetGold());
    }

    /// <summary>
    /// Losing and regaining focus with no time away shows neither the earnings panel nor the
    /// waiting layer; moving the saved time back 300 minutes while unfocused then brings the panel.
    /// </summary>
    [Fact]
    public void FocusRegainedPaysOverOneMinuteAndAtMostFourHours()
    {
        GameHost host = TestGame.StartPlaying(12);
        host.Execute("focus off");
        host.Execute("focus on");
        host.Run(0.2f);
        Assert.False(TestGame.Shown("OfflineEarnings_Panel"));
        Assert.False(TestGame.Shown("Waiting_Layer"));

        host.Execute("focus off");
        // Shifting CURRENT_TIME back while focus is off makes the game see 300 minutes away
        // without waiting.
        SaveData.CURRENT_TIME.VALUE = DateTime.FromBinary(SaveData.CURRENT_TIME.VALUE).AddMinutes(-300).ToBinary();
        host.Execute("focus on");
        host.Run(0.2f);
        Assert.True(TestGame.Shown("OfflineEarnings_Panel"));
        // The expected text is built from 240 minutes, the four-hour limit in the test's name, not
        // from the 300 minutes away; the expression works out to 240.
        Assert.Equal(DLUtils.ConvertIntToString(12 * 240 / 12, 2), GameObject.Find("CoinAmount").GetComponent<Text>().text);
    }
}

public class PremiumBonusTests
{
    /// <summary>
    /// A premium player gets 100 gems and the bonus window on the first start; a repeated premium
    /// broadcast, a restart on the same prefs and a non-premium broadcast must not pay or show it
    /// again.
    /// </summary>
    [Fact]
    public void PremiumUserGetsHundredGemsOncePerUtcDay()
    {
        string prefs = TestGame.NewPrefs();
        GameHost host = TestGame.Start(prefs, () =>
        {
            SaveData.TUTORIAL_PHASE.VALUE = 2000;
            SaveData.IS_PREMIUM_USER.VALUE = true;
        }, 4f);
        Assert.Equal(100, SaveData.GEM.VALUE);
        Assert.True(TestGame.Shown("PremiumBonus_Window"));
        // A second premium broadcast in the same session leaves the gems at 100.
        Messenger<bool>.Broadcast(DLEvents.UI_PREMIUM_USER, true);
        Assert.Equal(100, SaveData.GEM.VALUE);
        host.Execute("click CloseButton");
        Assert.False(TestGame.Shown("PremiumBonus_Window"));
        // Closing the bonus window is expected to leave the game at normal speed.
        Assert.Equal(1f, Time.timeScale);
        // Ending the session here lets the next Start on the same prefs begin from what this one
        // saved, within the same UTC day.
        host.Execute("quit");

        TestGame.Start(prefs, null, 4f);
        Assert.Equal(100, SaveData.GEM.VALUE);
        Assert.False(TestGame.Shown("PremiumBonus_Window"));
        Messenger<bool>.Broadcast(DLEvents.UI_PREMIUM_USER, false);
        Assert.False(TestGame.Shown("PremiumBonus_Window"));
    }
}

public class ConsoleTests
{
    /// <summary>
    /// Each console command is checked by the state it changes; replies start with Done on success
    /// and with Error when the argument cannot be read, such as lots.
    /// </summary>
    [Fact]
    public void CommandsChangeWhatTheyName()
    {
        GameHost host = TestGame.StartPlaying();
        uint gold = SaveData.GOLD.GetGold();
        Assert.StartsWith("Done", host.Execute("console 修改金币： +1000"));
        Assert.Equal(gold + 1000, SaveData.GOLD.GetGold());
        // Taking 100000 from a smaller balance is expected to stop at 0u rather than wrap the
        // unsigned gold count.
        host.Execute("console 修改金币： -100000");
        Assert.Equal(0u, SaveData.GOLD.GetGold());
        host.Execute("console 修改紫宝石： +10");
        Assert.Equal(10, SaveData.GEM.VALUE);
        for (int i = 0; i < 3; i++)
            host.Execute("console 双倍金币时间增加： +600");
        // Three 600-second grants are expected to leave 1200, not 1800, so the stored double-coin
        // time stops growing at 1200 here.
        Assert.Equal(1200, SaveData.ADS_DOUBLE_COIN_TIME.VALUE);
        host.Execute("console 天气：下雪 true");
        Assert.True(VideoEffectManager.Instance.snow.activeInHierarchy);
        host.Execute("console 开关阴影 false");
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
        host.Execute("console 显示地图 false");
        Assert.False(GameObject.Find("/map").GetComponent<MeshRenderer>().enabled);
        host.Execute("console 速度调节器： true");
        Assert.True(GameObject.Find("SpeedSlider") != null);
        // Two unturned cards are expected to appear as two children of Card3DContainer.
        host.Execute("console 添加未翻开的卡片： 2");
        Assert.Equal(2, GameManager.Instance.Card3DContainer.childCount);
        Assert.StartsWith("Error", host.Execute("console 修改金币： lots"));
        // Clearing the save is expected to remove TUTORIAL_PHASE from PlayerPrefs.
        host.Execute("console 清除游戏存档： true");
        Assert.False(PlayerPrefs.HasKey("TUTORIAL_PHASE"));
    }
}

public class LevelReloadTests
{
    /// <summary>
    /// Changing the level through the console reloads the game behind the SceneLoader panel; after
    /// 3 seconds the level is 5, the board is rebuilt from the save with the same cubes on the same
    /// cells, and the old merge cell is gone.
    /// </summary>
    [Fact]
    public void LevelCommandRebuildsTheBoardFromTheSave()
    {
        GameHost host = TestGame.StartPlaying();
        Board.Place(host, "m2", 3);
        Board.Place(host, "t0", 2);
        // The old cell is kept so the reload can be shown to destroy it: a destroyed Unity object
        // converts to false, so Assert.False passes on it.
        CubeContainer oldCell = host.MergeCell(2);

        host.Execute("console 修改关卡号： -5-");
        Assert.True(TestGame.Shown("SceneLoader_Panel"));
        host.Run(3f);
        Assert.Equal(5, SaveData.MISSION_LEVEL.VALUE);
        Assert.False(oldCell);
        Assert.False(TestGame.Shown("SceneLoader_Panel"));
        Assert.Equal(3, host.MergeCell(2).Cube.CubeLevel);
        Assert.Equal(2, host.TurretCell(0).Cube.CubeLevel);
        Assert.Equal(2, GameManager.Instance.CubeManager.cubeList.Count);
        // Exactly one transform with the merge-container tag may remain, so a reload that left the
        // old container beside the new one fails here.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.gameObject.tag == GameSettings.TAG_CONTAINER_ON_MERGE);
    }
}

public class PasswordTests
{
    /// <summary>
    /// The tip shows a message for empty and for wrong input; the right password logs password
    /// accepted once, removes PasswordTip and clears the message.
    /// </summary>
    [Fact]
    public void EmptyWrongAndRightPassword()
    {
        GameHost host = TestGame.StartPlaying();
        // The log is captured before the password command, so every line written after it is kept.
        List<string> log = TestGame.CaptureLog();
        host.Execute("password 1234");
        // Both objects are looked up once while the prompt is open; the text is read again after
        // PasswordTip is gone.
        GameObject tip = GameObject.Find("PasswordTip");
        Text text = GameObject.Find("Password_Tip").GetComponent<Text>();

        host.Execute("click Password_Confirm");
        Assert.Equal("Password is required.", text.text);
        host.Execute("type Password_Input 12");
        host.Execute("click Password_Confirm");
        Assert.Equal("Password is wrong.", text.text);
        Assert.DoesNotContain("password accepted", log);
        host.Execute("type Password_Input 1234");
        host.Execute("click Password_Confirm");
        Assert.Single(log, "password accepted");
        Assert.Null(GameObject.Find("PasswordTip"));
        Assert.Equal("", text.text);
    }
}

public class PauseTests
{
    /// <summary>
    /// Each window pauses the game and turns on the camera's blur; a window opened over another
    /// keeps the pause when it closes, and closing the last one restores the speed from before.
    /// </summary>
    [Fact]
    public void WindowsPauseNestedAndRestoreTheSpeed()
    {
        GameHost host = TestGame.StartPlaying();
        var panels = new List<string>();
        Messenger<string, GameObject>.AddListener("panel-opened", (name, go) => panels.Add("opened " + name));
        Messenger<string, GameObject>.AddListener("panel-closed", (name, go) => panels.Add("closed " + name));
        var blur = Camera.main.GetComponent<LeTai.Asset.TranslucentImage.TranslucentImageSource>();
        float speed = Time.timeScale;

        // A second show of an open window changes nothing.
        host.Execute("click ShopButton");
        host.Execute("click ShopButton");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(blur.enabled);
        host.Execute("click CardsButton");
        host.Execute("click Cards_Close");
        Assert.Equal(0f, Time.timeScale);
        host.Run(0.1f);
        Assert.True(GameObject.Find("BuyCubeButton") != null);
        host.Execute("click Shop_Close");
        Assert.Equal(speed, Time.timeScale);
        Assert.False(blur.enabled);
        // Opens and closes are recorded in order: the later window closes first, and the second
        // ShopButton click adds no entry.
        Assert.Equal(new[] { "opened Shop_Window", "opened Cards_Window", "closed Cards_Window", "closed Shop_Window" }, panels);
    }

    [Fact]
    public void ShopAndCardsWindowsHideTheBuyButtonWhileOpen()
    {
        GameHost host = TestGame.StartPlaying();
        host.Execute("click ShopButton");
        // Execute returns a reply, so a button hidden while the shop is open gives the
        // no-active-object reply instead of a click.
        Assert.Equal("no active object named BuyCubeButton", host.Execute("click BuyCubeButton"));
        host.Execute("click Shop_Close");
        Assert.Equal("clicked BuyCubeButton", host.Execute("click BuyCubeButton"));
    }
}

public class SaveTests
{
    /// <summary>
    /// Gold, gems, double-attack time, a bought cube and the tutorial phase set in one session must
    /// be found again by a new session started on the same prefs file.
    /// </summary>
    [Fact]
    public void ValuesSurviveARestart()
    {
        string prefs = TestGame.NewPrefs();
        GameHost host = TestGame.Start(prefs, () => SaveData.TUTORIAL_PHASE.VALUE = 2000, 4f);
        host.Execute("console 修改金币： +500");
        host.Execute("console 修改紫宝石： +7");
        host.Execute("console 双倍攻击时间增加： +300");
        host.Execute("click BuyCubeButton");
        host.Run(1f);
        // The bought cube may land on any of merge cells 0 to 3; Single finds that cell and fails
        // if none or several hold a cube.
        int cell = Enumerable.Range(0, 4).Single(i => host.MergeCell(i).Cube != null);
        uint gold = SaveData.GOLD.GetGold();
        // Saving is forced here so the prefs file can be checked as text for HAS_SAVE_DATA set to
        // 1 before quitting.
        SaveData.SAVE_ALL_TO_PLAYER_PREFS();
        Assert.Contains("\"HAS_SAVE_DATA\":1", File.ReadAllText(prefs));
        host.Execute("quit");

        TestGame.Start(prefs, null, 4f);
        Assert.Equal(gold, SaveData.GOLD.GetGold());
        Assert.Equal(7, SaveData.GEM.VALUE);
        // The 300 seconds granted are expected to have run down a little, to between 290 and 299,
        // by the time the new session reads them.
        Assert.InRange(SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE, 290, 299);
        Assert.True(SaveData.HAS_SAVE_DATA.VALUE);
        Assert.Equal(1, host.MergeCell(cell).Cube.CubeLevel);
        Assert.Equal(2000, SaveData.TUTORIAL_PHASE.VALUE);
    }
}

public class TutorialTests
{
    /// <summary>
    /// A new player goes through BUY_CUBES, MERGE_CUBES, SETTLE_TURRET and BUY_CUBES_2, each
    /// reached by the player's action and each tip closed with ConfirmButton; enemies come only at
    /// the end.
    /// </summary>
    [Fact]
    public void NewPlayerPhasesAdvanceByTheUsersActions()
    {
        GameHost host = TestGame.Start();
        Assert.Equal(TutorialPhase.BUY_CUBES, SaveData.TUTORIAL_PHASE.VALUE);
        Assert.True(TestGame.Shown("Tip_Window"));
        // The first tip holds the game paused until ConfirmButton is clicked.
        Assert.Equal(0f, Time.timeScale);
        host.Execute("click ConfirmButton");
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(GameManager.Instance.MissionManager.enemyList);

        host.Execute("click BuyCubeButton");
        host.Execute("click BuyCubeButton");
        host.Run(1.5f);
        Assert.Equal(TutorialPhase.MERGE_CUBES, SaveData.TUTORIAL_PHASE.VALUE);
        host.Execute("click ConfirmButton");

        // The two bought cubes may land on any merge cells, so the filled ones are found first and
        // the first is dragged onto the second; e.g. cells 1 and 3 give drag m1 m3.
        int[] full = Enumerable.Range(0, 4).Where(i => host.MergeCell(i).Cube != null).ToArray();
        host.Execute("drag m" + full[0] + " m" + full[1]);
        Assert.Equal(2, host.MergeCell(full[1]).Cube.CubeLevel);
        Assert.Equal(TutorialPhase.SETTLE_TURRET, SaveData.TUTORIAL_PHASE.VALUE);
        host.Execute("click ConfirmButton");

        // The merged level-2 cube is dragged onto turret cell 0.
        host.Execute("drag m" + full[1] + " t0");
        Assert.NotNull(host.TurretCell(0).Cube);
        Assert.Equal(TutorialPhase.BUY_CUBES_2, SaveData.TUTORIAL_PHASE.VALUE);
        host.Execute("click ConfirmButton");
        host.Run(3f);
        Assert.NotEmpty(GameManager.Instance.MissionManager.enemyList);
    }
}

public class TutorialCardsTests
{
    /// <summary>
    /// Starting at the AUTO_MERGE phase, watching the auto merge ad moves to CARDS and shows the
    /// Cards tip; opening and closing the shop leaves the phase, and only the cards window moves it
    /// to CUBE_SELLING.
    /// </summary>
    [Fact]
    public void CardsPhaseFollowsAutoMergeAndEndsWhenTheCardsWindowOpens()
    {
        GameHost host = TestGame.Start(() => SaveData.TUTORIAL_PHASE.VALUE = TutorialPhase.AUTO_MERGE);
        host.Execute("click ConfirmButton");
        host.Execute("click AutoMergeToggle");
        host.Execute("click AutoMerge_WatchAd");
        host.Run(0.5f);
        Assert.Equal(TutorialPhase.CARDS, SaveData.TUTORIAL_PHASE.VALUE);
        // The tip is compared with the translated Tutorial/Cards term, so the check holds in any
        // language.
        Assert.Equal(I2.Loc.LocalizationManager.GetTranslation("Tutorial/Cards"), GameObject.Find("TipText").GetComponent<Text>().text);

        host.Execute("click ConfirmButton");
        host.Execute("click ShopButton");
        host.Execute("click Shop_Close");
        Assert.Equal(TutorialPhase.CARDS, SaveData.TUTORIAL_PHASE.VALUE);
        host.Execute("click CardsButton");
        host.Run(0.5f);
        Assert.Equal(TutorialPhase.CUBE_SELLING, SaveData.TUTORIAL_PHASE.VALUE);
    }
}

public class AchievementTests
{
    /// <summary>
    /// The saved merge count starts at 48 of a target of 50, so the first merge gives 49 without
    /// accomplishing and the second gives 50 and accomplishes.
    /// </summary>
    [Fact]
    public void MergeCountReachesTheTargetAndAccomplishes()
    {
        GameHost host = TestGame.StartPlaying(1, () => SaveData.SetInt("excount_cube_merges", 48));
        brivario.achievement.Achievement merges = AchievementController.Instance.Achievements.Single(a => a.acDef.eventName == "mergecube");
        Assert.Equal(50, merges.GetMaxProgress());
        Board.Place(host, "m0", 1);
        Board.Place(host, "m1", 1);
        host.Execute("drag m0 m1");
        Assert.Equal(49, merges.progressNum);
        Assert.False(merges.accomplished);

        // A level-2 cube on m0 merges with the level-2 cube that the first drag left on m1.
        Board.Place(host, "m0", 2);
        host.Execute("drag m0 m1");
        Assert.Equal(50, merges.progressNum);
        Assert.True(merges.accomplished);
        Assert.Equal(2, SaveData.GetInt("exach_state_" + merges.acDef.id));
    }
}

public class AdBridgeTests
{
    /// <summary>
    /// A loaded reward ad is available until shown; showing it uses it up, and after 1.2 seconds
    /// the listener has had load, video complete and close in that order.
    /// </summary>
    [Fact]
    public void LoadHasShowAndEventsReachTheListener()
    {
        GameHost host = TestGame.StartPlaying();
        TTAdController tt = TTAdController.Instance;
        var events = new List<TTAdEvent>();
        tt.RegisterListener(e => events.Add(e));

        tt.LoadAd(TTAdController.AD_TYPE_REWARD, new TTArgAdSlot { codeId = "slot-7" }, "t7");
        Assert.True(tt.HasAd(TTAdController.AD_TYPE_REWARD));
        tt.ShowAd(TTAdController.AD_TYPE_REWARD, "user-7", null);
        Assert.False(tt.HasAd(TTAdController.AD_TYPE_REWARD));
        host.Run(1.2f);

        // Each event carries the data of the call behind it: the slot id and tag from LoadAd and
        // the user data from ShowAd.
        Assert.Equal(new[] { "onRewardVideoAdLoad", "onVideoComplete", "onAdClose" }, events.Take(3).Select(e => e.funcName));
        Assert.Equal("RewardVideoAdListener", events[0].listener);
        Assert.Equal("slot-7", events[0].adCodeId);
        Assert.Equal("t7", events[1].adTag);
        Assert.Equal("user-7", events[1].usrData);
        Assert.Equal("RewardAdInteractionListener", events[2].listener);
    }
}

public class AnalyticsTests
{
    /// <summary>
    /// Analytics calls show up as log lines: start-up, level 1 started, then failed, then finished
    /// once a level-4 cube sits on turret 0, the user level raised to 2, and an ad click event.
    /// </summary>
    [Fact]
    public void LevelsAndAdClicksAreLogged()
    {
        // Capturing before start keeps the start-up lines.
        List<string> log = TestGame.CaptureLog();
        GameHost host = TestGame.StartPlaying();
        Assert.Contains("Umeng.Analytics.StartWithAppKeyAndChannelId(YOUR_UMENG_APP_KEY, tap)", log);
        Assert.Contains("Umeng.GA.StartLevel(Level_1)", log);
        // Each RunUntil is followed by the same check, so a wait that ends without the line still
        // fails the test.
        TestGame.RunUntil(host, () => log.Contains("Umeng.GA.FailLevel(Level_1)"), 30f);
        Assert.Contains("Umeng.GA.FailLevel(Level_1)", log);

        Board.Place(host, "t0", 4);
        TestGame.RunUntil(host, () => log.Contains("Umeng.GA.FinishLevel(Level_1)"), 60f);
        Assert.Contains("Umeng.GA.FinishLevel(Level_1)", log);
        TestGame.RunUntil(host, () => log.Contains("Umeng.GA.SetUserLevel(2)"), 10f);
        Assert.Contains("Umeng.GA.SetUserLevel(2)", log);

        host.Execute("click AttackX2_WatchAd");
        Assert.Contains("Umeng.Analytics.Event(ads_click, AttackX2)", log);
    }
}

public class SmallComponentTests
{
    /// <summary>
    /// Start-up components apply their settings: saved audio state 2 gives volume 0, and a later
    /// plain start gives 1 again.
    /// </summary>
    [Fact]
    public void StartUpComponents()
    {
        GameHost host = TestGame.StartPlaying(1, () => SaveData.AUDIO_STATE.VALUE = 2);
        Assert.Equal(0f, AudioListener.volume);
        Assert.False(Camera.main.GetComponent<AmplifyColorEffect>().enabled);
        Assert.Null(GameObject.Find("DonkeyFacePreview"));
        Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation("MissionCompleted"), GameObject.Find("SuperText").GetComponent<SuperTextMesh>().text);
        RectTransform note = (RectTransform)GameObject.Find("Notification").transform;
        // Zero offsets mean the notification fills its anchors: with the stub's pivot fixed at
        // 0.5, offsetMin is anchoredPosition minus half of sizeDelta and offsetMax is
        // anchoredPosition plus half, so both are zero only when both of those are zero.
        Assert.Equal(Vector2.zero, note.offsetMin);
        Assert.Equal(Vector2.zero, note.offsetMax);

        TestGame.StartPlaying();
        Assert.Equal(1f, AudioListener.volume);
    }

    /// <summary>
    /// Covers console toggles for the FPS display, the portal and lightning effects, the frame-rate
    /// cap, and enemy life bars that follow their enemies.
    /// </summary>
    [Fact]
    public void FpsEffectsAndLifeBars()
    {
        GameHost host = TestGame.StartPlaying();
        // Frame rate is set to -1 first, so the 60 read later must have been set during the run.
        Application.targetFrameRate = -1;
        host.Execute("console FPS开关： true");
        Assert.True(GameObject.FindGameObjectWithTag("UICamera").GetComponent<ShowFPS_OnGUI>().enabled);
        host.Execute("console 特效：传送门 true");
        host.Execute("console 特效：闪电 true");
        Light flash = GameObject.Find("Flash").GetComponent<Light>();
        float intensity = flash.intensity;
        host.Run(0.1f);
        // The flash must fade: after 0.1 seconds its intensity lies between 0.01 and 60% of the
        // start, and 0.2 seconds later the Flash object is gone.
        Assert.InRange(flash.intensity, 0.01f, intensity * 0.6f);
        host.Run(0.2f);
        Assert.Null(GameObject.Find("Flash"));

        host.Run(1.75f);
        Assert.Equal(60, Application.targetFrameRate);
        // The private m_FPS field, read by reflection, is expected within one of 60.
        Assert.InRange(TestGame.Field<float>(GameObject.FindGameObjectWithTag("UICamera").GetComponent<ShowFPS_OnGUI>(), "m_FPS"), 59f, 61f);
        // About 185 degrees round the y axis: facing back.
        Assert.InRange((VideoEffectManager.Instance.portal.transform.rotation * Vector3.forward).z, -1.01f, -0.94f);

        // The first bar with an enemy to follow is watched for one second: its local x must move
        // in the same direction as the enemy's world x, e.g. enemy x going from 2 to 3 requires
        // the bar's x to grow.
        EnemyLifeBar bar = UnityEngine.Object.FindObjectsOfType<EnemyLifeBar>().First(b => b.followObject != null);
        float x = bar.transform.localPosition.x, enemyX = bar.followObject.transform.position.x;
        host.Run(1f);
        Assert.Equal(Math.Sign(bar.followObject.transform.position.x - enemyX), Math.Sign(bar.transform.localPosition.x - x));
        Assert.NotEqual(x, bar.transform.localPosition.x);
    }
}

public class RemoteSettingsTests
{
    /// <summary>
    /// The update at start fails and logs two lines; 58.5 more seconds add none, and the next
    /// second passes the 60-second mark, so the retry adds two more for four in all.
    /// </summary>
    [Fact]
    public void StartUpdateFailsAndRetriesEverySixtySeconds()
    {
        List<string> log = TestGame.CaptureLog();
        GameHost host = TestGame.StartPlaying(seconds: 1f);
        Assert.Equal(new[] { "DLAC +++++ RemoteSettings Was Updated From Server: False",
            "DLAC +++++ RemoteSettings Updated, Next Update Interval: 60 Seconds." }, log.Where(l => l.Contains("RemoteSettings")));
        host.Run(58.5f);
        Assert.Equal(2, log.Count(l => l.StartsWith("DLAC +++++ RemoteSettings")));
        host.Run(1f);
        Assert.Equal(4, log.Count(l => l.StartsWith("DLAC +++++ RemoteSettings")));
    }
}
