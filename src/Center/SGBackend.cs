using System;
using System.Collections.Generic;

using DalriVex.Center.SimpleJSON;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using UnityEngine;
using System.Linq;

#if MOBILE
using Facebook.Unity;
#endif

namespace DalriVex.Center {
    public class SGBackend {


        #region Initialization

        public SGBackend() {
        }

        #endregion


        internal static class RequestUrls {
            public const string StorageUrl = "/api/get_files";
            public const string Register = "/api/register";
            public const string GetUserData = "/api/get_data";
            public const string SetUserData = "/api/set_data";
            public const string ChangeDeviceId = "/api/change_did";
            public const string GetTimers = "/api/get_timers";
            public const string SetTimer = "/api/set_timer";
            public const string Iap = "/api/iap2";
            public const string Ladder = "/api/ladder";
            public const string Abuse = "/api/abuse";
            public const string AttachFacebook = "/api/attach_facebook";
            public const string GetFbFriends = "/api/get_facebook_players";
            public const string FacebookRestore = "/api/restore_account";

            public static string ServerUrl(string api, string credentials = null) {
                var pars = new List<string>();
                if(!string.IsNullOrEmpty(credentials)) pars.Add("token=" + credentials);
                if(!UseZip) pars.Add("plain=True");
                var url = string.Format("{0}{1}", Server, api);
                if(pars.Count > 0) url += "?" + string.Join("&", pars.ToArray());
                return url;
            }

        }

        public static Func<string> GetServer { get; set; }

        public static string Server {
            get {
                return GetServer();
            }
        }

        public static bool UseZip { get; set; }

        public static void SendText<T>(string url, string dataToSend, BaseWebClient.DResult<T> callback, string credentials = null) where T : class {
            BaseWebClient.SendRequest(
                RequestUrls.ServerUrl( url, credentials ), 
                dataToSend ?? string.Empty, 
                callback, 
                UseZip
            );
        }

        public static void Send<T>( string url, JSONNode node, BaseWebClient.DResult<T> callback, string credentials = null) where T : class {
            var dataToSend = string.Empty;
            if ( node != null ) {
                dataToSend = node.ToString();
            }
            SendText(url, dataToSend, callback, credentials );
        }

        public static void Register(string nickname, bool ignoreNameCheck, Action<int, string, string> callback) {
            var dataToSend = new JSONObject();
            dataToSend["nickname"] = nickname;
            dataToSend["device_id"] = BaseWebClient.GetDeviceId();
            if(ignoreNameCheck) dataToSend["ignore_dup"] = true;

            var innerCallback = new BaseWebClient.DResult<JSONNode>((resultNode) => {
                if (resultNode != null) {
                    try {
                        Debug.LogWarning(resultNode);
                        if (resultNode["result"] == "ok") {
                            callback.Invoke(0, resultNode["data"]["pid"].Value, resultNode["data"]["device_id"].Value);
                        } else {
                            int code = int.Parse((string)resultNode["code"]);
                            callback.Invoke(code, null, null);
                        }
                        return;
                    } catch (Exception e) {
                        Debug.LogException(e);
                    }
                }
                callback.Invoke(-1, null, null);
            });

            Send<JSONNode>(RequestUrls.Register, dataToSend, innerCallback );
        }

        public static void ChangeDeviceId(string credentials, BaseWebClient.DResult<JSONNode> callback) {
            var dataToSend = new JSONObject();
            dataToSend["device_id"] = BaseWebClient.GetDeviceId();
            Send<JSONNode>(RequestUrls.ChangeDeviceId, dataToSend, callback, credentials);
        }

        public static void GetUserData(string credentials, BaseWebClient.DResult<JSONNode> callback) {
            var innerCallback = new BaseWebClient.DResult<JSONNode>(node => {
                callback.Invoke(node);
            });

            Send<JSONNode>(RequestUrls.GetUserData, null, innerCallback, credentials);
        }

        public static void SetTimer(string name, int seconds, string credentials, BaseWebClient.DResult<string> callback) {
            var dataToSend = new JSONObject();
            dataToSend["name"] = name;
            dataToSend["value_seconds"] = seconds;
            Send(RequestUrls.SetTimer, dataToSend, callback, credentials);
        }

        internal static void IAP(string orderReceipt, string credentials, Action<bool> callback) {
            Debug.LogWarningFormat("orderReceipt `{0}`", orderReceipt);

            SendText<JSONNode>(RequestUrls.Iap, orderReceipt, (node) => {
                try {
                    if (node != null) {
                        Debug.LogFormat("IAP WebResult: {0}", node);
                        if (node["result"] == "ok") {
                            if (callback != null) callback(true);
                            return;
                        }
                    } else {
                        Debug.LogFormat("IAP WebResult failed. Token: `{0}`", orderReceipt);
                    }
                } catch (Exception e) {
                    Debug.LogException(e);
                }
                if (callback != null) callback(false);

            }, credentials);
        }

        public static void RestoreByFacebook(string fbId, string token, BaseWebClient.DResult<JSONNode> callback) {
            var dataToSend = new JSONObject();
            dataToSend["facebook_id"] = fbId;
            dataToSend["token"] = token;
            Send<JSONNode>(RequestUrls.FacebookRestore, dataToSend, callback);
        }

        internal static void AttachPushId(string playerID, string pushToken, string credentials) {
            var dataToSend = new JSONObject();
            dataToSend["info"]["push_id"] = playerID;
            dataToSend["info"]["push_token"] = pushToken;
            Send<string>(RequestUrls.SetUserData, dataToSend, null, credentials);
        }

        internal static void AttachFacebook(string fbId, string email, string credentials) {
            var dataToSend = new JSONObject();
            dataToSend["info"]["facebook_id"] = fbId;
            dataToSend["info"]["email"] = email ?? string.Empty;
            Send<string>(RequestUrls.SetUserData, dataToSend, null, credentials);
        }

        internal static void SendUserData(string currentData, BaseWebClient.DResult<JSONNode> callback, string credentials) {
            SendText(RequestUrls.SetUserData, currentData, callback, credentials);
        }

        internal static void StorageCheckConnection(Action<bool> callback) {
            Send<JSONNode>(RequestUrls.StorageUrl, null, (node) => {
                callback(node != null && node["result"].Value == "0");
            });
        }

        internal static void StorageLoad(BaseWebClient.DResult<JSONNode> callback) {
            Send(RequestUrls.StorageUrl, null, callback);
        }
    }
}
