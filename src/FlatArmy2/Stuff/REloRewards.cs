/*
 * Loads Elo reward rows as EloRewardItem entries into StuffHolder.EloRewards.
 */
using DalriVex.Center;

namespace DalriVex.FlatArmy2.Stuff
{
    [RecieveFrom("Elo_rewards.csv")]
    class REloRewards : BaseReceiver
	{
		public override void Recieve(string data)
		{
            StuffHolder.EloRewards = LoadData<EloRewardItem>(data);
		}
	}
}
