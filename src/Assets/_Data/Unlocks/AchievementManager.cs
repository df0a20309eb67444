using UnityEngine;

namespace Assets._Data.Unlocks
{
    /// <summary>
    /// Counts the player's progress toward each achievement, kept in the player prefs under
    /// "Achievement_" + id.
    /// </summary>
    public class AchievementManager : Singleton<AchievementManager>
    {
        private const string KeyPrefix = "Achievement_";

        public void AddProgressToAchievement(string achievementId, int progress)
        {
            string key = KeyPrefix + achievementId;
            PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + progress);
            PlayerPrefs.Save();
        }
    }
}
