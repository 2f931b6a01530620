/*
 * Extends the Photon load-balancing client with this game's own room and player types and a custom
 * event protocol. Outgoing actions (movement, shots, deaths, respawns, bonuses, special events,
 * and NPC join, update and leave) are packed into Hashtables keyed by small byte numbers and sent
 * through SendRaiseEvent. Incoming events enter OnEvent, which resolves the sender and an optional
 * subject player, then hands the data to OnEventCustom for joins and leaves and to
 * OnEventCustomLocal for game events. NPCs are players with negative IDs that are created, updated
 * and removed only through events from the master client. In local-loop and offline modes the
 * sender applies its own events directly, and looped copies that come back are filtered so they
 * are not applied twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class Client : LoadBalancingClient
    {
        #region Classes & Enums

        /// <summary>
        /// Codes passed to RaiseEvent; 255 and 254 also serve as keys inside the event data
        /// Hashtable, so the small numbered payload keys must never reach them.
        /// </summary>
        public static class EventCodes
        {
            public const byte Move = 1;
            public const byte Shoot = 2;
            public const byte Die = 3;
            public const byte BonusSpawn = 4;
            public const byte Respawn = 5;
            public const byte DamageInflicted = 6;
            public const byte SpecialEvent = 8;
            public const byte NpcJoin = 9;
            public const byte NpcLeave = 10;
            public const byte NpcCustomProperties = 11;

            public const byte SubjectId = 255; // Идентификатор субъекта для которого должно быть извещение
            public const byte LoopedPacketFlag = 254; // Флаг означающий, что сообщение пришло к нам (исходящему игроку)
        }

        public static class ReportCodes
        {
            public const byte SpeedHack = 1;
        }

        #endregion

        /// <summary>
        /// Created once per client and serviced from Service only while the current room's game is
        /// started.
        /// </summary>
        public BotController BotController { get; private set; }

        public Client()
            : base()
        {
            BotController = new BotController(this);

            AppId = "YOUR_PHOTON_APP_ID";

            // Routes the base client's state changes and operation responses into this class;
            // without these, disconnect and join notifications and the region flag would never
            // fire.
            OnStateChangeAction = OnStateChanged;
            OnOpResponseAction = OnResponse;
        }

        /// <summary>
        /// Hides the base property with a cast; this holds because CreateRoom only ever returns
        /// GameRoom or one of its subclasses.
        /// </summary>
        public new GameRoom CurrentRoom
        {
            get { return (GameRoom)base.CurrentRoom; }
            set { base.CurrentRoom = value; }
        }

        /// <summary>
        /// The cast holds because CreatePlayer builds a LocalPlayer whenever the base client asks
        /// for the local player.
        /// </summary>
        public new LocalPlayer LocalPlayer
        {
            get { return (LocalPlayer)base.LocalPlayer; }
        }

        #region Callbacks

        /// <summary>
        /// Set to true by OnResponse when a GetRegions response arrives; nothing in this class
        /// resets it.
        /// </summary>
        public bool IsServersRecived { get; set; }

        /// <summary>
        /// Builds a new list on every access and needs a current room, since CurrentRoom is
        /// dereferenced without a null check.
        /// </summary>
        public List<BasePlayer> Players
        {
            get
            {
                return CurrentRoom.Players.Values.Cast<BasePlayer>().ToList();
            }
        }

        public event Action OnDisconnect;

        public event Action OnJoinRoom;

        protected void CallOnJoinRoom()
        {
            if (OnJoinRoom != null)
            {
                OnJoinRoom();
            }
        }

        protected void CallOnDisconnect()
        {
            if (OnDisconnect != null)
            {
                OnDisconnect();
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Computed only by CachePropreeties and read by SendRaiseEvent and OnEvent; it keeps its
        /// last value until CachePropreeties runs again.
        /// </summary>
        public bool IsLocalLoopOn { get; set; }

        /// <summary>
        /// Reconnects to the master server of the already stored CloudRegion and logs the boolean
        /// result before returning it.
        /// </summary>
        public bool ReconnectLobby()
        {
            var res = ConnectToRegionMaster(CloudRegion);
            Debug.LogWarning("ReconnectLobby " + res);

            return res;
        }

        public void CachePropreeties()
        {
            // True only when the options ask for local loop, a room exists, and no RemotePlayer is
            // in it, so NPCs and the local player alone do not switch it off.
            IsLocalLoopOn = Options.LocalLoop && CurrentRoom != null && !CurrentRoom.Players.Any(p => p.Value is RemotePlayer);
        }

        public override void Service(float delta)
        {
            // Bots are driven before the base service so their actions are queued in the same
            // frame the base client sends and dispatches.
            if (CurrentRoom != null && CurrentRoom.GameStatus == GameRoom.GameStatusEnum.Started)
            {
                BotController.Service();
            }

            base.Service(delta);
        }

        protected internal override ExitGames.Client.Photon.LoadBalancing.Room CreateRoom(string roomName, RoomOptions opt)
        {
            // The GameType room property picks the room subclass; any other enum value falls back
            // to a plain GameRoom.
            switch ((GameTypeEnum)opt.CustomRoomProperties["GameType"])
            {
                case GameTypeEnum.TeamDeathmatch:
                    return new TDMRoom(roomName, opt);
                case GameTypeEnum.Conquest:
                    return new ConquestRoom(roomName, opt);
                case GameTypeEnum.Collect:
                    return new CollectRoom(roomName, opt);
            }

            return new GameRoom(roomName, opt);
        }

        protected internal override ExitGames.Client.Photon.LoadBalancing.Player CreatePlayer(string actorName, int actorNumber, bool isLocal, ExitGames.Client.Photon.Hashtable actorProperties)
        {
            if (isLocal)
            {
                // The local player ignores the name, number and properties the base client passes
                // in.
                return new LocalPlayer();
            }

            return new RemotePlayer(actorName, actorNumber, actorProperties);
        }

        protected void OnResponse(OperationResponse operationResponse)
        {
            switch (operationResponse.OperationCode)
            {
               // Only the region list response is of interest; every other operation response is
               // ignored here.
               case OperationCode.GetRegions:
                    {
                        IsServersRecived = true;
                        break;
                    }
                default:
                    return;
            }
        }

        protected void OnStateChanged(ClientState clientState)
        {
            switch (clientState)
            {
                case ClientState.Disconnected:
                    
                    // Logs the current state of the game's state machine so disconnects can be
                    // traced to the screen they happened in.
                    Debug.LogFormat("Photon has disconnected in state {0}", Main.Instance.StateMachine.StateName);
                    if (OnDisconnect != null)
                    {
                        OnDisconnect();
                    }
                    
                    break;
                case ClientState.ConnectedToNameServer:
                    // With no region chosen, the region list is requested; its response then sets
                    // IsServersRecived.
                    if (string.IsNullOrEmpty(CloudRegion))
                    {
                        OpGetRegions();
                    }

                    break;
                case ClientState.ConnectedToMaster:
                    break;
                case ClientState.ConnectedToGameserver:
                    break;

                // Fires OnJoinRoom each time the client reaches the Joined state.
                case ClientState.Joined: // on room enter
                    if (OnJoinRoom != null)
                    {
                        OnJoinRoom();
                    }

                    break;
            }
        }

        protected override void OnEnterGameroom()
        {
            // Lets the room reset for a new game before the base client finishes entering it.
            CurrentRoom.OnNewGame();

            base.OnEnterGameroom();
        }

        public event Action<BasePlayer> OnPlayerJoined;

        public event Action<BasePlayer> OnPlayerLeave;

        protected void OnPlayerJoinedInternal(BasePlayer player)
        {
            if (OnPlayerJoined != null)
            {
                OnPlayerJoined(player);
            }

            // NPC join events are not cached by the server, so the master client resends every NPC
            // when someone joins; clients that already have an NPC drop the repeat through the
            // duplicate-ID check in OnEventCustomLocal.
            if (LocalPlayer.IsMasterClient)
            {
                foreach (var p in Main.Instance.PhotonClient.CurrentRoom.Players.Where(p => p.Value is NpcPlayer))
                {
                    Main.Instance.PhotonClient.SendNpc(player, (NpcPlayer)p.Value);
                }
            }
        }

        public override void OnEvent(EventData photonEvent)
        {
            // The value stored under key 254 at the event level is taken as the sender's actor
            // number; 0 when the key is absent.
            int ownerId = 0;
            if (photonEvent.Parameters.ContainsKey(EventCodes.LoopedPacketFlag))
                ownerId = (int)photonEvent[EventCodes.LoopedPacketFlag];

            // The subject ID travels as a short inside the data Hashtable; int.MinValue is kept
            // when absent so the later lookup finds no subject.
            int subjectId = int.MinValue;
            if (photonEvent.Parameters.ContainsKey(ParameterCode.Data) &&
                (photonEvent.Parameters[ParameterCode.Data] as Hashtable).ContainsKey(EventCodes.SubjectId))
                subjectId = (short)(photonEvent.Parameters[ParameterCode.Data] as Hashtable)[EventCodes.SubjectId];

            BasePlayer senderPlayer = null;
            BasePlayer subjectPlayer = null;

            if (CurrentRoom != null)
            {
                // Looked up before base processing so a player that base.OnEvent removes (for
                // example on leave) can still be resolved.
                senderPlayer = CurrentRoom.GetPlayer(ownerId) as BasePlayer;
            }

            // Этот OnEvent работает только на нормальных данных
            base.OnEvent(photonEvent);

            if (CurrentRoom != null)
            {
                if (senderPlayer == null)
                {
                    // Looked up again after base processing so a player that base.OnEvent has just
                    // added (for example on join) is found too.
                    senderPlayer = CurrentRoom.GetPlayer(ownerId) as BasePlayer;
                }

                subjectPlayer = CurrentRoom.GetPlayer(subjectId) as BasePlayer;
            }

            // Events from unknown actors, or arriving with no room, stop here and reach neither
            // custom handler.
            if (senderPlayer == null)
            {
                return;
            }

            var evData = new Hashtable();
            if (photonEvent.Parameters.ContainsKey(ParameterCode.Data))
                evData = photonEvent.Parameters[ParameterCode.Data] as Hashtable;

            // Join and leave handling always runs, even for looped copies of our own events.
            OnEventCustom(photonEvent.Code, senderPlayer, evData);

            // Обработка конкретно для нас
            if (senderPlayer.IsLocal && evData.ContainsKey(EventCodes.LoopedPacketFlag) && ((byte)evData[EventCodes.LoopedPacketFlag] == 1))
            {
                // A looped copy of the local player's own event was already applied in
                // SendRaiseEvent, so applying it again would duplicate moves, shots and deaths.
                return;
            }

            // Events from the master client that carry a resolvable subject are applied to that
            // subject, which is how NPC actions raised by the master reach the right NPC;
            // otherwise the sender is the target.
            OnEventCustomLocal(photonEvent.Code, subjectPlayer != null && senderPlayer != null && senderPlayer.IsMasterClient ? subjectPlayer : senderPlayer, evData);
        }

        public void OnEventCustom(byte eventCode, BasePlayer senderPlayer, Hashtable data)
        {
            if (eventCode == EventCode.Join)
            {
                senderPlayer.OnJoinRoom();
                OnPlayerJoinedInternal(senderPlayer);
            }
            
            if (eventCode == EventCode.Leave)
            {
                senderPlayer.OnLeaveRoom();

                if (OnPlayerLeave != null)
                {
                    OnPlayerLeave(senderPlayer);
                }
            }
        }

        /// <summary>
        /// Payloads are read by fixed byte keys that must match the Send methods below; a missing
        /// key or wrong boxed type throws during the cast.
        /// </summary>
        public void OnEventCustomLocal(byte eventCode, BasePlayer senderPlayer, Hashtable data)
        {
            if (CurrentRoom == null)
            {
                return;
            }

            // Only the master client may create NPCs; payload key 1 is the ID, 2 the nickname, 3
            // the type's full name, 4 its starting properties.
            if (eventCode == EventCodes.NpcJoin && senderPlayer.IsMasterClient)
            {
                int id = (int)data[(byte)1];
                string nickname = (string)data[(byte)2];
                string className = (string)data[(byte)3];
                Hashtable props = (Hashtable)data[(byte)4];

                // A duplicate ID is logged and ignored, which also absorbs the repeat sends from
                // OnPlayerJoinedInternal.
                var existingPlayer = CurrentRoom.GetPlayer(id);
                if (existingPlayer != null)
                {
                    Debug.LogWarningFormat("Try to add NPC with existing ID:{0}, name: {1}, class: {2}", id, nickname, className);
                    return;
                }

                // Type.GetType with a bare full name resolves only types in the calling assembly
                // or mscorlib; the type must also be concrete and derive from NpcPlayer.
                var classType = Type.GetType(className);
                if (classType == null || classType.IsAbstract || !typeof(NpcPlayer).IsAssignableFrom(classType))
                {
                    Debug.LogWarningFormat("Try to add NPC with unknown class: {0}, ID:{1}, name: {2}", className, id, nickname);
                    return;
                }

                // The NPC type needs a constructor taking this client, a nickname and an ID.
                var player = Activator.CreateInstance(classType, this, nickname, id) as NpcPlayer;
                player.CacheProperties(props);
                player.OnJoinRoom();

                // The NPC is stored in the room before OnPlayerJoined fires so listeners can
                // already find it by ID.
                CurrentRoom.StorePlayer(player);

                if (OnPlayerJoined != null)
                {
                    OnPlayerJoined(player);
                }
            }

            // Property updates for an unknown ID are logged and dropped.
            if (eventCode == EventCodes.NpcCustomProperties && senderPlayer.IsMasterClient)
            {
                int id = (int)data[(byte)1];
                var props = (Hashtable)data[(byte)4];

                var npc = CurrentRoom.GetPlayer(id);
                if (npc != null)
                {
                    npc.CacheProperties(props);
                }
                else
                {
                    Debug.LogWarning("Try to NpcCustomProperties for NOT existing ID " + id);
                    return;
                }
            }

            // The NPC is removed from the room before its leave callback and the OnPlayerLeave
            // event.
            if (eventCode == EventCodes.NpcLeave && senderPlayer.IsMasterClient)
            {
                int id = (int)data[(byte)1];
                var player = CurrentRoom.GetPlayer(id) as NpcPlayer;
                if (player != null)
                {
                    CurrentRoom.RemovePlayer(player);
                    player.OnLeaveRoom();

                    if (OnPlayerLeave != null)
                    {
                        OnPlayerLeave(player);
                    }
                }
            }

            // Move payload: keys 1 to 4 hold position, input vector, fire vector and grenade flag;
            // an optional shot rides on keys 5 to 10.
            if (eventCode == EventCodes.Move)
            {
                var position = (Vector2)data[(byte)1];
                var moveVector = (Vector2)data[(byte)2];
                var fireVector = (Vector2)data[(byte)3];
                var isGrenadeInHand = (bool)data[(byte)4];

                senderPlayer.OnNewPosition(position, moveVector, fireVector, isGrenadeInHand);

                if (data.ContainsKey((byte)5))
                {
                    var shootInfo = new ShootInfo();
                    shootInfo.Position = (Vector2)data[(byte)5];
                    shootInfo.Direction = (Vector2)data[(byte)6];
                    shootInfo.WeaponSlot = (WeaponSlotEnum)data[(byte)7];
                    shootInfo.DamageMod = (float)data[(byte)8];
                    shootInfo.Angle = (float)data[(byte)9];
                    // DamageType is sent as an int holding a byte value, so it is unboxed as int,
                    // then narrowed to byte before the enum cast.
                    shootInfo.DamageType = (DamageTypeEnum)(byte)(int)data[(byte)10];

                    senderPlayer.OnShoot(shootInfo);
                }

                return;
            }

            if (eventCode == EventCodes.Shoot)
            {
                ShootInfo shootInfo = new ShootInfo();
                shootInfo.Position = (Vector2)data[(byte)1];
                shootInfo.Direction = (Vector2)data[(byte)2];
                shootInfo.WeaponSlot = (WeaponSlotEnum)(byte)data[(byte)3];
                shootInfo.DamageMod = (float)data[(byte)4];
                shootInfo.Angle = (float)data[(byte)5];
                shootInfo.DamageType = (DamageTypeEnum)(byte)(int)data[(byte)6];

                senderPlayer.OnShoot(shootInfo);
                return;
            }

            // Special events are ignored while no Level instance exists.
            if (eventCode == EventCodes.SpecialEvent)
            {
                var specialEventId = (int)data[(byte)1];
                if (Level.Instance != null)
                {
                    Level.Instance.SpecialEvent(specialEventId);
                }
                return;
            }

            // Die payload: key 1 killer ID, 2 assister IDs, 3 damage type, 4 direction, 5 body
            // part, 6 weapon ID.
            if (eventCode == EventCodes.Die)
            {
                var assistersIds = (int[])data[(byte)2];
                

                var stuffWeaponId = (int)data[(byte)6];

                var deathInfo = new DeathInfo();
                deathInfo.StuffWeaponId = stuffWeaponId;
                deathInfo.Victim = senderPlayer as GamePlayer;
                deathInfo.Killer = CurrentRoom.GetPlayer((int)data[(byte)1]) as BasePlayer;
                var assisterList = new List<BasePlayer>();
                // Duplicate assister IDs are collapsed and IDs no longer in the room are skipped.
                foreach (var id in assistersIds.Distinct())
                {
                    BasePlayer player = CurrentRoom.GetPlayer(id) as BasePlayer;

                    if (player != null) assisterList.Add(player);
                    
                }

                deathInfo.Assisters = assisterList;
                deathInfo.DamageType = (DamageTypeEnum)(byte)data[(byte)3];
                deathInfo.BodyPart = (BodyPartEnum)(byte)data[(byte)5];
                deathInfo.Direction = (Vector3)data[(byte)4];


                // A self-kill does not credit the victim with a kill; the killer is notified
                // before the victim dies.
                if (deathInfo.Killer != null && senderPlayer != deathInfo.Killer)
                {
                    deathInfo.Killer.OnKill(deathInfo);
                }

                senderPlayer.OnDie(deathInfo);
                

                // The killer is never credited with an assist on the same death.
                foreach (var p in deathInfo.Assisters)
                {
                    if (p != deathInfo.Killer)
                        p.OnAssist(deathInfo);
                }

                return;
            }

            if (eventCode == EventCodes.Respawn)
            {
                // Position is sent as a Vector3 and converted to Vector2 here, dropping z.
                Vector2 pos = (Vector3)data[(byte)1];
                var weapons = (ExitGames.Client.Photon.Hashtable)data[(byte)2];

                senderPlayer.OnRespawn(pos, weapons);

                return;
            }

            if (eventCode == EventCodes.BonusSpawn)
            {
                var bonus = (GameRoom.BonusTypeEnum)(byte)data[(byte)1];
                var position = (Vector2)data[(byte)2];

                CurrentRoom.OnBonusSpawn(bonus, position);

                return;
            }
        }

        private void SendRaiseEvent(byte eventCode, Hashtable evData, bool reliable, ReceiverGroup receivers, byte sequenceChannel = 0, 
            EventCaching caching = EventCaching.DoNotCache, NpcPlayer subject = null)
        {
            // Every event is sent to all receivers, with no caching unless a caller asks, on the
            // given sequence channel.
            var options = new RaiseEventOptions()
            {
                Receivers = receivers,
                CachingOption = caching,
                SequenceChannel = sequenceChannel,
            };

            // Marks the event as acting for an NPC; the receiver resolves it through the short
            // read in OnEvent.
            if (subject != null) evData[EventCodes.SubjectId] = (short)subject.ID;
            // Tags the data so the looped copy can be recognised and skipped in OnEvent.
            if (IsLocalLoopOn) evData[EventCodes.LoopedPacketFlag] = (byte)1;

            // In offline mode nothing is sent and the event is applied only locally, to the
            // subject NPC if given, else the local player.
            if (Main.Instance.IsOfflineMode)
                OnEventCustomLocal(eventCode, subject == null ? LocalPlayer : (BasePlayer)subject, evData);
            else
            {
                // With local loop on, the event is applied immediately and also sent, and the
                // looped copy is filtered on return.
                if (IsLocalLoopOn)
                {
                    OnEventCustomLocal(eventCode, subject == null ? LocalPlayer : (BasePlayer)subject, evData);
                }

                loadBalancingPeer.OpRaiseEvent(eventCode, evData, reliable, options);
            }
        }

        public void AddNpc<T>(string nickname, Hashtable startProps = null)
        {
            var evData = new Hashtable();

            // NPC IDs count down below the smallest key in the room: keys {1, 2} give min(-1, 0) =
            // -1, keys {-1, 1, 2} give -2, and an empty room gives -1.
            evData[(byte)1] = Mathf.Min(-1, CurrentRoom.Players.Keys.OrderBy(k=>k).FirstOrDefault() - 1);
            evData[(byte)2] = nickname;
            evData[(byte)3] = typeof(T).FullName;
            evData[(byte)4] = startProps;

            SendRaiseEvent(EventCodes.NpcJoin, evData, true, ReceiverGroup.All, 0, EventCaching.DoNotCache, null);
        }

        /// <summary>
        /// Rebuilds the same NpcJoin payload from an existing NPC so new arrivals can create it.
        /// </summary>
        public void SendNpc(BasePlayer receiver, NpcPlayer player)
        {
            var evData = new Hashtable();

            evData[(byte)1] = player.ID;
            evData[(byte)2] = player.NickName;
            evData[(byte)3] = player.GetType().FullName;
            evData[(byte)4] = player.CustomProperties;

            SendRaiseEvent(EventCodes.NpcJoin, evData, true, ReceiverGroup.All, 0, EventCaching.DoNotCache, null);
        }

        /// <summary>
        /// Sends the full join-shaped payload, though the handler reads only the ID and the
        /// properties.
        /// </summary>
        public void SendNpcCustomProperties(NpcPlayer player)
        {
            var evData = new Hashtable();

            evData[(byte)1] = player.ID;
            evData[(byte)2] = player.NickName;
            evData[(byte)3] = player.GetType().FullName;
            evData[(byte)4] = player.CustomProperties;

            SendRaiseEvent(EventCodes.NpcCustomProperties, evData, true, ReceiverGroup.All, 0, EventCaching.DoNotCache, null);
        }

        /// <summary>
        /// A null NPC sends nothing.
        /// </summary>
        public void RemoveNpc(NpcPlayer player)
        {
            if (player == null)
            {
                return;
            }

            var evData = new Hashtable();
            evData[(byte)1] = player.ID;

            SendRaiseEvent(EventCodes.NpcLeave, evData, true, ReceiverGroup.All, 0, EventCaching.DoNotCache, null);
        }

        /// <summary>
        /// Movement is sent unreliably on sequence channel 1, apart from the reliable events on
        /// channel 0, so lost position updates are not resent.
        /// </summary>
        public void SendPosition(Vector2 position, Vector2 inputVector, Vector2 fireVector, bool isGrenadeInHand, ShootInfo shootToSend, NpcPlayer subject = null)
        {
            var evData = new Hashtable();

            evData[(byte)1] = position;
            evData[(byte)2] = inputVector;
            evData[(byte)3] = fireVector;
            evData[(byte)4] = isGrenadeInHand;

            // A pending shot is folded into the same move event on keys 5 to 10 instead of a
            // separate Shoot event.
            if (shootToSend != null)
            {
                evData[(byte)5] = shootToSend.Position;
                evData[(byte)6] = shootToSend.Direction;
                evData[(byte)7] = (byte)shootToSend.WeaponSlot;
                evData[(byte)8] = shootToSend.DamageMod;
                evData[(byte)9] = shootToSend.Angle;
                evData[(byte)10] = (int)(byte)shootToSend.DamageType;

                shootToSend = null;
            }

            SendRaiseEvent(EventCodes.Move, evData, false, ReceiverGroup.All, 1, EventCaching.DoNotCache, subject);
        }

        /// <summary>
        /// The shot's own Subject decides whether it is applied to an NPC.
        /// </summary>
        public void SendShoot(ShootInfo info)
        {
            var evData = new Hashtable();

            evData[(byte)1] = info.Position;
            evData[(byte)2] = info.Direction;
            evData[(byte)3] = (byte)info.WeaponSlot;
            evData[(byte)4] = info.DamageMod;
            evData[(byte)5] = info.Angle;
            evData[(byte)6] = (int)(byte)info.DamageType;

            SendRaiseEvent(EventCodes.Shoot, evData, true, ReceiverGroup.All, 0, EventCaching.DoNotCache, info.Subject);
        }

        public void SendDie(DeathInfo info, NpcPlayer subject = null)
        {
            var evData = new Hashtable();

            // A missing killer is sent as ID 0; null assisters are left out of the ID array.
            evData[(byte)1] = info.Killer == null ? 0 : info.Killer.ID;
            evData[(byte)2] = info.Assisters.Where(o => o != null).Select(a => a.ID).ToArray();
            evData[(byte)3] = (byte)info.DamageType;
            evData[(byte)4] = info.Direction;
            evData[(byte)5] = (byte)info.BodyPart;
            evData[(byte)6] = info.StuffWeaponId;

            SendRaiseEvent(EventCodes.Die, evData, true, ReceiverGroup.All, 0, EventCaching.DoNotCache, subject);
        }

        /// <summary>
        /// Respawn payload: key 1 position, key 2 the weapons Hashtable, passed on unchanged to
        /// OnRespawn.
        /// </summary>
        public void SendRespawn(Vector3 pos, Hashtable weapons, NpcPlayer subject = null)
        {
            var evData = new Hashtable();

            evData[(byte)1] = pos;
            evData[(byte)2] = weapons;

            SendRaiseEvent(EventCodes.Respawn, evData, true, ReceiverGroup.All, 0, EventCaching.DoNotCache, subject);
        }

        /// <summary>
        /// Sends a level special event ID with no subject, so receivers apply it to the level
        /// rather than to a player.
        /// </summary>
        public void SendSpecialEvent(int id)
        {
            var evData = new Hashtable();

            evData[(byte)1] = id;

            SendRaiseEvent(EventCodes.SpecialEvent, evData, true, ReceiverGroup.All, 0, EventCaching.DoNotCache, null);
        }

        /// <summary>
        /// The bonus type travels as a byte and is cast back to BonusTypeEnum on receipt.
        /// </summary>
        public void SendBonusSpawn(GameRoom.BonusTypeEnum bonusType, Vector2 position)
        {
            var evData = new Hashtable();

            evData[(byte)1] = (byte)bonusType;
            evData[(byte)2] = position;

            SendRaiseEvent(EventCodes.BonusSpawn, evData, true, ReceiverGroup.All, 0, EventCaching.DoNotCache, null);
        }

        #endregion
    }
}
