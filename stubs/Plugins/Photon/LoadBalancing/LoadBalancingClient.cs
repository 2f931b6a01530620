// Stand-in for Photon LoadBalancing's LoadBalancingClient: real room/player bookkeeping against the in-process LocalServer.
// Includes the game maker's changes: Service(float) calls CurrentRoom.Service, virtual OpCreateRoom, enterRoomParamsCache
// for subclasses, OnEnterGameroom hook, and the State setter always firing OnStateChangeAction.
using System;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class LoadBalancingClient
    {
        public LoadBalancingPeer loadBalancingPeer;

        public Action<ClientState> OnStateChangeAction;
        public Action<OperationResponse> OnOpResponseAction;

        protected internal EnterRoomParams enterRoomParamsCache;

        private ClientState state = ClientState.PeerCreated;
        private Player localPlayer;

        public LoadBalancingClient()
        {
            loadBalancingPeer = new LoadBalancingPeer(this);
        }

        public string AppId { get; set; }

        public string AppVersion { get; set; }

        public AuthenticationValues AuthValues { get; set; }

        public string CloudRegion { get; private set; }

        public string[] AvailableRegions { get; private set; }

        public string[] AvailableRegionsServers { get; private set; }

        public Room CurrentRoom { get; set; }

        // Made on first use through CreatePlayer (actor -1 until a room is entered).
        public Player LocalPlayer
        {
            get
            {
                if (localPlayer == null)
                {
                    localPlayer = CreatePlayer(string.Empty, -1, true, null);
                }
                return localPlayer;
            }
        }

        public string NickName
        {
            get { return LocalPlayer.NickName; }
            set { LocalPlayer.NickName = value; }
        }

        public ClientState State
        {
            get { return state; }
            protected set
            {
                state = value;
                if (OnStateChangeAction != null)
                {
                    OnStateChangeAction(state);
                }
            }
        }

        private bool IsOnMaster
        {
            get { return loadBalancingPeer.IsConnected && (state == ClientState.JoinedLobby || state == ClientState.ConnectedToMaster); }
        }

        #region Connection

        /// <summary>
        /// Marks the peer connected without any network and queues ConnectedToNameServer for the
        /// next Service.
        /// </summary>
        public virtual bool ConnectToNameServer()
        {
            Reset();
            loadBalancingPeer.IsConnected = true;
            State = ClientState.ConnectingToNameServer;
            loadBalancingPeer.Enqueue(() => State = ClientState.ConnectedToNameServer);
            return true;
        }

        // Any region leads to the one local server; custom authentication is accepted; the lobby is joined automatically.
        public virtual bool ConnectToRegionMaster(string region)
        {
            Reset();
            CloudRegion = string.IsNullOrEmpty(region) ? LocalServer.Region : region;
            loadBalancingPeer.IsConnected = true;
            // The state then moves through ConnectingToMasterserver, ConnectedToMaster and
            // JoinedLobby over queued steps, skipping Photon's name server and Authenticating
            // states.
            State = ClientState.ConnectingToMasterserver;
            loadBalancingPeer.Enqueue(() => State = ClientState.ConnectedToMaster);
            loadBalancingPeer.Enqueue(() => State = ClientState.JoinedLobby);
            return true;
        }

        // A room on the stand-in server is left at once; a room made without it (offline) is kept.
        public virtual void Disconnect()
        {
            Reset();
            if (state != ClientState.Disconnected)
            {
                // Set at once; Photon passes through Disconnecting and reaches Disconnected only
                // when the peer reports it.
                State = ClientState.Disconnected;
            }
        }

        private void Reset()
        {
            if (loadBalancingPeer.IsConnected && LocalServer.Leave(this))
            {
                CurrentRoom = null;
                ChangeLocalID(-1);
            }
            loadBalancingPeer.IsConnected = false;
            loadBalancingPeer.Clear();
        }

        /// <summary>
        /// Answers with just the one local region and address, delivered on the next Service;
        /// Photon asks the name server for the list.
        /// </summary>
        public virtual bool OpGetRegions()
        {
            if (!loadBalancingPeer.IsConnected)
            {
                return false;
            }
            var response = new OperationResponse { OperationCode = OperationCode.GetRegions };
            response[ParameterCode.Region] = new[] { LocalServer.Region };
            response[ParameterCode.Address] = new[] { LocalServer.Address };
            Deliver(response);
            return true;
        }

        #endregion

        #region Rooms

        // Offline (not connected) only enterRoomParamsCache is filled and false returned.
        public virtual bool OpCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby lobby, string[] expectedUsers = null)
        {
            enterRoomParamsCache = new EnterRoomParams
            {
                RoomName = roomName,
                RoomOptions = roomOptions ?? new RoomOptions(),
                Lobby = lobby,
                ExpectedUsers = expectedUsers
            };
            if (!IsOnMaster)
            {
                return false;
            }
            State = ClientState.Joining;
            LocalServer.CreateRoom(this, roomName, enterRoomParamsCache.RoomOptions, expectedUsers);
            return true;
        }

        public virtual bool OpJoinRoom(string roomName, string[] expectedUsers = null)
        {
            enterRoomParamsCache = new EnterRoomParams { RoomName = roomName, ExpectedUsers = expectedUsers };
            if (!IsOnMaster)
            {
                return false;
            }
            State = ClientState.Joining;
            LocalServer.JoinRoom(this, roomName);
            return true;
        }

        // expectedMaxPlayers 0 matches any room; each expected property must equal the room's.
        public virtual bool OpJoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, TypedLobby lobby = null, string[] expectedUsers = null)
        {
            enterRoomParamsCache = new EnterRoomParams { Lobby = lobby, ExpectedUsers = expectedUsers };
            if (!IsOnMaster)
            {
                return false;
            }
            State = ClientState.Joining;
            LocalServer.JoinRandomRoom(this, expectedCustomRoomProperties, expectedMaxPlayers);
            return true;
        }

        // The room is cleared on the next Service, then State goes back to JoinedLobby. Also leaves the offline room.
        public virtual bool OpLeaveRoom()
        {
            if (CurrentRoom == null || state != ClientState.Joined)
            {
                return false;
            }
            State = ClientState.Leaving;
            // Photon reconnects to the master server after leaving, through its connecting states;
            // here LeftRoom sets JoinedLobby directly.
            if (loadBalancingPeer.IsConnected && LocalServer.Leave(this))
            {
                Deliver(new OperationResponse { OperationCode = OperationCode.Leave });
            }
            else
            {
                loadBalancingPeer.Enqueue(LeftRoom);
            }
            return true;
        }

        protected internal virtual Room CreateRoom(string roomName, RoomOptions opt)
        {
            return new Room(roomName, opt);
        }

        protected internal virtual Player CreatePlayer(string actorName, int actorNumber, bool isLocal, Hashtable actorProperties)
        {
            return new Player(actorName, actorNumber, isLocal, actorProperties);
        }

        // Gives the local player a new actor number and stores it again in the current room.
        protected internal void ChangeLocalID(int newID)
        {
            var player = LocalPlayer;
            if (CurrentRoom == null)
            {
                player.ChangeLocalID(newID);
                player.RoomReference = null;
                return;
            }
            CurrentRoom.RemovePlayer(player);
            player.ChangeLocalID(newID);
            CurrentRoom.StorePlayer(player);
        }

        // Called once the current room is entered (State is Joined).
        protected virtual void OnEnterGameroom()
        {
        }

        internal void SendProperties(int actorNr, Hashtable properties)
        {
            if (loadBalancingPeer.IsConnected && state == ClientState.Joined)
            {
                LocalServer.SetProperties(this, actorNr, properties);
            }
        }

        #endregion

        #region Incoming

        // Runs the answers and events that have arrived, then the current room's Service.
        public virtual void Service(float delta)
        {
            loadBalancingPeer.DispatchIncoming();
            if (CurrentRoom != null)
            {
                CurrentRoom.Service(delta);
            }
        }

        internal void Deliver(OperationResponse response)
        {
            loadBalancingPeer.Enqueue(() => OnOperationResponse(response));
        }

        internal void Deliver(EventData photonEvent)
        {
            loadBalancingPeer.Enqueue(() => OnEvent(photonEvent));
        }

        private void OnOperationResponse(OperationResponse response)
        {
            switch (response.OperationCode)
            {
                case OperationCode.GetRegions:
                    AvailableRegions = response[ParameterCode.Region] as string[];
                    AvailableRegionsServers = response[ParameterCode.Address] as string[];
                    break;
                case OperationCode.CreateGame:
                case OperationCode.JoinGame:
                case OperationCode.JoinRandomGame:
                    if (response.ReturnCode == ErrorCode.Ok)
                    {
                        EnterRoom(response);
                    }
                    else
                    {
                        State = ClientState.JoinedLobby;
                    }
                    break;
                case OperationCode.Leave:
                    LeftRoom();
                    break;
            }
            if (OnOpResponseAction != null)
            {
                OnOpResponseAction(response);
            }
        }

        /// <summary>
        /// Enters straight from the join answer; Photon first connects to the game server that
        /// answer names and joins there, with further connection states.
        /// </summary>
        private void EnterRoom(OperationResponse response)
        {
            var gameProperties = (Hashtable)response[ParameterCode.GameProperties];
            var options = new RoomOptions
            {
                IsOpen = (bool)gameProperties[GamePropertyKey.IsOpen],
                IsVisible = (bool)gameProperties[GamePropertyKey.IsVisible],
                MaxPlayers = (byte)gameProperties[GamePropertyKey.MaxPlayers],
                CustomRoomProperties = gameProperties,
                CustomRoomPropertiesForLobby = enterRoomParamsCache != null && enterRoomParamsCache.RoomOptions != null
                    ? enterRoomParamsCache.RoomOptions.CustomRoomPropertiesForLobby : null
            };
            var room = CreateRoom((string)response[ParameterCode.RoomName], options);
            room.LoadBalancingClient = this;
            room.IsLocalClientInside = true;
            room.MasterClientId = (int)response[ParameterCode.MasterClientId];
            room.ExpectedUsers = response[ParameterCode.ExpectedUsers] as string[];
            CurrentRoom = room;
            ChangeLocalID((int)response[ParameterCode.ActorNr]);
            var others = (Hashtable)response[ParameterCode.PlayerProperties];
            foreach (var entry in others)
            {
                var properties = (Hashtable)entry.Value;
                room.StorePlayer(CreatePlayer(properties[ActorProperties.PlayerName] as string, (int)entry.Key, false, properties));
            }
            State = ClientState.Joined;
            OnEnterGameroom();
        }

        private void LeftRoom()
        {
            if (CurrentRoom != null)
            {
                CurrentRoom.IsLocalClientInside = false;
                CurrentRoom = null;
            }
            ChangeLocalID(-1);
            State = ClientState.JoinedLobby;
        }

        // Keeps the room's players and properties up to date: Join, Leave and PropertiesChanged.
        public virtual void OnEvent(EventData photonEvent)
        {
            if (CurrentRoom == null)
            {
                return;
            }
            var actorNr = photonEvent[ParameterCode.ActorNr] is int ? (int)photonEvent[ParameterCode.ActorNr] : 0;
            // Photon also handles lobby, statistics and other events; here every other code is
            // ignored.
            switch (photonEvent.Code)
            {
                case EventCode.Join:
                    if (CurrentRoom.GetPlayer(actorNr) == null)
                    {
                        var properties = photonEvent[ParameterCode.PlayerProperties] as Hashtable;
                        var name = properties != null ? properties[ActorProperties.PlayerName] as string : null;
                        CurrentRoom.StorePlayer(CreatePlayer(name, actorNr, false, properties));
                    }
                    break;
                case EventCode.Leave:
                    var leaving = CurrentRoom.GetPlayer(actorNr);
                    if (leaving != null)
                    {
                        CurrentRoom.RemovePlayer(leaving);
                    }
                    if (photonEvent[ParameterCode.MasterClientId] is int)
                    {
                        CurrentRoom.MasterClientId = (int)photonEvent[ParameterCode.MasterClientId];
                    }
                    break;
                case EventCode.PropertiesChanged:
                    var target = (int)photonEvent[ParameterCode.TargetActorNr];
                    var changed = photonEvent[ParameterCode.Properties] as Hashtable;
                    if (target == 0)
                    {
                        CurrentRoom.CustomProperties.MergeStringKeys(changed);
                    }
                    else if (CurrentRoom.GetPlayer(target) != null)
                    {
                        CurrentRoom.GetPlayer(target).CacheProperties(changed);
                    }
                    break;
            }
        }

        #endregion
    }
}
