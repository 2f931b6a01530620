// Stand-in for Photon LoadBalancing's TypedLobby and LobbyType: plain values (the stand-in server has one lobby).
namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum LobbyType : byte
    {
        Default = 0,
        SqlLobby = 2,
        AsyncRandomLobby = 3
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();

        public TypedLobby()
        {
            Name = string.Empty;
            Type = LobbyType.Default;
        }

        public TypedLobby(string name, LobbyType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; }

        public LobbyType Type { get; set; }
    }
}
