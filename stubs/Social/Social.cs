// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms) behind Game Center and Google Play games: never signed in, unless a test's own call (SignIn) signs a player in; it keeps the achievement progress a signed-in player reports.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get { return signedInId != null; } }
            public string id { get { return signedInId ?? string.Empty; } }
            public string userName { get { return signedInName ?? string.Empty; } }

            /// <summary>Succeeds only while a player is signed in; the service asks no one here.</summary>
            public void Authenticate(Action<bool> callback)
            {
                if (callback != null)
                    callback(authenticated);
            }
        }

        static readonly ILocalUser user = new LocalUser();
        static string signedInId;
        static string signedInName;
        static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>
        /// Test-only: signs a player in to the service, as the platform's own app would. Nothing in
        /// src/ or host/ calls it.
        /// </summary>
        public static void SignIn(string id, string userName)
        {
            signedInId = id;
            signedInName = userName;
        }

        /// <summary>The last progress each achievement received from the signed-in player.</summary>
        public static IDictionary<string, double> Achievements
        {
            get { return achievements; }
        }

        /// <summary>How often the leaderboards were shown to the signed-in player.</summary>
        public static int LeaderboardsShown { get; private set; }

        /// <summary>Only a signed-in player can report a score.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null)
                callback(user.authenticated);
        }

        /// <summary>Only a signed-in player can report; the service keeps the progress.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (user.authenticated)
                achievements[achievementID] = progress;
            if (callback != null)
                callback(user.authenticated);
        }

        public static void ShowAchievementsUI()
        {
            if (!user.authenticated)
                return;
            Debug.Log("Social: achievements shown to " + signedInName);
        }

        public static void ShowLeaderboardUI()
        {
            if (!user.authenticated)
                return;
            LeaderboardsShown++;
            Debug.Log("Social: leaderboards shown to " + signedInName);
        }
    }
}
