/*
 * Imitates server room creation without a connection. At construction it enters the lobby state
 * and fills the nickname and custom authentication values from the character data. OpCreateRoom
 * schedules MakeRoom half a second later on a private timer, which Service advances before the
 * base service. MakeRoom then builds the room, marks it joined, sets local id 1 and raises the
 * join event.
 */
using ExitGames.Client.Photon.LoadBalancing;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	public class OfflineClient : Client
	{
		private TimersManager timer;

		public OfflineClient()
		{
			State = ClientState.JoinedLobby;
			timer = new TimersManager(this);
			SetupPlayerInfo();
		}

		private void SetupPlayerInfo()
		{
		    NickName = CharacterData.Instance.Info.Nickname;
		    
        	AuthValues = new AuthenticationValues();
		    AuthValues.UserId = CharacterData.Instance.Info.Nickname;
        	AuthValues.AuthType = CustomAuthenticationType.Custom;
            AuthValues.AddAuthParameter("uid", CharacterData.Instance.Info.Credentials.Uid);
            AuthValues.AddAuthParameter("pwd", CharacterData.Instance.Info.Credentials.Pwd);
		}

		public override bool OpCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby lobby, string[] expectedUsers = null)
		{
			Debug.Log("[OfflineClient] OpCreateRoom");
			
			// MakeRoom reads enterRoomParamsCache, which the base OpCreateRoom call below fills
			// before the timer fires.
			timer.AddTask(0.5f, MakeRoom);
			return base.OpCreateRoom(roomName, roomOptions, lobby, expectedUsers);
		}

		public override void Service(float delta)
		{
            timer.Service();
			base.Service(delta);
		}

		protected void MakeRoom()
		{
			Debug.Log("[OfflineClient] MakeRoom");
		    
			CurrentRoom = (GameRoom)CreateRoom(enterRoomParamsCache.RoomName, enterRoomParamsCache.RoomOptions);
			CurrentRoom.LoadBalancingClient = this;
			CurrentRoom.IsLocalClientInside = true;				
				
			CallOnJoinRoom();
			
			State = ClientState.Joined;
			
			OnEnterGameroom();
			
			ChangeLocalID(1);
			
			// The join event is raised as from the local player with no payload.
			OnEventCustom(EventCode.Join, LocalPlayer, null);
		}
	}
}
