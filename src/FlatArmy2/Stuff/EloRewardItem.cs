/*
 * One row of rating reward data: an index with a soft and a hard currency amount, each tied to a
 * column label.
 */
using DalriVex.FlatArmy2.Stuff;



namespace DalriVex.FlatArmy2.Stuff

{

	public class EloRewardItem : BaseStuffItem

	{

		[DataName("Index")]

		public int Index { get; set; }

		[DataName("Rewards Soft")]

		public int SoftReward { get; set; }

		[DataName("Rewards Hard")]

		public int HardReward { get; set; }

	}

}
