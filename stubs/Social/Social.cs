// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms) behind Game Center and Google Play games: never signed in.
using System;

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
            public bool authenticated { get { return false; } }
            public string id { get { return string.Empty; } }
            public string userName { get { return string.Empty; } }

            public void Authenticate(Action<bool> callback)
            {
                // No sign-in service here: every attempt fails.
                if (callback != null)
                    callback(false);
            }
        }

        static readonly ILocalUser user = new LocalUser();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>Only a signed-in user can report; here the report always fails.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public static void ShowAchievementsUI()
        {
        }

        public static void ShowLeaderboardUI()
        {
        }
    }
}
