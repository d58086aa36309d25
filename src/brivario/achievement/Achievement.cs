/*
 * Holds a player's progress, phase and reward state for one achievement definition, and derives
 * the current target and rewards from that definition and the phase.
 */
using System;
using System.Runtime.CompilerServices;


namespace brivario.achievement
{
    public class Achievement
    {
        public const int STATE_REWARDED = 1; // stateBitFlag
        public const int STATE_ACCOMPLISHED = 2; // stateBitFlag
        public AchievementDef acDef;
        public long progressNum;
        public bool rewarded;
        public bool accomplished;
        public int phase;

        public int GetAwardGold()
        {
            return acDef.goldAward;
        }

        public int GetAwardGem()
        {
            return acDef.gemAward;
        }

        public long GetMaxProgress()
        {
            if (acDef.maxPhase == 1)
            { // 只有一级
                return acDef.progress;
            }
            if (acDef.progressStepGrow > 0)
            {// 进度步増 
                // Linear growth: progress 10, step 3 and phase 2 give a target of 10*3*2 = 60.
                return acDef.progress * acDef.progressStepGrow * phase;
            }
            else
            { // 进度指数扩大
                // Otherwise geometric: progress 10, growth 2 and phase 3 give 10*2^2 = 40, with
                // the double result truncated to long.
                return (long)(acDef.progress * System.Math.Pow(acDef.progressGrow, phase - 1));
            }
        }

        /// <summary>
        /// reach the last level
        /// </summary>
        public bool IsMaxLevel()
        {
            if (acDef.maxPhase == 0) return false; // forever
            return phase >= acDef.maxPhase;
        }
    }
}
