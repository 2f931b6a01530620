/*
 * Loads battle reward rows as StuffBattleReward items into StuffHolder.ChestsCount.
 */
using DalriVex.Center;

namespace DalriVex.FlatArmy2.Stuff
{
    [RecieveFrom("Battle_rewards.csv")]
    class RBattleReward : BaseReceiver
	{
		public override void Recieve(string data)
		{
            StuffHolder.ChestsCount = LoadData<StuffBattleReward>(data);
		}
	}
}
