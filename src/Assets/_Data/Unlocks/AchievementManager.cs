using UnityEngine;

namespace Assets._Data.Unlocks
{
    /// <summary>
    /// Counts the player's progress toward each achievement, kept in the player prefs under
    /// "Achievement_" + id, and reports it to the sign-in service when the player is signed in.
    /// </summary>
    public class AchievementManager : Singleton<AchievementManager>
    {
        private const string KeyPrefix = "Achievement_";

        public void AddProgressToAchievement(string achievementId, int progress)
        {
            string key = KeyPrefix + achievementId;
            int steps = PlayerPrefs.GetInt(key, 0) + progress;
            PlayerPrefs.SetInt(key, steps);
            PlayerPrefs.Save();
            PersistentSingleton<SocialManager>.instance.ReportProgress(achievementId, steps);
        }
    }
}
