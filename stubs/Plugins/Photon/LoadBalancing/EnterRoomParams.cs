// Stand-in for Photon LoadBalancing's EnterRoomParams: what the last create/join asked for.
namespace ExitGames.Client.Photon.LoadBalancing
{
    public class EnterRoomParams
    {
        public string RoomName { get; set; }

        public RoomOptions RoomOptions { get; set; }

        public TypedLobby Lobby { get; set; }

        public string[] ExpectedUsers { get; set; }
    }
}
