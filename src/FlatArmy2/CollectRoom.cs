/*
 * A game room that, on each bonus update, runs the base bonus logic and then spawns Collect items
 * through SpawnItem with the "collect_spawn_time" key and 6, except while the tutorial still needs
 * registration.
 */
using ExitGames.Client.Photon.LoadBalancing;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy2
{
    public class CollectRoom : GameRoom
    {
        public CollectRoom(string roomName, RoomOptions options) : base(roomName, options)
        {
        }

        protected override void UpdateBonuses()
        {
            base.UpdateBonuses();
            if (CharacterData.Instance.TutorialNeedRegistration)
            {
                return;
            }
            SpawnItem(BonusTypeEnum.Collect, "collect_spawn_time", 6);
        }
    }
}
