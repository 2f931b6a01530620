using ExitGames.Client.Photon;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// A player of another device: its state arrives in its custom properties and events, and it
    /// is shown by its avatar.
    /// </summary>
    public class RemotePlayer : GamePlayer
    {
        public RemotePlayer(string name, int actorID, Hashtable actorProperties)
            : base(name, actorID, false, actorProperties)
        {
        }

        public override void OnJoinRoom()
        {
            Init();
        }
    }
}
