/*
 * Shows a premium item. Unlike PremiumCustom, the name key embeds the amount, so Amount 7 reads
 * "item_name_7_d_premium".
 */
using UnityEngine;



using DalriVex.FlatArmy2.Stuff;



namespace DalriVex.FlatArmy2.Stuff

{
	public class PremiumItem : IDisplayItem

	{

		public int Amount

		{ get; set; }



		public string DisplayName
		{
			get
			{
				return L._(string.Format("item_name_{0}_d_premium", this.Amount));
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
