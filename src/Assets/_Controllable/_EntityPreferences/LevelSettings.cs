/*
 * Serializable tuning values for experience rewards and leveling; the static currentInstance is
 * what Level.Settings returns, so it must be assigned before any Level's experience changes.
 */
using UnityEngine;

namespace Assets._Controllable._EntityPreferences
{
    [System.Serializable]
    public class LevelSettings
    {
        public static LevelSettings currentInstance;

        public int perPlayerLevelKillExp;
        public int perPlayerBaseKillExp;

        public int perPlayerLevelAssistExp;
        public int perPlayerBaseAssistExp;

        public int finishKillingSpree;
        public int per2ndKill;
        public int per3rdKill;
        public int perDoubleKill;
        public int perTripleKill;

        public int perFirstBlood;

        public int perLowerLevel;
        public int perUpperLevel;

        public int bonusExpForMinionFromConquest;

        public int expForSteal;
        public int expForStealForThief;

        public int expPerSecond;
        /// <summary>
        /// Level uses this as the growth of each level's experience step and maxLevel as the level
        /// cap.
        /// </summary>
        public int increaseExpPerLevel = 90;
        public int maxLevel = 13;
        public int startLevel = 1;
    }
}
