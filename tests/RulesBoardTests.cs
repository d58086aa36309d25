/*
 * These tests check what a drag between board cells does, and how the ad manager's boost timers
 * and UFO wait count down. Every test starts a game through TestGame.StartPlaying. Drop builds the
 * cells from a text spec, sets the CubeManager switches from one flag word, drags, runs game time,
 * and then compares each named cell on the live board and in the saved container data. The ad
 * tests call the private AdsTimeSub through RulesKit.Call, one call per tick, and then read save
 * values or private fields.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesDropCubeTests
{
    /// <summary>
    /// Writes a live cell in the notation of the expected strings: "-" for no cube, otherwise the
    /// colour string followed by the cube level.
    /// </summary>
    static string Text(CubeContainer cell)
    {
        return cell.Cube == null ? "-" : CubeSetting.StringFromColorType(cell.Cube.ColorType) + cell.Cube.CubeLevel;
    }

    /// <summary>
    /// Reads the saved copy of a cell. A leading 't' selects turret data and any other letter
    /// selects merge data, and the digits after it give the index, so "t0" loads TURRET slot 0. A
    /// null tuple becomes "-".
    /// </summary>
    static string Saved(string cell)
    {
        var type = cell[0] == 't' ? SaveData.CONTAINER_DATA_TYPE.TURRET : SaveData.CONTAINER_DATA_TYPE.MERGE;
        var saved = SaveData.CONTAINER_CUBE_DATA_LOAD(type, int.Parse(cell.Substring(1)));
        return saved == null ? "-" : CubeSetting.StringFromColorType(saved.Item1) + saved.Item2;
    }

    // Cells as "m0=yellow2 t0=red4"; the drop's result is read from the cells and from the save.
    [Theory]
    [InlineData("m0=yellow1 m1=yellow2 m2=yellow3 m3=red1", "", "m0 ashcan", "m0=-")]
    [InlineData("m0=yellow1 m1=yellow2 m2=yellow3 m3=red1", "selling-off", "m0 ashcan", "m0=yellow1")]
    [InlineData("m0=yellow1 m1=yellow2 m2=yellow3 m3=red1", "cube-selling-off", "m0 ashcan", "m0=yellow1")]
    [InlineData("t0=yellow4", "turret-to-cube-off", "t0 m0", "t0=yellow4 m0=-")]
    [InlineData("m0=yellow2", "turret-build-off", "m0 t0", "m0=yellow2 t0=-")]
    [InlineData("m0=yellow2 m1=yellow2", "", "m0 m1", "m0=- m1=yellow3")]
    [InlineData("m0=yellow2 m1=yellow3", "", "m0 m1", "m0=yellow3 m1=yellow2")]
    [InlineData("m0=yellow2 m1=red2", "", "m0 m1", "m0=red2 m1=yellow2")]
    [InlineData("m0=yellow2 t0=red4", "", "m0 t0", "m0=red4 t0=yellow2")]
    [InlineData("m0=yellow2", "", "m0 m2", "m0=- m2=yellow2")]
    [InlineData("m0=yellow2 m1=yellow2", "lock-m1", "m0 m1", "m0=yellow2 m1=yellow2")]
    public void Drop(string cubes, string flags, string drag, string expected)
    {
        GameHost host = TestGame.StartPlaying();
        CubeManager cm = GameManager.Instance.CubeManager;
        // Each space-separated entry has the form "cell=colourLevel".
        foreach (string c in cubes.Split(' '))
        {
            string[] kv = c.Split('=');
            // The trailing digits are stripped to get the colour, so "yellow12" gives "yellow" and
            // the level is the rest, 12. Enum.Parse is case-sensitive, so the colour must match
            // the enum member's spelling.
            string colour = kv[1].TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            var type = (CubeSetting.ColorType)System.Enum.Parse(typeof(CubeSetting.ColorType), colour);
            cm.AddCube(int.Parse(kv[1].Substring(colour.Length)), true, type, host.Cell(kv[0]));
        }
        // Each switch stays on unless the flag word names it as off, so an empty flag word leaves
        // all four on and a case turns off at most one.
        cm.EnableSelling = flags != "selling-off";
        cm.EnableCubeSelling = flags != "cube-selling-off";
        cm.EnableTurretToCube = flags != "turret-to-cube-off";
        cm.EnableTurretBuild = flags != "turret-build-off";
        // This assumes m1 holds a cube; otherwise .Cube is null and the test throws.
        if (flags == "lock-m1") host.Cell("m1").Cube.Locked = true;
        host.Run(0.5f);
        // The first name is the drag's source cell and the second is its target.
        string[] d = drag.Split(' ');
        host.Drag(host.Cell(d[0]), host.Cell(d[1]));
        // All checks read state only after this further 1.5 seconds of game time.
        host.Run(1.5f);
        // Only the cells named in expected are checked, and the live cell and the save must both
        // give the same text, so "-" means empty in both.
        foreach (string e in expected.Split(' '))
        {
            string[] kv = e.Split('=');
            Assert.Equal(kv[1], Text(host.Cell(kv[0])));
            Assert.Equal(kv[1], Saved(kv[0]));
        }
    }
}

public class RulesAdsTimerTests
{
    /// <summary>
    /// Each call is one tick of the countdown: a running boost set to 10 reads 9 afterwards.
    /// </summary>
    static void Tick()
    {
        RulesKit.Call(AdsManager.Instance, "AdsTimeSub");
    }

    // Speed and auto-merge count down only while switched on, attack and coin always; the unlock
    // flags follow; a premium user keeps all but the speed boost; nothing moves while paused.
    [Theory]
    [InlineData("speed", false, false, 1f, 10, true)]
    [InlineData("speed", true, false, 1f, 9, true)]
    [InlineData("speed", true, true, 1f, 9, true)]
    [InlineData("automerge", false, false, 1f, 10, true)]
    [InlineData("automerge", true, false, 1f, 9, true)]
    [InlineData("automerge", true, true, 1f, 10, false)]
    [InlineData("attack", false, false, 1f, 9, true)]
    [InlineData("attack", false, true, 1f, 10, false)]
    [InlineData("coin", false, false, 1f, 9, true)]
    [InlineData("speed", true, false, 0.05f, 10, false)]
    public void BoostCountdown(string boost, bool switchOn, bool premium, float timeScale, int left, bool unlocked)
    {
        TestGame.StartPlaying();
        // Any boost name other than speed, automerge or attack falls through to the coin values.
        SaveValue<int> time = boost == "speed" ? SaveData.ADS_DOUBLE_GAME_SPEED_TIME : boost == "automerge" ? SaveData.ADS_AUTO_MERGE_TIME
            : boost == "attack" ? SaveData.ADS_DOUBLE_ATTACK_TIME : SaveData.ADS_DOUBLE_COIN_TIME;
        SaveValue<bool> flag = boost == "speed" ? SaveData.DOUBLE_GAME_SPEED_UNLOCKED : boost == "automerge" ? SaveData.AUTO_MERGE_SWITCH_UNLOCKED
            : boost == "attack" ? SaveData.ADS_DOUBLE_ATTACK : SaveData.ADS_DOUBLE_COIN;
        // Only speed and automerge have a switch, so switchOn has no effect for attack and coin.
        if (boost == "speed") SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE = switchOn;
        if (boost == "automerge") SaveData.AUTO_MERGE_SWITCH.VALUE = switchOn;
        SaveData.IS_PREMIUM_USER.VALUE = premium;
        // Every case starts from 10, so an expected 9 means one decrement and 10 means the timer
        // did not move.
        time.VALUE = 10;
        Time.timeScale = timeScale;
        Tick();
        Assert.Equal(left, time.VALUE);
        Assert.Equal(unlocked, flag.VALUE);
    }

    [Fact]
    public void ExpiredBoostsLoseTheirFlags()
    {
        TestGame.StartPlaying();
        SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE = 1;
        SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE = 1;
        SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE = true;
        // At 1 the first tick still leaves both flags set; the second tick brings the time to 0
        // and clears them.
        Tick();
        Assert.True(SaveData.ADS_DOUBLE_ATTACK.VALUE);
        Assert.True(SaveData.DOUBLE_GAME_SPEED_UNLOCKED.VALUE);
        Tick();
        Assert.Equal(0, SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE);
        Assert.False(SaveData.ADS_DOUBLE_ATTACK.VALUE);
        Assert.False(SaveData.DOUBLE_GAME_SPEED_UNLOCKED.VALUE);
    }

    // The wait is interval-10..interval+19 ticks; a free UFO halves it, else losses divide it (factor
    // at least 0.3); never below 10.
    [Theory]
    [InlineData(401, false, 0, 391, 420)]
    [InlineData(401, true, 5, 195, 210)]
    [InlineData(401, false, 2, 195, 210)]
    [InlineData(401, false, 4, 117, 126)]
    [InlineData(10, false, 10, 10, 10)]
    [InlineData(10, true, 0, 10, 14)]
    public void UfoWait(int interval, bool free, int losses, int min, int max)
    {
        TestGame.StartPlaying();
        AdsManager ads = AdsManager.Instance;
        ads.ufo_ad_interval = interval;
        SaveData.LOST_COUNT_FOR_UFO.VALUE = losses;
        // This takes 1000 samples. Each one resets nextUFOTime to 0 and sets freeUFO before a
        // single tick, then reads the new wait. The minimum and maximum must land exactly on the
        // bounds. For example, with interval 401 and 4 losses, 1/4 is raised to 0.3, so 391 and
        // 420 become 117 and 126.
        var waits = Enumerable.Range(0, 1000).Select(_ =>
        {
            TestGame.SetField(ads, "nextUFOTime", 0);
            TestGame.SetField(ads, "freeUFO", free);
            Tick();
            return TestGame.Field<int>(ads, "nextUFOTime");
        }).ToList();
        Assert.Equal(min, waits.Min());
        Assert.Equal(max, waits.Max());
    }
}
