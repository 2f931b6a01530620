/*
 * Reward entry for a level-up, named by the localized "got_new_level" string and with no icon; its
 * Rewards list starts empty and can be replaced.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	public class LevelUpContent : IRewardItem
	{
		public LevelUpContent()
		{
			Rewards = new List<KeyValuePair<Sprite, string>>();
		}
		public int Level { get; set; }

		public int CountNewSkills { get; set; }

		public int CountNewMods { get; set; }

		public string DisplayName
		{
			get { return L._("got_new_level"); }
		}

		public Sprite Icon
		{
			get { return null; }
		}

		public List<KeyValuePair<Sprite, string>> Rewards
		{
			get;
			set;
		}
	}
}
