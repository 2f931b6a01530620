/*
 * Connects the game to Photon and tracks link quality for the interface. A ContinuesPath, advanced
 * each frame from Update, runs the login as steps: reach the name server, wait for the region
 * list, ping every region, and pick the nearest one under 220 ms. It then connects to that
 * region's master and waits for the lobby. A one-second timer publishes the connection icon and
 * online status into the Model. In the hangar, that timer also rebuilds the client after a failure
 * or asks a dropped client to rejoin the lobby.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using ExitGames.Client.Photon.LoadBalancing;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Interface;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;


namespace DalriVex.FlatArmy2
{
    public class OnlineClientManager : BaseBindableBehaviour
    {
        /// <summary>
        /// Fail reports these through ToString, so the logged and analytics value is the member
        /// name, not the number.
        /// </summary>
        private enum FailStatusEnum
        {
            PhotonPingFail = 2,
            PhotonNameServerConnectError = 3,
            PhotonLobbyConnectError = 4,
            PhotonRegionMasterConnectError = 5,
            LoginFail = 7,
            ServerMaintenance = 8,
            AccountDisabled = 9,
            WrongVersion = 10,
        }

        /// <summary>
        /// Set by Fail so only the first error of a login run is reported; the hangar branch of
        /// CheckConnection clears it and restarts from a fresh client.
        /// </summary>
        private bool failed;

        private TimersManager timer;

        /// <summary>
        /// Login steps for the current client; null until ReInitClient first builds a client, and
        /// replaced whenever it builds another.
        /// </summary>
        private ContinuesPath photonConnectPath;

        /// <summary>
        /// Region picked by WaitForPingDone and read by TryingConnectToRegionMaster.
        /// </summary>
        private ServerInfo bestServer;

        /// <summary>
        /// Regions being pinged by PingServers; emptied by WaitForPingDone or on a ping error.
        /// </summary>
        private List<ServerInfo> infos = new List<ServerInfo>();

        /// <summary>
        /// True in every state except Disconnected, JoinedLobby included, so Status has to test
        /// Connected first.
        /// </summary>
        private bool Connecting
        {
            get { return PhotonClient != null && PhotonClient.State != ExitGames.Client.Photon.LoadBalancing.ClientState.Disconnected; }
        }

        private bool Connected
        {
            get { return PhotonClient != null && PhotonClient.State == ExitGames.Client.Photon.LoadBalancing.ClientState.JoinedLobby; }
        }

        /// <summary>
        /// Uses the same limits as the bad-connection test in CheckConnection; it reads
        /// PhotonClient without a null test, which Status covers by checking Connected first.
        /// </summary>
        private bool GoodConnection
        {
            get
            {
                return
                    PhotonClient.loadBalancingPeer.RoundTripTime < 220 &&
                    PhotonClient.loadBalancingPeer.RoundTripTimeVariance < 150;
            }
        }

        /// <summary>
        /// Example: in the lobby with a 250 ms round trip the result is BadConnection; with no
        /// client it is Offline.
        /// </summary>
        public OnlineClientStatusEnum Status
        {
            get
            {
                if (Connected)
                {
                    if (GoodConnection) {
                      return OnlineClientStatusEnum.Ready;
                    }
                    return OnlineClientStatusEnum.BadConnection;
                }
                if (Connecting)
                    return OnlineClientStatusEnum.Connecting;
                return OnlineClientStatusEnum.Offline;
            }
        }

        public Client PhotonClient { get; set; }

        private void Start()
        {
            timer = new TimersManager(this);
        }

        /// <summary>
        /// Per frame: timers first, then the login path (left at its current step in offline mode),
        /// then the client's own service with the frame time.
        /// </summary>
        private void Update()
        {
            timer.Service();
            if (photonConnectPath != null && !Main.Instance.IsOfflineMode)
                photonConnectPath.Update();
            if (PhotonClient != null)
                PhotonClient.Service(Time.deltaTime);
        }

        private void SetPingStatus(ConnectionQualityEnum status)
        {
            Model.Set("network_status_icon", (int)status);
        }

        /// <summary>
        /// Called every second by the TimersManager built in Start, which finds this method through
        /// the attribute.
        /// </summary>
        [TimersManager.Timer(1F)]
        private void CheckConnection()
        {
            // With no network at all only the icon changes; the online status keeps its last
            // value.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                SetPingStatus(ConnectionQualityEnum.None);
                return;
            }

            // Example: a 150 ms round trip with variance 20 passes neither the good test nor a bad
            // limit, so the icon shows NormalConnection.
            if (Main.Instance.StateMachine.StateName == "CombatState")
            {
                if (Main.Instance.IsOfflineMode) {
                    SetPingStatus(ConnectionQualityEnum.None);
                }
                else if (PhotonClient.loadBalancingPeer.RoundTripTime < 100 && PhotonClient.loadBalancingPeer.RoundTripTimeVariance < 10) 
                {
                    SetPingStatus(ConnectionQualityEnum.GoodConnection);
                }
                else if (PhotonClient.loadBalancingPeer.RoundTripTime > 220 ||
                         PhotonClient.loadBalancingPeer.RoundTripTimeVariance > 150)
                {
                    SetPingStatus(ConnectionQualityEnum.BadConnection);
                }
                else
                {
                    SetPingStatus(ConnectionQualityEnum.NormalConnection);
                }

            }

            if (Main.Instance.StateMachine.StateName == "HangarState")
            {
                Model.Set("online_status", (int)Status);

                // A failed run is thrown away: the old client is disconnected and dropped, so
                // ReInitClient takes the branch that builds a new client and a new login path.
                if (failed)
                {
                    failed = false;
                    if (PhotonClient != null)
                        PhotonClient.Disconnect();
                    PhotonClient = null;
                    ReInitClient();
                }
                else if (PhotonClient != null && PhotonClient.State == ExitGames.Client.Photon.LoadBalancing.ClientState.Disconnected)
                {
                    Debug.LogWarning("Photon disconnected. reconnecting...");
                    PhotonClient.ReconnectLobby();
                }
            }
            else
            {
                // Every state other than the hangar, combat included, gets online status 4.
                Model.Set("online_status", 4);
            }
        }

        protected override void OnDestroy()
        {
            if (PhotonClient != null)
                PhotonClient.Disconnect();
            base.OnDestroy();
        }

        /// <summary>
        /// With a live client this only disconnects it, and the next hangar tick calls
        /// ReconnectLobby; without one it makes a new client and starts the login path from its
        /// first step.
        /// </summary>
        public void ReInitClient()
        {
            if (PhotonClient != null)
            {
                PhotonClient.Disconnect();
            }
            else
            {
                PhotonClient = new Client();
                StartPhotonConnect();
            }
        }

        /// <summary>
        /// The last two steps are appended by WaitForPingDone only after a region is chosen, so the
        /// master connection is never tried without bestServer.
        /// </summary>
        private void StartPhotonConnect()
        {
            photonConnectPath = new ContinuesPath();
            photonConnectPath.Add(ConnectToNameServer);
            photonConnectPath.Add(WaitForServerListRecied);
            photonConnectPath.Add(PingServers);
            photonConnectPath.Add(WaitForPingDone);
        }

        /// <summary>
        /// Disconnects and reports once per run; it expects PhotonClient to be set, which holds for
        /// its callers, all of them path steps that use the client.
        /// </summary>
        private void Fail(FailStatusEnum status)
        {
            if (failed) return;
            failed = true;
            PhotonClient.Disconnect();
            Debug.LogWarningFormat("Login failed: " + status);
            Analytics.LogLogin("Fail", status.ToString());
        }

        private Statuses ConnectToNameServer(ContinuesPath p)
        {
            if (PhotonClient.ConnectToNameServer())
                return Statuses.Next;
            Fail(FailStatusEnum.PhotonNameServerConnectError);
            return Statuses.Error;
        }

        /// <summary>
        /// Fails with a name-server error once p.DeltaF passes 3 without a complete region list.
        /// </summary>
        private Statuses WaitForServerListRecied(ContinuesPath p)
        {
            if (PhotonClient.IsServersRecived && PhotonClient.AvailableRegions != null && PhotonClient.AvailableRegionsServers != null)
                return Statuses.Next;
            if (p.DeltaF > 3)
            {
                Fail(FailStatusEnum.PhotonNameServerConnectError);
                return Statuses.Error;
            }
            return Statuses.Wait;
        }

        /// <summary>
        /// AvailableRegions and AvailableRegionsServers are read as parallel arrays, index i in
        /// both naming the same region.
        /// </summary>
        private Statuses PingServers(ContinuesPath p)
        {
            bestServer = null;

            for (int i = 0; i < PhotonClient.AvailableRegionsServers.Length; i++)
            {
                try
                {
                    ServerInfo info = new ServerInfo();
                    info.region = PhotonClient.AvailableRegions[i];
                    var address = PhotonClient.AvailableRegionsServers[i];
                    // Addresses are taken as host:port; only the host is resolved, and the first
                    // DNS address is the one pinged.
                    var host = address.Split(':')[0];
                    info.ip = Dns.GetHostEntry(host).AddressList[0].ToString();
                    info.ping = new Ping(info.ip);
                    // infos is not cleared on entry: WaitForPingDone, or the error below, has
                    // cleared it on the previous run.
                    infos.Add(info);
                }
                catch (Exception e)
                {
                    // Any error, in DNS or in starting a ping, aborts the whole step instead of
                    // skipping that region.
                    Debug.LogWarning(string.Format("Exception while adding a region. {0}: {1}", PhotonClient.AvailableRegions[i], e.Message));
                    // The pings already started are dropped, as WaitForPingDone does.
                    infos.ForEach(o => o.ping.DestroyPing());
                    infos.Clear();
                    Fail(FailStatusEnum.PhotonPingFail);
                    return Statuses.Error;
                }
            }
            return Statuses.Next;
        }

        private Statuses WaitForPingDone(ContinuesPath p)
        {
            // Waits until every ping is done or p.DeltaF reaches 3; after that, unfinished pings
            // are read as they stand.
            if (!infos.All(o => o.ping.isDone) && p.DeltaF < 3)
                return Statuses.Wait;

            foreach (var o in infos)
            {
                // Unity's Ping.time is -1 while unfinished, which the filter below rejects; for
                // example eu 45, us 180 and asia -1 choose eu, and if every latency is 0, -1 or at
                // least 220, none is chosen.
                o.latency = o.ping.time;
                o.ping.DestroyPing();
            }

			// сначала пробуем любой из ближайших, с плохим пингом не используем
			bestServer = infos.OrderBy(o => o.latency).FirstOrDefault(o => o.latency > 0 && o.latency < 220);
	        
	        // Pings are destroyed and the list emptied before either outcome, so the next
	        // PingServers run starts from an empty list.
	        infos.ForEach(o => o.ping.DestroyPing());
	        infos.Clear();
            // если не получается присоединится
            if (bestServer == null)
            {
                Debug.LogWarning("Can't choose best server");
                Fail(FailStatusEnum.PhotonPingFail);
                return Statuses.Error;
            }
            
            // The chosen region name is also stored in the app data under hangar_info.
            Main.Instance.Data.Set("hangar_info", bestServer.region);

            // соединяемся
            photonConnectPath.Add(TryingConnectToRegionMaster);
            photonConnectPath.Add(WaitForConnect);
            return Statuses.Next;
        }

        /// <summary>
        /// Sets identity and custom authentication, then starts the master connection; this step
        /// returns only Next or Error, never Wait.
        /// </summary>
        private Statuses TryingConnectToRegionMaster(ContinuesPath p)
        {
            if (p.DeltaF > 10)
            {
                Fail(FailStatusEnum.PhotonRegionMasterConnectError);
                return Statuses.Error;
            }

            // The nickname also serves as the Photon user id, while uid and pwd from the stored
            // credentials go as auth parameters.
            PhotonClient.NickName = CharacterData.Instance.Info.Nickname;
            PhotonClient.AppVersion = Main.ActualProtocolVersion;
            PhotonClient.AuthValues = new AuthenticationValues()
            {
                UserId = CharacterData.Instance.Info.Nickname,
                AuthType = CustomAuthenticationType.Custom
            };
            PhotonClient.AuthValues.AddAuthParameter("uid", CharacterData.Instance.Info.Credentials.Uid);
            PhotonClient.AuthValues.AddAuthParameter("pwd", CharacterData.Instance.Info.Credentials.Pwd);

            var region = bestServer.region;

            if (PhotonClient.ConnectToRegionMaster(region))
            {
                Debug.Log("Connected To RegionMaster " + region);
                return Statuses.Next;
            }
            Fail(FailStatusEnum.PhotonRegionMasterConnectError);
            return Statuses.Error;
        }

        /// <summary>
        /// Finishes the login at JoinedLobby, the same state Connected checks; once p.DeltaF passes
        /// 10 it fails with a lobby error.
        /// </summary>
        private Statuses WaitForConnect(ContinuesPath p)
        {
            if (p.DeltaF > 10)
            {
                Fail(FailStatusEnum.PhotonLobbyConnectError);
                return Statuses.Error;
            }
            if (PhotonClient.State == ExitGames.Client.Photon.LoadBalancing.ClientState.JoinedLobby)
            {
                Debug.LogWarning("Online client READY");
                return Statuses.Next;
            }
            return Statuses.Wait;
        }
    }

    public class RoomSettings
    {
        /// <summary>
        /// Defaults: empty map key, open at start, default lobby type with no name, team
        /// deathmatch.
        /// </summary>
        public RoomSettings()
        {
            MapKey = string.Empty;
            IsOpenAtStart = true;
            Lobby = new TypedLobby(null, LobbyType.Default);
            GameType = GameTypeEnum.TeamDeathmatch;
        }

        public string MapKey { get; set; }

        public bool Hidden { get; set; }

        public int Difficulty { get; set; }

        public GameTypeEnum GameType { get; set; }

        public string[] PropsVisibleInLobby { get; set; }

        public TypedLobby Lobby { get; set; }

        public bool IsRandomMap { get; set; }

        public List<string> AvailabeMaps { get; set; }

        public bool IsOpenAtStart { get; set; }
        
        public SquadPlayerInfo[] ExpectedFriends { get; set; }

        /// <summary>
        /// Rooms are always created open, visible and for 4 players; IsOpenAtStart only sets the
        /// Opened property that lobby listings can read.
        /// </summary>
        public RoomOptions GetRoomOptions()
        {
            var roomOptions = new RoomOptions();
            roomOptions.IsOpen = true;
            roomOptions.IsVisible = true;
            roomOptions.MaxPlayers = 4;
            // Only these keys show in the lobby; EndTime, FirstBlood, Hash and EF stay inside the
            // room.
            roomOptions.CustomRoomPropertiesForLobby = new[] { "Elo","Level", "MapKey", "GameType" , "Opened", };
            roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable();

            // Rating modes publish the creator's Elo as a float, other modes the PvP combat level,
            // so a room carries only one of the two keys.
            if (GameTypeInfo.IsRating(GameType))
                roomOptions.CustomRoomProperties.Add("Elo", (float)CharacterData.Instance.Info.Rating.Elo);
            else
                roomOptions.CustomRoomProperties.Add("Level", CharacterData.Instance.CombatLevelPvP);

            roomOptions.CustomRoomProperties.Add("EndTime", (long)int.MaxValue);
            roomOptions.CustomRoomProperties.Add("MapKey", MapKey);
            roomOptions.CustomRoomProperties.Add("GameType", (int)GameType);
            roomOptions.CustomRoomProperties.Add("FirstBlood", false);
            roomOptions.CustomRoomProperties.Add("Opened", IsOpenAtStart);
            // Unity's integer Range excludes its upper bound, so the value is from 0 to
            // int.MaxValue minus one.
            roomOptions.CustomRoomProperties.Add("Hash", UnityEngine.Random.Range(0, int.MaxValue));
            roomOptions.CustomRoomProperties.Add("EF", ExpectedFriends);

            return roomOptions;
        }
    }
    
    public class ServerInfo : IDisposable
    {
        public string region; //< Like "eu"
	    public int latency;
        public string ip;
        public Ping ping;

        public override string ToString()
        {
            return string.Format("ServerInfo[region={0}, latency={1}, ip=`{2}`]", this.region, this.latency, this.ip);
        }
        /// <summary>
        /// Destroys the ping when one was started.
        /// </summary>
        public void Dispose()
        {
            if (ping != null) ping.DestroyPing();
        }
    }

}
