/*
 * These tests cover achievement targets read from a saved phase, DLUtils number and time
 * formatting, random arrays and ballistic velocity, parsing of ad bridge JSON and listener
 * dispatch, nested pause counting, and the password confirm dialog. Some tests start a game, and
 * others call static helpers directly or set private statics through reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using brivario.achievement;
using brivario.plugin.toutiao;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulesAchievementTests
{
    // Rows of Data/Achievements.json: 1 grows x2 with no last phase, 2 grows x2 up to 5,
    // 3 grows by step 2 up to 10, 6 has a single phase.
    [Theory]
    [InlineData(1, 1, 100L, false)]
    [InlineData(1, 4, 800L, false)]
    [InlineData(2, 4, 80L, false)]
    [InlineData(2, 5, 160L, true)]
    [InlineData(3, 1, 2L, false)]
    [InlineData(3, 10, 20L, true)]
    [InlineData(6, 9, 3L, true)]
    public void Targets(int id, int phase, long target, bool last)
    {
        // The phase is written to the save, under "exach_phase_" plus the id, in the start-up
        // callback, so the achievement already holds that phase when it is read.
        TestGame.StartPlaying(1, () => SaveData.SetInt("exach_phase_" + id, phase));
        Achievement a = AchievementController.Instance.Achievements.Single(x => x.acDef.id == id);
        Assert.Equal(target, a.GetMaxProgress());
        Assert.Equal(last, a.IsMaxLevel());
    }
}

public class RulesDLUtilsTests
{
    /// <summary>
    /// Each suffix step is a factor of 1000, and up to digits decimals are kept with trailing zeros
    /// dropped: 1234567 gives "1.23m" and 1.5e9 gives "1.5b".
    /// </summary>
    [Theory]
    [InlineData(999.0, 2, "999")]
    [InlineData(1000.0, 2, "1k")]
    [InlineData(1234567.0, 2, "1.23m")]
    [InlineData(1.5e9, 2, "1.5b")]
    [InlineData(1e12, 2, "1t")]
    [InlineData(3e15, 2, "3q")]
    [InlineData(4e18, 2, "4s")]
    public void ConvertIntToString(double value, int digits, string text)
    {
        // The culture is set so the decimal separator is a period on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal(text, DLUtils.ConvertIntToString(value, digits));
    }

    /// <summary>
    /// MM_SS never rolls into hours (3725 s gives 62:05), and HH_MM_SS never rolls into days (90061
    /// s gives 25:01:01).
    /// </summary>
    [Theory]
    [InlineData(0, "00:00", "00:00:00")]
    [InlineData(605, "10:05", "00:10:05")]
    [InlineData(3725, "62:05", "01:02:05")]
    [InlineData(90061, "1501:01", "25:01:01")]
    public void FormatTime(int seconds, string mmss, string hhmmss)
    {
        Assert.Equal(mmss, DLUtils.FormatTime_MM_SS(seconds));
        Assert.Equal(hhmmss, DLUtils.FormatTime_HH_MM_SS(seconds));
    }

    /// <summary>
    /// Assert.InRange includes both ends, so the case of 3 values in 10..12 must use all three, as
    /// must 5 values in 1..5.
    /// </summary>
    [Theory]
    [InlineData(5, 1, 5)]
    [InlineData(3, 10, 12)]
    [InlineData(4, 0, 100)]
    public void RandomArrayHasDistinctValuesInRange(int count, int min, int max)
    {
        for (int i = 0; i < 50; i++)
        {
            int[] values = DLUtils.GetRandomArray(count, min, max);
            Assert.Equal(count, values.Distinct().Count());
            Assert.All(values, v => Assert.InRange(v, min, max));
        }
    }

    // The arc comes back down to the target's height rangeOffset past the target along the shot.
    [Theory]
    [InlineData(0f, 0f, 0f, 5f, 2f, 0f, 0f, 0f)]
    [InlineData(1f, 3f, 2f, -4f, 0f, 6f, 2f, 0f)]
    [InlineData(0f, 0f, 0f, 3f, 0f, 4f, 1f, 0.11f)]
    [InlineData(0f, 5f, 0f, 2f, 0f, 0f, 0f, 0f)]
    public void ShotLandsOnTarget(float sx, float sy, float sz, float fx, float fy, float fz, float heightOffset, float rangeOffset)
    {
        Vector3 s = new Vector3(sx, sy, sz), f = new Vector3(fx, fy, fz);
        Vector3 v = DLUtils.FindInitialVelocity(s, f, heightOffset, rangeOffset);
        double g = Physics.gravity.y;
        // This is the later root of s.y + v.y·t + g·t²/2 = f.y. Since g is negative, the minus
        // branch gives the positive landing time, and Math.Max keeps rounding from producing the
        // root of a negative number.
        double t = (-v.y - Math.Sqrt(Math.Max(0, (double)v.y * v.y - 2 * g * (s.y - f.y)))) / g;
        // Only the horizontal direction counts, so y is zeroed before normalizing.
        Vector3 dir = new Vector3(f.x - s.x, 0, f.z - s.z).normalized;
        Assert.Equal(f.x + dir.x * rangeOffset, s.x + v.x * t, 3);
        Assert.Equal(f.z + dir.z * rangeOffset, s.z + v.z * t, 3);
        // The apex lies v.y²/(-2g) above the start and must equal the higher of target plus
        // heightOffset and the start height. When the start is at 5 and the target at 0, v.y must
        // be 0.
        Assert.Equal(Math.Max(f.y + heightOffset, s.y), s.y + v.y * v.y / (-2 * g), 3);
    }

    // Start and target at one height with no height offset: no flight time, so no speed rather than infinity.
    [Fact]
    public void FlatShotHasNoFlightAndNoSpeed()
    {
        // The call uses the default offsets with both points at height 0.
        Assert.Equal(Vector3.zero, DLUtils.FindInitialVelocity(Vector3.zero, new Vector3(5f, 0f, 0f)));
    }
}

public class RulesAdBridgeTests
{
    /// <summary>
    /// Null and empty input give null. Absent fields keep their defaults, 0 and null, and a null
    /// string concatenates as empty, which is why "{status:200}" gives "200 0  ".
    /// </summary>
    [Theory]
    [InlineData(null, null)]
    [InlineData("", null)]
    [InlineData("{\"status\":404,\"errCode\":7,\"errMsg\":\"no ad\"}", "404 7 no ad ")]
    [InlineData("{\"status\":200}", "200 0  ")]
    public void BridgeResultParsing(string json, string fields)
    {
        BridgeResult r = BridgeResult.FromJson(json);
        Assert.Equal(fields, r == null ? null : r.status + " " + r.errCode + " " + r.errMsg + " " + r.excMsg);
    }

    // Events from the bridge reach each registered listener once, parsed; absent keys stay default.
    [Fact]
    public void EventsReachListenersParsed()
    {
        TestGame.StartPlaying();
        List<TTAdEvent> heard = new List<TTAdEvent>();
        // The same delegate instance is registered twice, and Assert.Single proves it is called
        // only once.
        TTAdController.OnAdEvent listener = heard.Add;
        TTAdController.Instance.RegisterListener(listener);
        TTAdController.Instance.RegisterListener(listener);
        // The JSON has no adCodeId or adTag, so those stay null.
        TTAdController.Instance.OnAdPlayEvent("{\"listener\":\"L\",\"funcName\":\"onError\",\"errCode\":5,\"usrData\":\"tag\"}");
        TTAdEvent e = Assert.Single(heard);
        Assert.Equal(new object[] { "L", "onError", 5, "tag", null, null }, new object[] { e.listener, e.funcName, e.errCode, e.usrData, e.adCodeId, e.adTag });
        // Once the listener is removed, a load event adds nothing to heard.
        TTAdController.Instance.RemoveListener(listener);
        TTAdController.Instance.OnAdLoadEvent("{\"listener\":\"L\"}");
        Assert.Single(heard);
        Assert.Null(TTAdEvent.FromJson(""));
    }
}

public class RulesPauseCounterTests
{
    // Nested pauses restore the speed of the first one; unpauses beyond the pauses are clamped.
    [Theory]
    [InlineData("P P U", 0f)]
    [InlineData("P P U U", 1.6f)]
    [InlineData("U P P U", 0f)]
    [InlineData("U U P U", 1.6f)]
    public void PausesNest(string steps, float timeScale)
    {
        RulesKit.FreshSave();
        // These private statics survive between tests, so the pause counter and the flag are reset
        // before each case.
        typeof(GameSettings).GetField("pause_counter", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
        typeof(GameSettings).GetField("game_paused_ui", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        Time.timeScale = 1.6f;
        // P sets GAME_PAUSED_UI to true and U sets it to false. In "U U P U" the extra unpauses
        // are clamped, so one pause and one unpause restore 1.6; in "U P P U" one pause is still
        // open, so the scale stays 0.
        foreach (string s in steps.Split(' '))
            GameSettings.GAME_PAUSED_UI = s == "P";
        Assert.Equal(timeScale, Time.timeScale);
    }
}

public class RulesPasswordTipTests
{
    // Cancel closes without the callback; closing forgets the password; reopening does not stack handlers.
    [Fact]
    public void CancelForgetsAndHandlersDoNotStack()
    {
        GameHost host = TestGame.StartPlaying();
        PasswordConfirmTip tip = GameObject.Find("MasterCanvas").GetComponentsInChildren<PasswordConfirmTip>(true)[0];
        int first = 0, second = 0;
        // The two counters show which callback ran: the one from the cancelled dialog or the one
        // from the second opening.
        tip.Initializ("1234", () => first++);
        Assert.Equal("clicked Password_Cancel", host.Click("Password_Cancel"));
        Assert.False(tip.gameObject.activeInHierarchy);
        tip.Initializ("1234", () => second++);
        host.Execute("type Password_Input 1234");
        host.Click("Password_Confirm");
        // The cancelled first callback never ran, and the second ran exactly once.
        Assert.Equal((0, 1), (first, second));
        Assert.False(tip.gameObject.activeInHierarchy);
        // The dialog is reopened without Initializ, so confirming shows the wrong-password text
        // and the callback count stays at 1.
        tip.gameObject.SetActive(true);
        host.Click("Password_Confirm");
        Assert.Equal("Password is wrong.", GameObject.Find("Password_Tip").GetComponent<Text>().text);
        Assert.Equal(1, second);
    }
}
