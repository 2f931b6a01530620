using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// A player the master client simulates (a bot), known to every client through the Npc events.
    /// Its custom properties travel in NpcCustomProperties events, since the server knows no such
    /// actor.
    /// </summary>
    public abstract class NpcPlayer : GamePlayer
    {
        protected NpcPlayer(LoadBalancingClient client, string name, int actorID)
            : base(name, actorID, false, null)
        {
            PhotonClient = (Client)client;
        }

        protected Client PhotonClient { get; private set; }

        /// <summary>
        /// True on the master client, which runs the NPC.
        /// </summary>
        protected bool IsOwner
        {
            get { return PhotonClient.LocalPlayer.IsMasterClient; }
        }

        public override void OnJoinRoom()
        {
            Init();
        }

        public override void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null, bool webForward = false)
        {
            base.SetCustomProperties(propertiesToSet, expectedProperties, webForward);
            if (IsOwner)
            {
                PhotonClient.SendNpcCustomProperties(this);
            }
        }
    }
}
