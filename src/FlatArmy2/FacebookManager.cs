/*
 * Connects the game to the Facebook Unity SDK and passes the player's profile to the rest of the
 * game. Init starts the SDK, and InitCallback then runs LoginCallback. Login shows the
 * read-permission prompt only when no session exists. A successful login stores the token pair in
 * AuthInfo, logs an analytics event and asks the Graph API for name, friends and email.
 * FacebookCallback turns that reply into FbFriend entries and fills CharacterData.Instance. It
 * attaches the account on the backend and hands the friend list to WebClient, whose answer goes to
 * the chat. Listeners learn the login outcome through OnLoginResult.
 */
using System;
using System.Collections.Generic;
using DalriVex.Center;
using DalriVex.FlatArmy2.Character;
using Facebook.Unity;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class FbFriend
    {
        public FbFriend()
        {
        }

        public string Name { get; set; }

        public string Id { get; set; }
    }

    public class FacebookManager
    {
        /// <summary>
        /// Raised with true after a successful login and with false when the SDK reports no
        /// session, including a cancelled prompt.
        /// </summary>
        public static event Action<bool> OnLoginResult;

        public static bool IsLoggedIn
        {
            get { return FB.IsLoggedIn; }
        }

        /// <summary>
        /// Holds the user id and token string of the last login result; it keeps its old value when
        /// LoginCallback runs without a result.
        /// </summary>
        public static KeyValuePair<string, string>? AuthInfo { get; set; }

        public static void Logout()
        {
            FB.LogOut();
        }

        public static void Login()
        {
            // With an existing session no prompt is shown, and the callback gets no result, so
            // AuthInfo is left as it was.
            if (FB.IsLoggedIn)
            {
                LoginCallback();
            }
            else
            {
                var perms = new List<string>() { "public_profile", "user_friends", "email" };

                FB.LogInWithReadPermissions(perms, LoginCallback);
            }
        }

        /// <summary>
        /// Decides success from FB.IsLoggedIn rather than from the result, so the same path serves
        /// a fresh login, an existing session and the check made at init.
        /// </summary>
        private static void LoginCallback(ILoginResult result = null)
        {
            if (FB.IsLoggedIn)
            {
                try
                {
                    if (result != null)
                    {
                        // Reading the access token can throw on an unexpected result; the
                        // exception is logged and the login still counts as successful.
                        AuthInfo = new KeyValuePair<string, string>(result.AccessToken.UserId, result.AccessToken.TokenString);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                Analytics.LogSocial("FBConnect", string.Empty);
                UpdateData();
                if (OnLoginResult != null)
                    OnLoginResult(true);
            }
            else
            {
                Debug.LogWarning("User cancelled login");

                if (OnLoginResult != null)
                    OnLoginResult(false);

                // Clears the stored Facebook id so a failed login leaves no stale link; any
                // exception here, for example from a missing character, is ignored.
                try
                {
                    CharacterData.Instance.Info.Facebook_Id = string.Empty;
                }
                catch
                {
                }
            }
        }        

        public static void Init()
        {
            // When the SDK is already initialized the callback runs at once, so calling Init twice
            // is harmless.
            if (!FB.IsInitialized)
            {
                FB.Init(InitCallback, OnHideUnity);
            }
            else
            {
                InitCallback();
            }
        }

        #region MyRegion
        private static void InitCallback()
        {
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
                // Checks at startup for a session that already exists, so a returning player is
                // logged in without a prompt.
                LoginCallback();
            }
            else
            {
                Debug.LogWarning("Failed to Initialize the Facebook SDK");
            }
        }

     
        public static void UpdateData()
        {
            string query = "/me?fields=name,friends,email";
            // The reply goes to SaveCallback, which wraps FacebookCallback so that a malformed
            // reply only logs an exception.
            FB.API(query, HttpMethod.GET, SaveCallback);
        }
     

        private static void SaveCallback(IGraphResult result)
        {
            try
            {
                FacebookCallback(result);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }       

        private static void FacebookCallback(IGraphResult result)
        {            
            if (result.Error != null)
            {
                Debug.LogWarning("[FacebookManager] Couldn't request facebook data: " + result.Error);
                return;
            }            
            IDictionary<string, object> data = result.ResultDictionary;
            Debug.LogFormat("FacebookCallback result start");
            foreach (var item in data)
            {
                Debug.LogFormat("`{0}`:`{1}`", item.Key, item.Value);
            }
            Debug.LogFormat("FacebookCallback result end");

            #region Save
            List<FbFriend> friendsInfo = new List<FbFriend>();
            if (data.ContainsKey("friends"))
            {
                // These direct casts throw InvalidCastException when the reply has another shape;
                // SaveCallback catches it and the rest of the processing is skipped.
                Dictionary<string, object> friendsData = (Dictionary<string, object>)data["friends"];
                if (friendsData.ContainsKey("data"))
                {                    
                    foreach (var item in (data["friends"] as Dictionary<string, object>)["data"] as List<object>)
                    {
                        Dictionary<string, object> friend = (Dictionary<string, object>)item;
                        // Entries missing an id or a name are skipped; the analytics count below
                        // includes only the kept entries and is logged even when it is zero.
                        if (friend.ContainsKey("id") && friend.ContainsKey("name"))
                        {
                            Debug.Log(string.Format("friend: `{0}` : `{1}`", friend["id"], friend["name"]));
                            friendsInfo.Add(new FbFriend{ Id = (string)friend["id"], Name = (string)friend["name"] });
                        }
                    }
                }
                Analytics.LogSocial("FBFriends", "Count", friendsInfo.Count);
            }
            if (data.ContainsKey("id"))
            {              
                string email = null;
                string userId = data["id"].ToString();
                
                if (data.ContainsKey("email"))
                {
                    email = data["email"].ToString();
                    CharacterData.Instance.Email = email;
                }
                // The backend attach and the friend lookup need a support id; the Facebook id is
                // stored on the character either way.
                if (!string.IsNullOrEmpty(CharacterData.Instance.SupportId))
                {
                    Debug.LogFormat("AttachFacebook: {0}, `{1}`", userId, email);
                    SGBackend.AttachFacebook(userId, email, CharacterData.Instance.AuthKey);
                    WebRequestFriends(friendsInfo);
                }
                CharacterData.Instance.Info.Facebook_Id = userId;
            }

            #endregion
        }
        #endregion

        private static void WebRequestFriends(List<FbFriend> friendsInfo)
        {
            // With no friends no web request is made, and the chat is told at once with null.
            if (friendsInfo.Count > 0)
            {
                WebClient.GetFriends(friendsInfo, OnGetFriendsCallback);                
            }
            else
            {
                Main.Instance.Chat.UpdateFacebookFriends(null);
            }
        }

        private static void OnGetFriendsCallback(List<PhotonAccountInfo> friendsAccounts)
        {                
            Main.Instance.Chat.UpdateFacebookFriends(friendsAccounts);            
        }

        private static void OnHideUnity(bool isGameShown)
        {
        }

        public static void InviteFriends()
        {
            Debug.Log("[FacebookManager] InviteFriends()");
            var url = new Uri("https://fb.me/APP_LINK_ID");
            var picture = new Uri("http://www.files-host.example/files/fa.jpg");            
            // Opens the mobile app-invite dialog with a fixed link and picture; the result is only
            // logged.
            FB.Mobile.AppInvite(url, picture, AppInviteCallback);
        }

        static void AppInviteCallback(IAppRequestResult result)
        {
            Debug.Log("AppInviteCallback " + result);
        }

        static void AppInviteCallback(IAppInviteResult result)
        {
            Debug.Log("AppInviteCallback " + result);
        }
    }
}
