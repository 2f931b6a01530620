// Stand-in for Photon LoadBalancing's ClientState. The stand-in goes Joining -> Joined without a game-server step.
namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum ClientState
    {
        PeerCreated,
        ConnectingToNameServer,
        ConnectedToNameServer,
        ConnectingToMasterserver,
        ConnectedToMaster,
        JoinedLobby,
        Joining,
        ConnectedToGameserver,
        Joined,
        Leaving,
        Disconnected
    }
}
