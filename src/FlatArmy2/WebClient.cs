/*
 * Static helpers around SGBackend. Init sets compression and a server resolver. The other methods
 * build JSON bodies, post them to fixed API paths (with the character's auth key where needed) and
 * turn the responses into app types for the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DalriVex.Center;
using DalriVex.Center.SimpleJSON;

using UnityEngine;

namespace DalriVex.FlatArmy2
{
    using DalriVex.FlatArmy2.Character;
    using DalriVex.FlatArmy2.Stuff;

    /// <summary>
    /// Обертка для POST запросов в сторону сервера
    /// Хранит адреса сервера
    /// Вызывает колбеки.
    /// </summary>
    internal class WebClient
    {
        /// <summary>
        /// Адрес релизного сервера
        /// </summary>
        public const string serverUrl = "https://api.game-backend.example";

        /// <summary>
        /// Адрес стейдж сервера.
        /// </summary>
        public const string stageServerUrl = "https://stage.game-backend.example";

        internal static void Init()
        {
            SGBackend.UseZip = true;

            // The server is picked on each request, so switching the test option takes effect
            // without re-running Init.
            // GAME_BACKEND_URL points the game at another server; the coded hosts stay the default.
            SGBackend.GetServer = () => Environment.GetEnvironmentVariable("GAME_BACKEND_URL") ?? (Options.IsServerTest ? stageServerUrl : serverUrl);
        }

        /// <summary>
        /// Registers a new account. The callback, if given, receives the status plus the pid and
        /// device id wrapped in CredentialsInfo; a null callback is allowed.
        /// </summary>
        public static void Register(string nickname, Action<int, CredentialsInfo> callback)
        {
            SGBackend.Register(
                nickname,
                false,
                (status, pid, deviceId) =>
                    {
                        if (callback != null)
                        {
                            callback(status, new CredentialsInfo(pid, deviceId));
                        }
                    });
        }

        /// <summary>
        /// Same as Register except for the true flag passed to SGBackend.Register; the callback is
        /// wrapped the same way.
        /// </summary>
        public static void RegisterOldAccount(string nickname, Action<int, CredentialsInfo> callback)
        {
            SGBackend.Register(
                nickname,
                true,
                (status, pid, deviceId) =>
                    {
                        if (callback != null)
                        {
                            callback(status, new CredentialsInfo(pid, deviceId));
                        }
                    });
        }

        /// <summary>
        /// Posts the nickname and room to /api/abuse with the auth key and no response handler.
        /// </summary>
        internal static void Abuse(string nickname, string room)
        {
            var data = new JSONObject();
            data["nickname"] = nickname;
            data["room"] = room;

            SGBackend.Send<string>("/api/abuse", data, null, CharacterData.Instance.AuthKey);
        }

        /// <summary>
        /// Requests up to count players in the local player's current rating interval, excluding
        /// the local pid. Both bounds are cast to int and the lower one is raised by one. Example:
        /// an interval of 1000.0 to 1200.0 sends min 1001 and max 1200.
        /// </summary>
        internal static void RequestLadder(AccountInfo local, int count, bool ordering, Action<JSONNode> callback)
        {
            JSONObject data = new JSONObject();
            data["min_rating"] = (int)local.Rating.CurrentInterval.Min + 1;
            data["max_rating"] = (int)local.Rating.CurrentInterval.Max;
            data["limit"] = count;
            data["except_id"] = local.pid;
            data["ordering"] = ordering;

            SGBackend.Send<JSONNode>("/api/ladder", data, c => callback(c), CharacterData.Instance.AuthKey);
        }

        /// <summary>
        /// Only the friends' ids are sent; the reply is matched back by facebook_id to fill in
        /// FacebookName.
        /// </summary>
        internal static void GetFriends(List<FbFriend> friends, Action<List<PhotonAccountInfo>> callback)
        {
            // отправляем только ИД
            var ids = new JSONArray();
            friends.ForEach(o => ids.Add(o.Id));
            var data = new JSONObject();
            data["ids"] = ids;

            // получаем обратно evo и никнеймы
            SGBackend.Send<JSONNode>(
                "/api/get_facebook_players",
                data,
                result =>
                    {
                        // The callback always receives a list. It is empty when the result is null
                        // or not ok, and it holds the matches made so far if parsing throws,
                        // because exceptions are logged, not rethrown.
                        List<PhotonAccountInfo> found = new List<PhotonAccountInfo>();
                        try
                        {
                            if (result != null && result["result"] == "ok")
                            {
                                foreach (var player in result["data"]["result"].Children)
                                {
                                    var info = new PhotonAccountInfo()
                                                   {
                                                       // вывод данных
                                                       Facebook_Id = player["facebook_id"],
                                                       pid = player["pid"],
                                                       Level = player["level"].AsInt,
                                                       Nickname = player["nickname"]
                                                   };

                                    info.Rating.Elo = player["elo"].AsFloat;
                                    // Players whose facebook_id was not in the request are logged
                                    // and left out of the list.
                                    var friend = friends.FirstOrDefault(o => o.Id == info.Facebook_Id);
                                    if (friend != null)
                                    {
                                        info.FacebookName = friend.Name;
                                        found.Add(info);
                                    }
                                    else
                                    {
                                        Debug.LogError("[GetFriends] Recived not requested friend! " + info.Nickname);
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }

                        callback(found);
                    },
                CharacterData.Instance.AuthKey);
        }
    }
}
