// Stand-in for Photon LoadBalancing's Player: an actor's number, name and custom properties, kept locally.
namespace ExitGames.Client.Photon.LoadBalancing
{
    public class Player
    {
        protected internal Player(string nickName, int actorID, bool isLocal, Hashtable actorProperties)
        {
            NickName = nickName;
            ID = actorID;
            IsLocal = isLocal;
            CustomProperties = new Hashtable();
            InternalCacheProperties(actorProperties);
        }

        public int ID { get; private set; }

        public string NickName { get; set; }

        public bool IsLocal { get; private set; }

        public Hashtable CustomProperties { get; protected internal set; }

        protected internal Room RoomReference { get; set; }

        public bool IsMasterClient
        {
            get { return RoomReference != null && RoomReference.MasterClientId == ID; }
        }

        // Takes properties received for this player (name and custom properties).
        public virtual void CacheProperties(Hashtable properties)
        {
            InternalCacheProperties(properties);
        }

        // Merged here at once; inside a room of the stand-in server the other clients get them too.
        // expectedProperties (a compare-and-set) is not checked.
        public virtual void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null, bool webForward = false)
        {
            if (propertiesToSet == null)
            {
                return;
            }
            CustomProperties.MergeStringKeys(propertiesToSet);
            if (RoomReference != null && RoomReference.LoadBalancingClient != null)
            {
                RoomReference.LoadBalancingClient.SendProperties(ID, propertiesToSet);
            }
        }

        internal void ChangeLocalID(int newID)
        {
            ID = newID;
        }

        private void InternalCacheProperties(Hashtable properties)
        {
            if (properties == null)
            {
                return;
            }
            var name = properties[ActorProperties.PlayerName] as string;
            if (name != null)
            {
                NickName = name;
            }
            CustomProperties.MergeStringKeys(properties);
        }

        public override string ToString()
        {
            return string.Format("#{0:00} '{1}'", ID, NickName);
        }
    }
}
