/*
 * Reads WeaponLevelRewards.csv data twice: once as typed reward rows, and once as raw column
 * dictionaries to collect each row's two overcap rewards. Both lists are then stored in
 * StuffHolder.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using DalriVex.Center;

using DalriVex.FlatArmy2.Character.Inventory;

using DalriVex.FlatArmy2.Stuff;



namespace DalriVex.FlatArmy2.Stuff

{
	[RecieveFrom("WeaponLevelRewards.csv")]

	class RWeaponLevelRewards : BaseReceiver

	{

		public override void Recieve (string data)

		{

			var rewards = LoadData<WeaponLevelReward> (data);
			var csv = CsvReader.SplitCsvGrid(data);
			var items = ReadToDict(csv);
			var maxLevelRewards = new List<WeaponMaxLevelReward>(items.Count);
            foreach (var item in items)
            {
				// A row without either overcap column is logged and skipped.
				if (!item.ContainsKey("reward_overcap_1") || !item.ContainsKey("reward_overcap_2"))
				{
					UnityEngine.Debug.LogWarning("WeaponLevelReward data dont have overcapmrewards");
					continue;
				}
				try
				{
					var rew = new WeaponMaxLevelReward();
					if (!string.IsNullOrEmpty(item["reward_overcap_1"]))
						rew.Add((WeaponRewardEnum)Enum.Parse(typeof(WeaponRewardEnum), item["reward_overcap_1"]));
					if (!string.IsNullOrEmpty(item["reward_overcap_2"]))
						rew.Add((WeaponRewardEnum)Enum.Parse(typeof(WeaponRewardEnum), item["reward_overcap_2"]));
					// A row with both cells empty adds nothing, so positions here need not match
					// positions in rewards.
					if (rew.Count > 0)
						maxLevelRewards.Add(rew);
				}
                catch (Exception e)
                {
					UnityEngine.Debug.LogException(e);
                }
            }

            StuffHolder.WeaponLevelRewards = rewards;
			StuffHolder.MaxLevelWeaponQuestRewards = maxLevelRewards;
		}

	}

}
