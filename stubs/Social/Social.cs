// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: never signed in unless a test's own call or the host's sign-in setting signs in; no achievements.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
    }

    public interface IAchievementDescription
    {
        string id { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public string testId;     // set only by SetSignedInForTest
            public bool signedIn;
            public string id { get { return signedIn ? testId : string.Empty; } }
            public Texture2D image { get { return null; } }
            public bool authenticated { get { return signedIn; } }

            public void Authenticate(Action<bool> callback)
            {
                Authenticate((ok, error) => { if (callback != null) callback(ok); });
            }

            public void Authenticate(Action<bool, string> callback)
            {
                signedIn = testId != null;
                Debug.Log("[Social] Authenticate: " + (signedIn ? "signed in" : "not signed in"));
                if (callback != null) callback(signedIn, signedIn ? string.Empty : "Not signed in");
            }
        }

        static readonly LocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        /// <summary>Test or host setting only: signs the local user in with this id (now, and on later Authenticate calls). Null signs out for good.</summary>
        public static void SetSignedInForTest(string id)
        {
            user.testId = id;
            user.signedIn = id != null;
        }

        internal static void SignOut()
        {
            user.signedIn = false;
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("[Social] ReportProgress " + achievementID + " " + progress);
            // Nothing is recorded, and the callback gets true exactly when the user is signed in.
            if (callback != null) callback(user.signedIn);
        }

        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            if (callback != null) callback(new IAchievementDescription[0]);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (callback != null) callback(new IAchievement[0]);
        }

        public static void ShowAchievementsUI()
        {
            // Only logs a line; no interface is shown, unlike Unity.
            Debug.Log("[Social] ShowAchievementsUI");
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("[Social] ShowLeaderboardUI");
        }
    }
}
