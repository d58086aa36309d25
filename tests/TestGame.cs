// Starts the game in-process as the host does, each time with its own save file and with the
// game's static state as a fresh process has it.
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    /// <summary>
    /// A new game on an empty save. prepare runs on that save before the start, to set up a
    /// returning player (e.g. the tutorial done: SaveData.TUTORIAL_PHASE.VALUE = 2000).
    /// </summary>
    public static GameHost Start(Action prepare = null, float seconds = 4f)
    {
        return Start(NewPrefs(), prepare, seconds);
    }

    /// <summary>A start on the given save file (a second start of the same player).</summary>
    public static GameHost Start(string prefs, Action prepare, float seconds)
    {
        // The last game is torn down first: its OnDestroy calls set statics of their own.
        EngineLoop.Reset();
        ResetStatics();
        if (prepare != null)
        {
            PlayerPrefs.FilePath = prefs;
            prepare();
            PlayerPrefs.Save();
        }
        GameHost host = new GameHost(prefs);
        host.Run(seconds);
        return host;
    }

    /// <summary>A returning player past the tutorial, at the given mission level.</summary>
    public static GameHost StartPlaying(int missionLevel = 1, Action prepare = null, float seconds = 4f)
    {
        return Start(() =>
        {
            SaveData.TUTORIAL_PHASE.VALUE = 2000;
            SaveData.MISSION_LEVEL.VALUE = missionLevel;
            if (prepare != null) prepare();
        }, seconds);
    }

    static void ResetStatics()
    {
        Set(typeof(GameSettings), "pause_counter", 0);
        Set(typeof(GameSettings), "game_paused_ui", false);
        GameSettings.OLD_TIME_SCALE = 1f;
        GameSettings.baseTimeScale = 1f;
        Set(typeof(DLFramework.UICards), "cardsList", null);
        Set(typeof(TTAdController), "_destroyed", false);
        foreach (Type t in typeof(TTAdController).Assembly.GetTypes())
            if (t.Namespace == "brivario.plugin.toutiao" && t.GetField("isInited", BindingFlags.Static | BindingFlags.NonPublic) != null)
                Set(t, "isInited", false);
        var loaded = typeof(com.brivario.sdk.TTAdBridge).GetField("loaded", BindingFlags.Static | BindingFlags.NonPublic);
        ((System.Collections.IDictionary)loaded.GetValue(null)).Clear();
    }

    static void Set(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
    }

    public static string NewPrefs()
    {
        return Path.Combine(Path.GetTempPath(), "cube-test-" + Guid.NewGuid().ToString("N") + ".json");
    }

    public static bool Shown(string element)
    {
        return UnityEngine.Object.FindObjectsOfType<DoozyUI.UIElement>().Any(e => e.elementName == element && e.isVisible);
    }

    public static void RunUntil(GameHost host, Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += GameHost.FrameTime)
            host.Frame();
    }

    public static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    public static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>Collects the game's log while the test runs.</summary>
    public static List<string> CaptureLog()
    {
        List<string> log = new List<string>();
        Application.logMessageReceived -= capture;
        capture = (condition, stack, type) => log.Add(condition);
        Application.logMessageReceived += capture;
        return log;
    }

    static Application.LogCallback capture;
}
