/*
 * Wraps a Photon Chat client in a Unity component and adds the squad chat types that use it.
 * Connect builds a fresh ChatClient, Update pumps it and a timer manager every frame, and the
 * client reports back through the IChatClientListener methods. Friends are kept in currentFriends
 * by nickname, and status updates from the server are written into those entries and raised
 * through OnPlayerStatusChange. A channel message sent before its channel is subscribed waits in a
 * per-channel queue until OnSubscribed reports success. Incoming channel and private messages go
 * out through channelsEventManager, keyed by channel name or PrivateMessageEvent, and
 * SquadChatManager shows chat lines and sends typed text to the squad channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Interface;
using DalriVex.FSM;
using UnityEngine;
using ExitGames.Client.Photon.Chat;
using ExitGames.Client.Photon;

namespace DalriVex.FlatArmy2
{
	
	public class ChatManager : MonoBehaviour, IChatClientListener
	{
		/// <summary>
		/// Raised only from OnStatusUpdate, and only for users already in currentFriends.
		/// </summary>
		public delegate void PlayerStatusChange(string nickname, ChatUserStatusEnum status);
		public event PlayerStatusChange OnPlayerStatusChange;
		
		/// <summary>
		/// Event key in channelsEventManager for private messages; it shares the key space with
		/// channel names.
		/// </summary>
		public const string PrivateMessageEvent = "private";

		/// <summary>
		/// True from the first Connect until OnDisable clears the client, whether or not the
		/// connection succeeded.
		/// </summary>
		public bool IsInited
		{
			get { return chatClient != null; }
		}
		
		/// <summary>
		/// Set true only in OnConnected; OnDisconnected and OnDisable set it back to false.
		/// </summary>
		public bool IsConnected { get; private set; }
		/// <summary>
		/// Cleared by the first UpdateFacebookFriends call, even when that call gets an empty list.
		/// </summary>
		public bool IsLoading { get; private set; }
		
		private Dictionary<string, PhotonAccountInfo> currentFriends = new Dictionary<string, PhotonAccountInfo>();

		public bool IsHaveFriends
		{
			get { return currentFriends.Count > 0; }
		}

		/// <summary>
		/// Builds a new list from the dictionary values on each call.
		/// </summary>
		public List<PhotonAccountInfo> Friends
		{
			get
			{
				return currentFriends.Values.ToList();
			}
		}
		
		private ChatClient chatClient;
		private TimersManager timer;
		private DalriVex.FSM.EventManager channelsEventManager = new EventManager();
		/// <summary>
		/// Holds messages for channels that are not subscribed yet; OnSubscribed drains them in the
		/// order they were sent.
		/// </summary>
		private Dictionary<string, Queue<object>> channelsQues = new Dictionary<string, Queue<object>>(); // channelName, messages

		private void Awake()
		{
			IsConnected = false;
			IsLoading = true;
			timer = new TimersManager(this);
		}

		public void Connect()
		{
			// Any previous client is disconnected and replaced, and the queues are replaced too,
			// so messages still waiting for a subscription are dropped. The local nickname is used
			// as the chat user id.
			if(IsConnected) return;
			IsConnected = false;
			channelsQues = new Dictionary<string, Queue<object>>();
			if(chatClient != null) {
				chatClient.Disconnect();
				chatClient.StopThread();
			}
			chatClient = new ChatClient(this);
			chatClient.Connect("YOUR_PHOTON_CHAT_APP_ID", Main.ActualProtocolVersion, new AuthenticationValues(CharacterData.Instance.Info.Nickname));
		}

		public void UpdateFacebookFriends(List<PhotonAccountInfo> list) {
			IsLoading = false;
			Debug.Log("UpdateFacebookFriends");
			// A null or empty list returns here and leaves the current friends untouched, so
			// nobody is removed.
			if(list == null || list.Count == 0) return;
			// When not connected, only Connect is called here; the merge below still runs, and
			// OnConnected later registers every key in currentFriends.
			if (IsConnected && chatClient != null) {
				// Friends missing from the new list are removed from the chat server and from
				// currentFriends.
				var deleteList = currentFriends.Keys.Where(o => list.Count(f => f.Nickname == o) == 0).ToArray();
				if(deleteList.Length > 0) {
					chatClient.RemoveFriends(deleteList);
					foreach (var nickname in deleteList) currentFriends.Remove(nickname);
				}
				// Computed before the merge below, so only nicknames that are new to
				// currentFriends are sent to the server.
				var addList = list.Where(o => !currentFriends.ContainsKey(o.Nickname)).Select(o => o.Nickname).ToArray();
				if(addList.Length > 0) chatClient.AddFriends(addList);
			} else {
				Connect();
			}
			// Each entry is replaced by the new object, but it keeps the status last known for
			// that nickname. For example, a friend who was Online stays Online here until the next
			// OnStatusUpdate.
			foreach (var facebookFriend in list) {
				if(currentFriends.ContainsKey(facebookFriend.Nickname)) {
					facebookFriend.Status = currentFriends[facebookFriend.Nickname].Status;
				}
				currentFriends[facebookFriend.Nickname] = facebookFriend;
			}
		}
		
		/// <summary>
		/// Reconnects only when a client exists, the network is reachable and the client reports
		/// Disconnected.
		/// </summary>
		[TimersManager.Timer(3, false)]
		private void UpdateConnectionStatus() {
			if(chatClient == null) return;
			if(Application.internetReachability == NetworkReachability.NotReachable) return;
			if(chatClient.State == ChatState.Disconnected) {
				Connect();
			}
		}

		private void OnEnable()
		{
		}
		
		private void OnApplicationQuit()
		{
			// Reuses the OnDisable teardown.
			OnDisable();
		}
		
		private void OnDisable()
		{
			if (chatClient != null) {
				chatClient.StopThread();
				chatClient.Disconnect();
				chatClient = null;
			}
			// With timer null, Update no longer services the reconnect timer.
			timer = null;
			IsConnected = false;
		}

		/// <summary>
		/// The listener callbacks below run from inside chatClient.Service, on the main thread.
		/// </summary>
		public void Update() {
			if (chatClient != null) {
				chatClient.Service();
			}
			if (timer != null) {
				timer.Service();
			}
		}

		public void DebugReturn(DebugLevel level, string message)
		{
			// Errors and warnings both go to the Unity log as warnings.
			if (level == DebugLevel.ERROR) {
				Debug.LogWarning(message);
			} else if (level == DebugLevel.WARNING) {
				Debug.LogWarning(message);
			} else {
				Debug.Log(message);
			}
		}

		public void OnChatStateChange(ChatState state) {
			Debug.Log("[ChatManager] OnChatStateChange " + state);
		}

		/// <summary>
		/// Runs after each successful connect. It registers every known friend again, subscribes to
		/// the squad channel if squad game info is stored, and then goes Online.
		/// </summary>
		public void OnConnected()
		{
			IsConnected = true;
			Debug.Log("[ChatManager] OnConnected");
			var friendNames = this.currentFriends.Keys.ToArray();
			if(friendNames.Length > 0) {
				this.chatClient.AddFriends(friendNames);
			}
			var gameInfo = Main.Instance.Data.Get<SquadGameInfo>("squad_setup_game_info");
			if(gameInfo != null) {
				SubscribeChannel(gameInfo.ChannelName);
			}
			this.chatClient.SetOnlineStatus(ChatUserStatus.Online);
		}

		public void SetOnlineStatus(ChatUserStatusEnum status) {
			// Requires an existing client; the enum value is sent as its integer.
			this.chatClient.SetOnlineStatus((int)status);
		}
		
		/// <summary>
		/// Publishes at once only if the channel is already in PublicChannels. Otherwise the
		/// message waits in that channel's queue; for example, two messages sent before subscribing
		/// are published in order by OnSubscribed.
		/// </summary>
		public void SendChannelMessage(string channel, object message)
		{
			if(chatClient.PublicChannels.ContainsKey(channel)) {
				chatClient.PublishMessage(channel, message);
			} else {
				if (!channelsQues.ContainsKey(channel)) channelsQues.Add(channel, new Queue<object>());
				channelsQues[channel].Enqueue(message);
			}
		}
		
		public void SendPrivateMessage(string target, object message)
		{
			chatClient.SendPrivateMessage(target,message);
		}

		public void SubscribeChannel(string channel)
		{
			// Messages queued before this call stay queued and are published on success.
			Debug.Log("SubscribeChannel " + channel);
			chatClient.Subscribe(new string[] {channel});
		}
		
		/// <summary>
		/// Handlers are keyed by channel name; bind to PrivateMessageEvent to receive private
		/// messages.
		/// </summary>
		public void BindChannelAction(string channelName, DZEvent action) {
			channelsEventManager.AddEvent(channelName, action);
		}

		public void UnbindChannelAction(DZEvent action) {
			channelsEventManager.RemoveEvent(action);
		}
		
		public void UnsubscribeChannel(string channel)
		{
			Debug.Log("UnsubscribeChannel " + channel);
			// Clearing the queue keeps pending messages from being published if the channel is
			// subscribed again.
			if(channelsQues.ContainsKey(channel))
				channelsQues[channel].Clear();
			chatClient.Unsubscribe(new string[] {channel});
		}

		public void OnDisconnected()
		{
			IsConnected = false;
			Debug.LogWarning("[ChatManager] OnDisconnected");
		}

		public void OnGetMessages(string channelName, string[] senders, object[] messages)
		{
			Debug.Log("[ChatManager] OnGetMessages from " + channelName + " : " + messages.Last());
			// Handlers get the full senders and messages arrays for the batch.
			channelsEventManager.Invoke(channelName, null, senders, messages);
		}
		
		public void OnPrivateMessage(string sender, object message, string channelName)
		{
			// Skips private messages whose sender is the local nickname.
			if(sender == CharacterData.Instance.Info.Nickname) return;
			Debug.Log("[ChatManager] OnPrivateMessage " + sender + " " + message);
			channelsEventManager.Invoke(PrivateMessageEvent, null, sender, message);
		}

		/// <summary>
		/// A status for a user who is not in currentFriends is only logged and raises no event.
		/// </summary>
		public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
		{
			Debug.Log("[ChatManager] OnStatusUpdate: " + string.Format("{0} is {1}. Msg:{2}", user, status, message));
			if(currentFriends.ContainsKey(user)) {
				currentFriends[user].Status = (ChatUserStatusEnum)status;
				if(OnPlayerStatusChange != null) {
					OnPlayerStatusChange(user, (ChatUserStatusEnum)status);
				}
			} else {
				Debug.LogWarning("[ChatManager] OnStatusUpdate. recived status from not inited friend " + user);
			}
		}
		
		/// <summary>
		/// results lines up with channels by index. On success the channel's queue is published
		/// first in, first out; on failure its messages stay queued.
		/// </summary>
		public void OnSubscribed(string[] channels, bool[] results)
		{
			for(var i = 0; i < channels.Length; i++) {
				var channel = channels[i];
				var result = results[i];
				Debug.Log("[ChatManager] OnSubscribed " + channel + " : " + result);
				if(result) {
					if(channelsQues.ContainsKey(channel)) {
						while(channelsQues[channel].Count > 0) {
							chatClient.PublishMessage(channel, channelsQues[channel].Dequeue());
						}
					}
				}
			}
		}

		public void OnUnsubscribed(string[] channels)
		{
			for(var i = 0; i < channels.Length; i++) {
				var channel = channels[i];
				Debug.Log("[ChatManager] OnUnsubscribed " + channel);
			}
		}
	}

	/// <summary>
	/// Display payload for SquadChatManager.OnNewLine; a null Sender shows the message without a
	/// name prefix.
	/// </summary>
	public class ChatMessageLine
	{
		public Color Color { get; set; }
		public string Sender { get; set; }
		public string Message { get; set; }
	}

	public class PrivateMessage
	{
		public enum TypeEnum
		{
			None,
			InviteToSquad,
			RemoveFromSquad,
			StartGame,
			Text,
			LeaveSquad,
		}

		public PrivateMessage.TypeEnum Type { get; set; }

		public object Message { get; set; }
	}

	/// <summary>
	/// Shows squad chat lines in the UI and keeps no more than maxLineCount of them.
	/// </summary>
	class SquadChatManager : BaseBindableBehaviour
	{
		[SerializeField]
		private UnityEngine.UI.Text linePrefab;

		const int maxLineCount = 100;
		
		List<UnityEngine.UI.Text> currentLines = new List<UnityEngine.UI.Text>();

		private void Awake() {
			BindEvent("squad_setup_chat_event", OnNewLine);
			BindEvent("squad_setup_chat_send_btn", OnSendButton);
			BindChangeField("panel", OnPanelChange);
		}

		private void OnPanelChange() {
			// A panel change destroys every shown line.
			currentLines.ForEach(o => Destroy(o.gameObject));
			currentLines.Clear();
		}

		/// <summary>
		/// Ignores empty input and clears the field before sending. The text goes to the squad
		/// channel as a Text PrivateMessage, so it is queued if that channel is not subscribed yet.
		/// </summary>
		private void OnSendButton(ZEventArgs eventInfo) {
			var gameInfo = Model.Get<SquadGameInfo>("squad_setup_game_info");
			var text = Model.GetString("squad_setup_chat_input");
			if(string.IsNullOrEmpty(text))
				return;
			Model.Set("squad_setup_chat_input", string.Empty);
			var message = new PrivateMessage {
				Type = PrivateMessage.TypeEnum.Text,
				Message = text
			};
			Main.Instance.Chat.SendChannelMessage(gameInfo.ChannelName, message);
		}

		/// <summary>
		/// Expects a ChatMessageLine as the first argument. After the 101st line is added, the
		/// oldest is destroyed, so at most 100 remain.
		/// </summary>
		private void OnNewLine(ZEventArgs eventInfo) {
			var line = eventInfo.Args[0] as ChatMessageLine;
			var lineText = linePrefab.Clone();
			lineText.color = line.Color;
			if(line.Sender == null) {
				lineText.text = line.Message;
			} else {
				lineText.text = string.Format("[{0}] {1}", line.Sender, line.Message);
			}
			currentLines.Add(lineText);
			if(currentLines.Count > maxLineCount) {
				var first = currentLines.First();
				GameObject.Destroy(first.gameObject);
				currentLines.Remove(first);
			}
		}
	}
}
