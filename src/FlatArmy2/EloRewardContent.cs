/*
 * Reward entry that turns positive Tags and Gold amounts into icon and "+amount" text pairs, and
 * uses DisplayText as its name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	public class EloRewardContent : IRewardItem
	{
		public int Tags { get;set; }

		public int Gold { get;set; }

		public Sprite Icon { get; set;}

		public string DisplayText{ get; set; }

		public string DisplayName
		{
			get { return DisplayText; }
		}

		public List<KeyValuePair<Sprite, string>> Rewards
		{
			get 
			{ 
				var result = new List<KeyValuePair<Sprite, string>>();
				if (Tags > 0) {
					result.Add (new KeyValuePair<Sprite, string> (Helper.GetCurrencyIcon (CurrencyEnum.Tags), '+' + Tags.ToString ()));
				}
				if (Gold > 0) {
					result.Add (new KeyValuePair<Sprite, string> (Helper.GetCurrencyIcon (CurrencyEnum.Gold), '+' + Gold.ToString ()));
				}
				// When neither amount is positive, one pair of nulls is added, so Rewards never
				// returns an empty list.
				if (result.Count == 0)
				{
					result.Add(new KeyValuePair<Sprite, string>(null, null));
				}
				return result; 
			}
		}
	}
}
