// Stand-in for Unity's UnityEngine.Social: nobody is signed in unless a test sets TestSignIn;
// reports answer false until then, and the platform screens show nothing.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static readonly LocalUser user = new LocalUser();

        // Test hook: while true, Authenticate signs in and reports succeed.
        public static bool TestSignIn { get; set; }

        public static ILocalUser localUser
        {
            get { return user; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Answer(callback);
        }

        public static void ShowAchievementsUI()
        {
        }

        public static void ShowLeaderboardUI()
        {
        }

        private static void Answer(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(TestSignIn && user.authenticated);
            }
        }

        private class LocalUser : ILocalUser
        {
            public string id
            {
                get { return authenticated ? "test-user" : "0"; }
            }

            public string userName
            {
                get { return authenticated ? "TestUser" : string.Empty; }
            }

            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = TestSignIn;
                if (callback != null)
                {
                    callback(authenticated);
                }
            }
        }
    }
}
