/*
 * Runs the pre-match squad lobby over chat channels. The master client owns the SquadGameInfo,
 * which holds the player list and the room and channel names. It merges member SquadPlayerInfo
 * updates and sends the whole info again on the squad channel after each change. Other clients
 * send their own info every timer tick and take on the master's copy whenever it is broadcast.
 * Private messages carry invites, kicks, leave notices and the start signal; kicks and starts
 * become local events that Event handles. Enter must run first, because it creates kicked,
 * selfInfo and gameInfo, which every handler uses.
 */
using System.Collections.Generic;
using DalriVex.FlatArmy2.Interface;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using System;
using DalriVex.FlatArmy2.Character;
using System.Runtime.InteropServices;
using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    [State("SquadSetupState")]
    class SquadSetupState : State
    {
        public const string InviteChannel = "invites";

        public const string Open = "start_squad_setup_state";

        //данные о командах и списке игроков и статуса
        public const string GameInfo = "squad_setup_game_info";
        // убрать игрока из команды
        public const string SendRemovePlayer = "squad_setup_remove_player";
        // локальное событие - тебя убрали из команды
        public const string RecivedRemovePlayer = "squad_setup_removed_player";
        // локальное событие - команда готова - старт режима
        public const string RecivedStartGame = "squad_setup_recived_start";

        // сообщения в чат
        public const string OnNewChatMessage = "squad_setup_chat_event";
        // авод со стороны игрока
        public const string ChatInput = "squad_setup_chat_input";
        public const string ChatSendBtn = "squad_setup_chat_send_btn";

        //Др игроков
        public const string FriendWindowState = "squad_setup_friends";
        public const string FriendWindowClose = "squad_setup_friends_close_btn";


        //состояние выбора команды
        private bool IsMaster;
        /// <summary>
        /// The local player's entry. On the master this same object is added to gameInfo.Players,
        /// so changing its Status also changes the list.
        /// </summary>
        private SquadPlayerInfo selfInfo;
        private SquadGameInfo gameInfo;
        /// <summary>
        /// Nicknames removed in this session. UpdatePlayer drops their messages so their heartbeats
        /// do not add them back, and InvitePlayer removes a name from this list again. A fresh list
        /// is made on each Enter.
        /// </summary>
        private List<string> kicked;

        #region main

        /// <summary>
        /// If args[0] is present it must be a SquadGameInfo; when it is absent this client creates
        /// a new squad and becomes its master.
        /// </summary>
        public override string Enter(string prevState, params object[] args)
        {
            Debug.Log("--------- SquadSetupState ---------");

            Data = Main.Instance.Data;
            kicked = new List<string>();
            gameInfo = args.Length > 0 ? (SquadGameInfo)args[0] : null;
            IsMaster = gameInfo == null || gameInfo.IsMaster;
            selfInfo = new SquadPlayerInfo()
            {
                Nickname = CharacterData.Instance.Info.Nickname,
                Level = (int)CharacterData.Instance.Info.Level,
            };

            if (IsMaster)
            {
                // One guid feeds both names. Base64 of its 16 bytes is 24 characters, so each name
                // is 24 characters followed by the nickname. When gameInfo is passed in, the
                // channel name is kept and only the room name is new, so the squad keeps its chat
                // channel but gets a new room.
                Guid guid = Guid.NewGuid();
                if (gameInfo == null)
                {
                    gameInfo = new SquadGameInfo()
                    {
                        GameType = (GameTypeEnum)Data.Get<GameTypeInfo>("mission_gametype").Type,
                        MapKey = Data.Get<Map>("current_selected_map").Key,
                        Master = CharacterData.Instance.Info.Nickname
                    };
                    gameInfo.ChannelName = Convert.ToBase64String(guid.ToByteArray()) + CharacterData.Instance.Info.Nickname;
                }

                gameInfo.RoomName = Convert.ToBase64String(guid.ToByteArray()) + CharacterData.Instance.Info.Nickname;
                FacebookManager.Login();

                // The same button is labelled play for the master and ready for members; its Event
                // case does different things for each.
                Data.Set(ButtonControl.GetTextKey(PlayButton), L._("play"));
            }
            else
            {
                Data.Set(ButtonControl.GetTextKey(PlayButton), L._("ready"));
            }
            Debug.LogWarning("SquadSetupState IsMaster: " + IsMaster + "  gameInfo.RoomName: " + gameInfo.RoomName + "  gameInfo.ChannelName: " + gameInfo.ChannelName);

            // The channel is subscribed and bound before the first SendChannelMessage below.
            Main.Instance.Chat.SubscribeChannel(gameInfo.ChannelName);
            Main.Instance.Chat.BindChannelAction(gameInfo.ChannelName, OnMessageRecived);

            // The button starts enabled for everyone. Members disable it after pressing ready, and
            // the master's button follows the all-ready check in UpdatePlayer.
            PlayButtonState(true);
            // The shop stays disabled while in the squad; Exit enables it again.
            Data.Set(ButtonControl.GetEnabledKey("shop"), false);

            Main.Instance.Chat.BindChannelAction("private", OnPMRecived);
            Main.Instance.Chat.SetOnlineStatus(ChatUserStatusEnum.InSquad);

            if (IsMaster)
            {
                // The master counts as Ready from the start, so the all-ready checks depend only
                // on the members.
                selfInfo.Status = SquadPlayerStatusEnum.Ready;

                if (Helper.IsTeamGametype(gameInfo.GameType))
                {
                    selfInfo.Team = (int)PlayerTeamEnum.Blue;
                }
                else
                {
                    selfInfo.Team = (int)PlayerTeamEnum.Free;
                }

                // Published before the master listens for status changes, so members see the squad
                // with the master in it.
                // After "next game" the last round's list holds the master already.
                gameInfo.Players.RemoveAll(o => o.Nickname == selfInfo.Nickname);
                gameInfo.Players.Add(selfInfo);
                Data.Set(GameInfo, gameInfo);

                Main.Instance.Chat.SendChannelMessage(gameInfo.ChannelName, gameInfo);

                // Only the master listens for chat status changes; Exit removes this handler.
                Main.Instance.Chat.OnPlayerStatusChange += ChatOnPlayerStatusChange;
            }
            else
            {
                // Members start Online and become Ready only through the play button.
                selfInfo.Status = SquadPlayerStatusEnum.Online;
                // Keeps the team that the master's info already gives this player, such as after a
                // next-game return.
                var self = gameInfo.Players.FirstOrDefault(o => o.Nickname == selfInfo.Nickname);

                if (self != null)
                {
                    selfInfo.Team = self.Team;
                }

                // Announces this member; the master adds it through UpdatePlayer when the message
                // arrives.
                Main.Instance.Chat.SendChannelMessage(gameInfo.ChannelName, selfInfo);
            }

            return base.Enter(prevState, args);
        }

        /// <summary>
        /// Only an Offline status for a listed player has an effect: the master drops that entry,
        /// posts a chat line and broadcasts the info again.
        /// </summary>
        void ChatOnPlayerStatusChange(string nickname, ChatUserStatusEnum status)
        {
            var player = gameInfo.Players.FirstOrDefault(o => o.Nickname == nickname);
            if (player != null && status == ChatUserStatusEnum.Offline)
            {
                gameInfo.Players.Remove(player);
                AddChatSystemLine(player.Nickname, L._("player_removed"), Color.yellow);
                Data.Set(GameInfo, gameInfo);
                Main.Instance.Chat.SendChannelMessage(gameInfo.ChannelName, gameInfo);
            }
        }

        /// <summary>
        /// On the master, members that have timed out are marked Offline but stay in the list, and
        /// a broadcast goes out only if something changed; the master's own entry is skipped.
        /// Members send selfInfo on each tick, and on the master UpdatePlayer turns that into the
        /// update time. A member marked Offline becomes active again with its next message, because
        /// the status differs.
        /// </summary>
        [TimersManager.Timer(1f)]
        void CheckForOnline()
        {
            if (IsMaster)
            {
                bool update = false;
                foreach (var playerInfo in gameInfo.Players)
                {
                    if (playerInfo.Status != SquadPlayerStatusEnum.Offline && playerInfo.IsTimedOut && playerInfo.Nickname != selfInfo.Nickname)
                    {
                        playerInfo.Status = SquadPlayerStatusEnum.Offline;
                        update = true;
                    }
                }
                if (update)
                {
                    Main.Instance.Chat.SendChannelMessage(gameInfo.ChannelName, gameInfo);
                }
            }
            else
            {
                Main.Instance.Chat.SendChannelMessage(gameInfo.ChannelName, selfInfo);
            }
        }

        /// <summary>
        /// A system line has a null Sender and puts the nickname in front of the text, for example
        /// a nickname followed by the localized player_removed text.
        /// </summary>
        void AddChatSystemLine(string sender, string message, Color color)
        {
            ChatMessageLine line = new ChatMessageLine()
            {
                Sender = null,
                Message = sender + " " + message,
                Color = color
            };
            Main.Send(OnNewChatMessage, null, line);
        }

        void AddChatLine(string sender, string message, Color color)
        {
            ChatMessageLine line = new ChatMessageLine()
            {
                Sender = sender,
                Message = message,
                Color = color
            };
            Main.Send(OnNewChatMessage, null, line);
        }

        /// <summary>
        /// Args[0] holds sender names and Args[1] holds payloads as parallel arrays, so senders[i]
        /// sent objects[i]. An exception is logged, and the rest of that batch is skipped.
        /// </summary>
        private void OnMessageRecived(ZEventArgs eventInfo)
        {
            try
            {
                var senders = (string[])eventInfo.Args[0];
                var objects = (object[])eventInfo.Args[1];
                for (int i = 0; i < objects.Length; i++)
                {
                    var payload = objects[i];
                    // Members accept full squad info only from the master; the master ignores any
                    // SquadGameInfo.
                    if (payload is SquadGameInfo && !IsMaster && senders[i] == gameInfo.Master)
                    {
                        gameInfo = payload as SquadGameInfo;
                        Data.Set(GameInfo, gameInfo);
                        Debug.LogWarning("OnMessageRecived gameInfo: " + gameInfo.RoomName + " gameInfo: " + gameInfo.ToString());

                        // This client's entry in the received copy gets the local status, so a
                        // Ready set locally is not replaced by an older status in the master's
                        // copy.
                        var plyr = gameInfo.Players.FirstOrDefault(o => o.Nickname == selfInfo.Nickname);
                        if (plyr != null)
                        {
                            plyr.Status = selfInfo.Status;
                        }

                        // The button is enabled again only while still Online; after pressing
                        // ready it stays disabled.
                        PlayButtonState(selfInfo.Status == SquadPlayerStatusEnum.Online);
                    }

                    // Every client, master or not, passes player info payloads to UpdatePlayer.
                    if (payload is SquadPlayerInfo)
                    {
                        UpdatePlayer(payload as SquadPlayerInfo);
                    }

                    if (payload is PrivateMessage)
                    {
                        var msg = payload as PrivateMessage;
                        AddChatLine(senders[i], (string)msg.Message, Color.white);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Matches entries by nickname. For a listed player it refreshes the timestamp, and on a
        /// status change it copies status and level, recomputes the button state and broadcasts. An
        /// unlisted player is dropped if kicked, removed if the squad is full, and added otherwise.
        /// </summary>
        private void UpdatePlayer(SquadPlayerInfo player)
        {
            var oldinfo = gameInfo.Players.FirstOrDefault(o => o.Nickname == player.Nickname);
            if (oldinfo != null)
            {
                if (oldinfo.Nickname == selfInfo.Nickname)
                {
                    //  игнор собственного сообщения
                    return;
                }

                // Any message from a listed player counts as a heartbeat, even if nothing in it
                // changed.
                oldinfo.SetUpdateTime();
                if (oldinfo.Status != player.Status)
                {
                    Debug.LogWarning(oldinfo.Status + " : " + player.Status);
                    oldinfo.Status = player.Status;
                    oldinfo.Level = player.Level;

                    // The master's own Ready entry is part of the check. With the master, one
                    // Ready member and one Online member the result is false, so the button is
                    // disabled.
                    var allReady = gameInfo.Players.All(o => o.Status == SquadPlayerStatusEnum.Ready);
                    PlayButtonState(allReady);

                    // The localization key is built from the status value, so a status whose value
                    // is 2 looks up player_change_status2.
                    AddChatSystemLine(oldinfo.Nickname, L._("player_change_status" + (int)oldinfo.Status), Color.yellow);
                    Main.Instance.Chat.SendChannelMessage(gameInfo.ChannelName, gameInfo);
                }
            }
            else
            {
                //new player

                if (kicked.Contains(player.Nickname))
                {
                    return;
                }
                Debug.LogWarning("ADD PLAYER " + player.Nickname);
                // The count includes the master, so the squad holds at most 4. A fifth player goes
                // through SendRemovePlayer, which also puts the name in kicked, so their later
                // messages are dropped.
                if (gameInfo.Players.Count >= 4)
                {
                    Event(SendRemovePlayer, player.Nickname);
                    return;
                }

                // Stamped now, or the master's 1 s check would count them timed out at once.
                player.SetUpdateTime();
                gameInfo.Players.Add(player);
                AddChatSystemLine(player.Nickname, L._("player_added"), Color.yellow);
                Main.Instance.Chat.SendChannelMessage(gameInfo.ChannelName, gameInfo);
            }
        }

        #endregion

        public const string PlayButton = "squad_setup_play_button";
        public const string InvitePlayer = "squad_setup_invite_player";

        public override void Service()
        {
            base.Service();
        }

        /// <summary>
        /// Cases that return leave this method with that result. Cases that break end in
        /// base.Event, as do names no case matches.
        /// </summary>
        public override string Event(string name, params object[] args)
        {
            switch (name)
            {
                case "back":
                    {
                        // Back first closes an open friends window; only when none is open does it
                        // ask about leaving the squad.
                        var isOpenedFriendWindow = Data.GetBool(FriendWindowState, false);
                        if (isOpenedFriendWindow)
                        {
                            Data.Set(FriendWindowState, false);
                            return string.Empty;
                        }
                        Main.Send("messagebox_show", this, MessageContent.GetWindowYesNo("leave_squad_window", L._("leave_squad_question")));
                    }
                    return string.Empty;
                case FriendWindowClose:
                    {
                        Data.Set(FriendWindowState, false);
                    }
                    return string.Empty;
                case InvitePlayer:
                    {
                        // args[0] must be a SquadPlayerInfo.
                        SquadPlayerInfo player = (SquadPlayerInfo)args[0];
                        // Inviting someone clears any earlier kick, then adds them to the list
                        // right away; a full squad sends them a removal and no invite.
                        kicked.Remove(player.Nickname);
                        UpdatePlayer(player);
                        if (kicked.Contains(player.Nickname))
                        {
                            break;
                        }
                        PrivateMessage pm = new PrivateMessage();
                        pm.Type = PrivateMessage.TypeEnum.InviteToSquad;
                        pm.Message = gameInfo;
                        Main.Instance.Chat.SendPrivateMessage(player.Nickname, pm);
                    }
                    break;
                // Raised by OnPMRecived when the master kicks this client: the channel is left,
                // the stored info cleared and the hangar state returned.
                case RecivedRemovePlayer:
                    Main.Instance.Chat.UnsubscribeChannel(gameInfo.ChannelName);
                    Data.Set(GameInfo, null);
                    return "HangarState";
                // args[0] is the nickname. The removal message is sent, and the name added to
                // kicked, even if the player is not in the list; a listed player is also removed
                // and the change broadcast.
                case SendRemovePlayer:
                    {
                        var nickname = (string)args[0];
                        PrivateMessage pm = new PrivateMessage();
                        pm.Type = PrivateMessage.TypeEnum.RemoveFromSquad;
                        Main.Instance.Chat.SendPrivateMessage(nickname, pm);

                        kicked.Add(nickname);

                        var player = gameInfo.Players.FirstOrDefault(o => o.Nickname == nickname);
                        if (player != null)
                        {
                            gameInfo.Players.Remove(player);
                            AddChatSystemLine(player.Nickname, L._("player_removed"), Color.yellow);
                            Main.Instance.Chat.SendChannelMessage(gameInfo.ChannelName, gameInfo);
                        }
                    }
                    break;
                case PlayButton:
                    {
                        // The master starts only when every entry is Ready. Each other player gets
                        // a private StartGame, then the master switches to JoinSquadRoomState with
                        // gameInfo. A member instead marks itself Ready, announces that and
                        // disables its button.
                        if (IsMaster)
                        {
                            if (gameInfo.Players.All(o => o.Status == SquadPlayerStatusEnum.Ready))
                            {
                                foreach (var playerInfo in gameInfo.Players)
                                {
                                    if (playerInfo.Nickname == selfInfo.Nickname)
                                    {
                                        continue;
                                    }

                                    PrivateMessage pm = new PrivateMessage();
                                    pm.Type = PrivateMessage.TypeEnum.StartGame;
                                    Main.Instance.Chat.SendPrivateMessage(playerInfo.Nickname, pm);
                                }
                                Parent.ChangeState("JoinSquadRoomState", gameInfo);
                                return String.Empty;
                            }
                            else
                            {
                                Main.Send("messagebox_show", this,
                                MessageContent.GetNotificationWindow(L._("not_all_players_ready")));
                            }
                        }
                        else
                        {
                            selfInfo.Status = SquadPlayerStatusEnum.Ready;
                            Main.Instance.Chat.SendChannelMessage(gameInfo.ChannelName, selfInfo);
                            PlayButtonState(false);
                        }
                    }
                    break;
                case RecivedStartGame:
                    {
                        // Raised by OnPMRecived when the master's StartGame message arrives, so
                        // members follow the master into the same room info.
                        Parent.ChangeState("JoinSquadRoomState", gameInfo);
                        return String.Empty;
                    }
                case "messagebox_closed":
                    {
                        // args[0] is the window id and args[1] the button index. Index 0 on the
                        // leave window clears the stored info, tells the master and leaves the
                        // channel, using names from the gameInfo field, which still holds them.
                        if (args[0].ToString() == "leave_squad_window" && (int)args[1] == 0)
                        {
                            Data.Set(GameInfo, null);
                            PrivateMessage pm = new PrivateMessage();
                            pm.Type = PrivateMessage.TypeEnum.LeaveSquad;
                            Main.Instance.Chat.SendPrivateMessage(gameInfo.Master, pm);
                            Main.Instance.Chat.UnsubscribeChannel(gameInfo.ChannelName);
                            return "HangarState";
                        }
                    }
                    break;
            }
            return base.Event(name, args);
        }

        //Стейт изменения состояния кнопки готовности/старта
        void PlayButtonState(bool state)
        {
            Data.Set(ButtonControl.GetEnabledKey(PlayButton), state);
        }

        /// <summary>
        /// Unbinds both chat handlers and the status handler, sets the status back to Online and
        /// enables the shop. The squad channel is unsubscribed only in the kick and leave branches
        /// of Event.
        /// </summary>
        public override string Exit(string nextState, params object[] args)
        {
            Main.Instance.Chat.UnbindChannelAction(OnPMRecived);
            Main.Instance.Chat.OnPlayerStatusChange -= ChatOnPlayerStatusChange;

            Main.Instance.Chat.SetOnlineStatus(ChatUserStatusEnum.Online);
            Main.Instance.Chat.UnbindChannelAction(OnMessageRecived);
            Data.Set(ButtonControl.GetEnabledKey("shop"), true);

            return base.Exit(nextState, args);
        }

        /// <summary>
        /// Args[0] is the sender and Args[1] the PrivateMessage. Kick and start are acted on only
        /// when they come from the master. A LeaveSquad from anyone in the list removes them and
        /// broadcasts the change.
        /// </summary>
        void OnPMRecived(ZEventArgs eventInfo)
        {
            Debug.LogWarning("OnPMRecived");
            try
            {
                var sender = eventInfo.Args[0] as string;
                var message = eventInfo.Args[1] as PrivateMessage;
                var fromMaster = gameInfo != null && sender == gameInfo.Master;

                if (message.Type == PrivateMessage.TypeEnum.RemoveFromSquad && fromMaster)
                {
                    var messageWindow = MessageContent.GetNotificationWindow(L._("kicked_from_squad"));
                    // RecivedRemovePlayer is the local event handled by the RecivedRemovePlayer
                    // case in Event.
                    Main.Send(RecivedRemovePlayer);
                    Main.Send("messagebox_show", this, messageWindow);
                }
                if (message.Type == PrivateMessage.TypeEnum.StartGame && fromMaster)
                {
                    Main.Send(RecivedStartGame);
                }
                if (message.Type == PrivateMessage.TypeEnum.LeaveSquad)
                {
                    var player = gameInfo.Players.FirstOrDefault(o => o.Nickname == sender);
                    if (player != null)
                    {
                        gameInfo.Players.Remove(player);
                        AddChatSystemLine(player.Nickname, L._("player_removed"), Color.yellow);
                        Main.Instance.Chat.SendChannelMessage(gameInfo.ChannelName, gameInfo);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
