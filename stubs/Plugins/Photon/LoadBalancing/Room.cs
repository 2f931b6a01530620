// Stand-in for Photon LoadBalancing's Room: the client's view of a room (players, custom properties, master).
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class Room
    {
        protected internal Room(string roomName, RoomOptions options)
        {
            Name = roomName;
            Players = new Dictionary<int, Player>();
            CustomProperties = new Hashtable();
            IsOpen = true;
            IsVisible = true;
            if (options != null)
            {
                IsOpen = options.IsOpen;
                IsVisible = options.IsVisible;
                MaxPlayers = options.MaxPlayers;
                PropertiesListedInLobby = options.CustomRoomPropertiesForLobby;
                CustomProperties.MergeStringKeys(options.CustomRoomProperties);
            }
        }

        public string Name { get; internal set; }

        // Plain values here; the stand-in server keeps what the room was created with.
        public bool IsOpen { get; set; }

        public bool IsVisible { get; set; }

        public byte MaxPlayers { get; set; }

        public string[] PropertiesListedInLobby { get; private set; }

        public Hashtable CustomProperties { get; private set; }

        public Dictionary<int, Player> Players { get; private set; }

        public int PlayerCount
        {
            get { return Players.Count; }
        }

        public int MasterClientId { get; protected internal set; }

        public string[] ExpectedUsers { get; protected internal set; }

        public bool IsLocalClientInside { get; set; }

        protected internal LoadBalancingClient LoadBalancingClient { get; set; }

        // Merged here at once (offline too); inside a room of the stand-in server the other clients get them too.
        // expectedProperties (a compare-and-set) is not checked.
        public virtual void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null, bool webForward = false)
        {
            if (propertiesToSet == null)
            {
                return;
            }
            CustomProperties.MergeStringKeys(propertiesToSet);
            if (LoadBalancingClient != null)
            {
                LoadBalancingClient.SendProperties(0, propertiesToSet);
            }
        }

        public Player GetPlayer(int id)
        {
            Player player;
            Players.TryGetValue(id, out player);
            return player;
        }

        // A room with no master yet (the offline one, made without a server) takes its first actor (ID > 0) as master.
        protected internal virtual Player StorePlayer(Player player)
        {
            Players[player.ID] = player;
            player.RoomReference = this;
            if (MasterClientId <= 0 && player.ID > 0)
            {
                MasterClientId = player.ID;
            }
            return player;
        }

        protected internal virtual void RemovePlayer(Player player)
        {
            Player stored;
            if (Players.TryGetValue(player.ID, out stored) && stored == player)
            {
                Players.Remove(player.ID);
            }
            player.RoomReference = null;
        }

        // Called by LoadBalancingClient.Service(float) while this is the current room.
        public virtual void Service(float delta)
        {
        }

        public override string ToString()
        {
            return string.Format("Room '{0}' {1} players", Name, Players.Count);
        }
    }
}
