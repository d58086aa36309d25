using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using brivario.achievement;

/// <summary>
/// Follows the counts the game sends (GAME_SIGNAL and KILL_EVENT) and raises the progress of the
/// achievements that count them. Progress, phase and state are saved per achievement id.
/// </summary>
public class AchievementController : DLSingleton<AchievementController>
{
    [Serializable]
    class AchievementTable
    {
        public AchievementDef[] achievements;
    }

    /// <summary>
    /// The rows, beside the game assembly.
    /// </summary>
    const string DATA_PATH = "Data/Achievements.json";

    List<Achievement> achievements = new List<Achievement>();
    bool listening = false;

    public List<Achievement> Achievements { get { return achievements; } }

    /// <summary>
    /// Builds the achievements from the rows and the save; calling it again rebuilds them.
    /// </summary>
    public void InitAchievements()
    {
        string path = Path.Combine(Path.GetDirectoryName(typeof(AchievementController).Assembly.Location), DATA_PATH);
        AchievementTable table = JsonUtility.FromJson<AchievementTable>(File.ReadAllText(path));

        achievements = new List<Achievement>();
        foreach (AchievementDef def in table.achievements)
        {
            Achievement achievement = new Achievement();
            achievement.acDef = def;
            achievement.progressNum = SaveData.GetInt(ProgressKey(def), 0);
            achievement.phase = SaveData.GetInt(PhaseKey(def), 1);
            int state = SaveData.GetInt(StateKey(def), 0);
            achievement.rewarded = (state & Achievement.STATE_REWARDED) != 0;
            achievement.accomplished = (state & Achievement.STATE_ACCOMPLISHED) != 0;
            achievements.Add(achievement);
        }

        if (!listening)
        {
            listening = true;
            Messenger<string, int>.AddListener(DLEvents.GAME_SIGNAL, GameSignal_Listener);
            Messenger<string, int, int>.AddListener(DLEvents.KILL_EVENT, KillEvent_Listener);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (listening)
        {
            listening = false;
            Messenger<string, int>.RemoveListener(DLEvents.GAME_SIGNAL, GameSignal_Listener);
            Messenger<string, int, int>.RemoveListener(DLEvents.KILL_EVENT, KillEvent_Listener);
        }
    }

    void GameSignal_Listener(string signal, int count)
    {
        UpdateProgress(signal, count);
    }

    // kind: "monster", "elite" or "boss"; count: the total kills of that kind.
    void KillEvent_Listener(string kind, int count, int added)
    {
        UpdateProgress(kind, count);
    }

    /// <summary>
    /// The counts are totals, so they become the progress as they are.
    /// </summary>
    void UpdateProgress(string eventName, int count)
    {
        foreach (Achievement achievement in achievements)
        {
            if (achievement.acDef.eventName != eventName)
                continue;

            achievement.progressNum = count;
            if (!achievement.accomplished && achievement.progressNum >= achievement.GetMaxProgress())
            {
                achievement.accomplished = true;
            }
            Save(achievement);

            Messenger<Achievement>.Broadcast(DLEvents.ACHIEVEMENT_STATE, achievement);
        }
    }

    void Save(Achievement achievement)
    {
        AchievementDef def = achievement.acDef;
        int state = (achievement.rewarded ? Achievement.STATE_REWARDED : 0) | (achievement.accomplished ? Achievement.STATE_ACCOMPLISHED : 0);
        SaveData.SetInt(ProgressKey(def), (int)achievement.progressNum);
        SaveData.SetInt(PhaseKey(def), achievement.phase);
        SaveData.SetInt(StateKey(def), state);
    }

    static string ProgressKey(AchievementDef def) { return "exach_progress_" + def.id; }
    static string PhaseKey(AchievementDef def) { return "exach_phase_" + def.id; }
    static string StateKey(AchievementDef def) { return "exach_state_" + def.id; }
}
