/*
 * Thin wrappers over Unity's Social API. Connect starts sign-in and reports the outcome through
 * OnConnectResult, and the UI and achievement calls check IsConnected first, so for a signed-out
 * player they silently do nothing.
 */
using System;
using UnityEngine;

namespace DalriVex.Center
{
    /// <summary>
    /// Store game services (Google Play Games) through Social: sign-in, achievements and
    /// leaderboards. Nothing is reported while the player is not signed in.
    /// </summary>
    public static class SGStoreGameServices
    {
        /// <summary>
        /// Raised from the authentication callback with true or false; it is only invoked when a
        /// handler is attached.
        /// </summary>
        public static event Action<bool> OnConnectResult;

        public static bool IsConnected
        {
            get { return Social.localUser.authenticated; }
        }

        public static void Connect()
        {
            Social.localUser.Authenticate(success =>
            {
                Debug.Log("Game services sign-in: " + success);
                if (OnConnectResult != null)
                {
                    OnConnectResult(success);
                }
            });
        }

        public static void ShowAchievements()
        {
            if (IsConnected)
            {
                Social.ShowAchievementsUI();
            }
        }

        public static void ShowLeaderboards()
        {
            if (IsConnected)
            {
                Social.ShowLeaderboardUI();
            }
        }

        public static void UnlockAchievement(string id)
        {
            if (IsConnected)
            {
                // A progress value of 100.0 reports the achievement as fully completed; the result
                // is only logged and is never retried.
                Social.ReportProgress(id, 100.0, success => Debug.Log("Achievement " + id + ": " + success));
            }
        }
    }
}
