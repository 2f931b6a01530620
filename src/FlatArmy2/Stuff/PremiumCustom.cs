/*
 * Shows a premium reward: its name passes Amount into the "premium_reward_amount" text, and its
 * description uses "item_desc_" plus the caller-set Key. Rarity is fixed at Rare.
 */
using UnityEngine;



using DalriVex.FlatArmy2.Stuff;



namespace DalriVex.FlatArmy2.Stuff

{
	public class PremiumCustom : IDisplayItem

	{

		public int Amount
		{ get; set; }



		public string DisplayName
		{
			get
			{
				return L._("premium_reward_amount", this.Amount);
			}
		}



		public string DisplayDesc
		{
			get
			{
				return L._("item_desc_" + this.Key);
			}
		}



		public string Key
		{ get; set; }



		public Sprite Icon
		{ get; set; }



		public Rarity Rarity
		{
			get
			{
				return Rarity.Rare;
			}
		}

	}

}
