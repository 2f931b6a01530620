// Stand-in for Photon Chat's ChatState (the stand-in connects straight to one front end).
namespace ExitGames.Client.Photon.Chat
{
    public enum ChatState
    {
        Uninitialized,
        ConnectingToFrontEnd,
        ConnectedToFrontEnd,
        Disconnected
    }
}
