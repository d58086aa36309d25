using System;

namespace brivario.achievement
{
    /// <summary>
    /// One achievement row of Data/Achievements.json.
    /// </summary>
    [Serializable]
    public class AchievementDef
    {
        public int id;
        // The count it follows: a GAME_SIGNAL name ("mergecube", "watch-ad", ...) or a KILL_EVENT
        // kind ("monster", "elite", "boss").
        public string eventName;
        public long progress;           // target of the first phase
        public int progressStepGrow;    // > 0: target grows by this step each phase
        public float progressGrow;      // otherwise: target grows by this factor each phase
        public int maxPhase;            // 0: no last phase
        public int goldAward;
        public int gemAward;
    }
}
