// Stand-in for the Facebook SDK's Facebook.Unity.FB: not signed in unless a test sets TestUserId before logging in.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        // Test hook: when TestUserId is set, LogInWithReadPermissions succeeds as that user.
        public static string TestUserId;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Calls onInitComplete at once and never calls onHideUnity, which the SDK calls when its
        /// dialogs hide or show the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// Empty here, while the SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp()
        {
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var result = new FacebookResult();
            if (TestUserId != null)
            {
                AccessToken.CurrentAccessToken = new AccessToken("test-token", TestUserId);
                result.AccessToken = AccessToken.CurrentAccessToken;
            }
            else
            {
                result.Cancelled = true;
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        // Answers /me-style data for the signed-in user (no friends), or an error when signed out.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var result = new FacebookResult();
            if (IsLoggedIn)
            {
                result.ResultDictionary = new Dictionary<string, object>
                {
                    { "id", AccessToken.CurrentAccessToken.UserId },
                    { "name", "Test User" },
                    { "friends", new Dictionary<string, object> { { "data", new List<object>() } } }
                };
            }
            else
            {
                result.Error = "Not logged in";
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                var result = new FacebookResult { Cancelled = true, Error = "App invites are not available" };
                if (callback != null)
                {
                    callback(result);
                }
            }
        }
    }
}
