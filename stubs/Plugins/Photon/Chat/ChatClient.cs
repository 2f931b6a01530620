// Stand-in for Photon Chat's ChatClient: an in-process loopback. Channel messages come back to this client, a private
// message only when sent to itself, and every friend is offline. Answers arrive through the listener on Service.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.Chat
{
    public class ChatClient
    {
        private readonly IChatClientListener listener;
        private readonly Queue<Action> incoming = new Queue<Action>();

        public ChatClient(IChatClientListener listener)
        {
            this.listener = listener;
            State = ChatState.Uninitialized;
            PublicChannels = new Dictionary<string, ChatChannel>();
            PrivateChannels = new Dictionary<string, ChatChannel>();
        }

        public ChatState State { get; private set; }

        public string UserId { get; private set; }

        public int OnlineStatus { get; private set; }

        public Dictionary<string, ChatChannel> PublicChannels { get; private set; }

        public Dictionary<string, ChatChannel> PrivateChannels { get; private set; }

        public bool CanChat
        {
            get { return State == ChatState.ConnectedToFrontEnd; }
        }

        /// <summary>
        /// Goes to ConnectingToFrontEnd now and ConnectedToFrontEnd on the next Service; Photon
        /// first passes through name server and authentication states, and appId and appVersion are
        /// ignored here.
        /// </summary>
        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            incoming.Clear();
            UserId = authValues != null ? authValues.UserId : null;
            ChangeState(ChatState.ConnectingToFrontEnd);
            incoming.Enqueue(() =>
            {
                ChangeState(ChatState.ConnectedToFrontEnd);
                listener.OnConnected();
            });
            return true;
        }

        /// <summary>
        /// Calls OnDisconnected within this call; Photon reports it later, through Service, once
        /// the peer has disconnected.
        /// </summary>
        public void Disconnect()
        {
            if (State == ChatState.Disconnected || State == ChatState.Uninitialized)
            {
                return;
            }
            incoming.Clear();
            PublicChannels.Clear();
            PrivateChannels.Clear();
            ChangeState(ChatState.Disconnected);
            listener.OnDisconnected();
        }

        // There is no thread to stop.
        public void StopThread()
        {
        }

        // Runs what had arrived before this call.
        public void Service()
        {
            for (int n = incoming.Count; n > 0 && incoming.Count > 0; n--)
            {
                incoming.Dequeue()();
            }
        }

        public bool Subscribe(string[] channels)
        {
            if (!CanChat || channels == null)
            {
                return false;
            }
            incoming.Enqueue(() =>
            {
                foreach (var channel in channels.Where(c => !PublicChannels.ContainsKey(c)))
                {
                    PublicChannels.Add(channel, new ChatChannel(channel));
                }
                listener.OnSubscribed(channels, channels.Select(c => true).ToArray());
            });
            return true;
        }

        public bool Unsubscribe(string[] channels)
        {
            if (!CanChat || channels == null)
            {
                return false;
            }
            incoming.Enqueue(() =>
            {
                foreach (var channel in channels)
                {
                    PublicChannels.Remove(channel);
                }
                listener.OnUnsubscribed(channels);
            });
            return true;
        }

        // The message comes back as the same object, with this client's UserId as sender.
        public bool PublishMessage(string channelName, object message)
        {
            if (!CanChat || channelName == null || !PublicChannels.ContainsKey(channelName))
            {
                return false;
            }
            incoming.Enqueue(() =>
            {
                ChatChannel channel;
                if (PublicChannels.TryGetValue(channelName, out channel))
                {
                    channel.Add(UserId, message);
                    listener.OnGetMessages(channelName, new[] { UserId }, new[] { message });
                }
            });
            return true;
        }

        // Nobody else is on this server: only a message to oneself arrives.
        public bool SendPrivateMessage(string target, object message)
        {
            if (!CanChat || string.IsNullOrEmpty(target))
            {
                return false;
            }
            if (target == UserId)
            {
                incoming.Enqueue(() =>
                {
                    var channelName = UserId + ":" + target;
                    ChatChannel channel;
                    if (!PrivateChannels.TryGetValue(channelName, out channel))
                    {
                        channel = new ChatChannel(channelName) { IsPrivate = true };
                        PrivateChannels.Add(channelName, channel);
                    }
                    channel.Add(UserId, message);
                    listener.OnPrivateMessage(UserId, message, channelName);
                });
            }
            return true;
        }

        public bool AddFriends(string[] friends)
        {
            if (!CanChat || friends == null)
            {
                return false;
            }
            incoming.Enqueue(() =>
            {
                foreach (var friend in friends)
                {
                    listener.OnStatusUpdate(friend, ChatUserStatus.Offline, false, null);
                }
            });
            return true;
        }

        public bool RemoveFriends(string[] friends)
        {
            return CanChat && friends != null;
        }

        /// <summary>
        /// Only stores the value; Photon sends it to the server so friends see it.
        /// </summary>
        public bool SetOnlineStatus(int status)
        {
            if (!CanChat)
            {
                return false;
            }
            OnlineStatus = status;
            return true;
        }

        private void ChangeState(ChatState state)
        {
            State = state;
            listener.OnChatStateChange(state);
        }
    }
}
