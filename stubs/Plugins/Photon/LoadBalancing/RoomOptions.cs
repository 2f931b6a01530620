// Stand-in for Photon LoadBalancing's RoomOptions: plain values.
namespace ExitGames.Client.Photon.LoadBalancing
{
    public class RoomOptions
    {
        public RoomOptions()
        {
            IsOpen = true;
            IsVisible = true;
        }

        public bool IsOpen { get; set; }

        public bool IsVisible { get; set; }

        // 0 means no limit.
        public byte MaxPlayers { get; set; }

        public Hashtable CustomRoomProperties { get; set; }

        public string[] CustomRoomPropertiesForLobby { get; set; }
    }
}
