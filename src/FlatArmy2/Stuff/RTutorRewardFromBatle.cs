/*
 * Loads rows from TutorBattleReward.csv data into StuffHolder.TutorRewardFromBatle, replacing
 * whatever list was stored before.
 */
using DalriVex.Center;

using DalriVex.FlatArmy2.Stuff;



namespace DalriVex.FlatArmy2.Stuff

{
	[RecieveFrom("TutorBattleReward.csv")]

	class RTutorRewardFromBatle : BaseReceiver

	{
		public override void Recieve (string data)

		{
			StuffHolder.TutorRewardFromBatle = LoadData<StuffTutorRewardFromBatle>(data);
		}

	}

}
