using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// A pickup on the map (tag "bonus"). During a match the first living player within
    /// PickupRadius of it takes it: the pickup is gone on every client, and the client that owns
    /// the player applies it.
    /// </summary>
    public class MapPickupBonus : MonoBehaviour
    {
        public const float PickupRadius = 0.6f;

        public GameRoom.BonusTypeEnum bonusType;

        protected GamePlayer Collector { get; private set; }

        void Update()
        {
            var client = Main.Instance.PhotonClient;
            if (client == null || client.CurrentRoom == null || client.CurrentRoom.GameStatus != GameRoom.GameStatusEnum.Started)
            {
                return;
            }
            Collector = client.CurrentRoom.GamePlayers.FirstOrDefault(p => p.Alive && Vector2.Distance(p.Position, transform.position) <= PickupRadius);
            if (Collector != null)
            {
                CollectBonus();
                _Destroy();
            }
        }

        protected virtual void CollectBonus()
        {
            Collector.TakeBonus(bonusType);
        }

        protected void _Destroy()
        {
            Destroy(gameObject);
        }
    }
}
