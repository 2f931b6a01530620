/*
 * Wraps an amount of Tags or Gold for display through localized soft and hard currency texts. It
 * also converts between the two with the Tags_for_gold rate from the Currency stats.
 */
using System;





using UnityEngine;

using DalriVex.FlatArmy2.Character;

using DalriVex.FlatArmy2.Stuff;



namespace DalriVex.FlatArmy2.Stuff

{
	public class CurrencyItem : IDisplayItem

	{

		Sprite icon;



		public CurrencyItem(CurrencyEnum type, int amount)
		{

			this.CurrencyType =  type;

			this.Amount = amount;

			// The icon is looked up once here, so changing CurrencyType later leaves it unchanged.
			this.icon = Helper.GetCurrencyIcon(type);

		}



		public CurrencyEnum CurrencyType { get; set; }

		public int Amount { get; set; }

		public string DisplayDesc
		{
			get
			{
				switch (this.CurrencyType)
				{
					case CurrencyEnum.Tags:
                        {
							return string.Format("{0} {1}", this.Amount.ToString(), L._("soft_name"));
                        }

					case CurrencyEnum.Gold:
                        {
							return string.Format("{0} {1}", this.Amount.ToString(), L._("hard_name"));
                        }

					// Any currency other than Tags or Gold throws here, and likewise in
					// DisplayName and Key.
					default:
						throw new Exception("Wrong currency type");
				}
			}
		}

		public string DisplayName
		{
			get
			{
				switch (this.CurrencyType)
				{
					case CurrencyEnum.Tags:
						{
							return L._("soft_value", this.Amount);
						}

					case CurrencyEnum.Gold:
						{
							return L._("hard_value", this.Amount);
						}

					default:
						throw new Exception("Wrong currency type");
				}
			}
		}

		public Sprite Icon
		{
			get
			{
				return this.icon;
			}
		}

		public string Key
		{
			get
			{
				switch (this.CurrencyType)
				{
					case CurrencyEnum.Tags:
						{
							return "tags";
						}

					case CurrencyEnum.Gold:
						{
							return "gold";
						}

					default:
						throw new NotImplementedException();
				}
			}
		}

		public Rarity Rarity
		{
			get
			{
				return Rarity.Rare;
			}
		}


		public static int ConvertGoldToTags(float gold, bool round = false)
		{
			// Multiplies by the rate. With round set, the int cast truncates to a multiple of ten
			// before rounding, so 47.3 tags becomes 40 instead of 47.
			float tags = gold * StuffHolder.Stats.GetFloat("Currency", "Tags_for_gold");
			if (round)
			{
				tags = (int)(tags / 10) * 10;
            }
			return Mathf.RoundToInt(tags);
		}

		public static int ConvertTagsToGold(float tags, bool round = false)
		{
			// Divides by the same rate, so it reverses ConvertGoldToTags up to rounding, and round
			// truncates to a multiple of ten in the same way.
			float gold = tags / StuffHolder.Stats.GetFloat("Currency", "Tags_for_gold");
			if (round)
			{
				gold = (int)(gold / 10) * 10;
			}
			return Mathf.RoundToInt(gold);
		}
	}

}
