/*
 * A tutorial battle reward row read by column name: chest number, reward type, rarity as text,
 * subtype and amount.
 */
using DalriVex.FlatArmy2.Stuff;
using UnityEngine.Assertions;

public class StuffTutorRewardFromBatle : BaseStuffItem {

	[DataName("ChestNubmer")]
	public int ChestNubmer { get; set; }

	[DataName("TypeReward")]
	public string TypeReward { get; set; }

	[DataName("Rarity")]
	public string Rarity { get; set; }

	[DataName("SubType")]
	public int SubType { get; set; }

	[DataName("Ammount")]
	public int Ammount { get; set; }
}
