/*
 * Picks the reward for an opened battle chest. Each chest kind is registered once with its reward
 * type and rarity. GetReward counts down a saved counter per kind on every call, collects the
 * kinds whose counter has run out plus the tag chest that is always offered, draws one and resets
 * only its counter. GetRewardFromTable instead builds a fixed reward from the table row matched to
 * the player's opened-chest count. Per-kind counts and currency amounts come from the table row
 * for the player's level, capped at 30.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2.Character
{
	public class BattleReward: BaseSaveObject
	{
		/// <summary>
		/// Saved countdown per chest kind. An entry is created from CountInLevel the first time its
		/// kind is seen, and only the kind that is handed out gets reset.
		/// </summary>
		[SaveValue]
		Dictionary<ChestContainEnum, int> ChestDict = new Dictionary<ChestContainEnum, int>();
		/// <summary>
		/// Static description of each kind. The constructor rebuilds it, so it is not saved.
		/// </summary>
		Dictionary<ChestContainEnum, ChestInfo> chestInfo = new Dictionary<ChestContainEnum, ChestInfo>();
		public BattleReward()
		{
			AddChestRewarType(ChestContainEnum.CommonToken, ChestRewardEnum.Token, Rarity.Common);
			AddChestRewarType(ChestContainEnum.UncommonToken, ChestRewardEnum.Token, Rarity.Uncommon);
			AddChestRewarType(ChestContainEnum.RareToken, ChestRewardEnum.Token, Rarity.Rare);

			AddChestRewarType(ChestContainEnum.CommonParts, ChestRewardEnum.Parts, Rarity.Common);
			AddChestRewarType(ChestContainEnum.UncommonParts, ChestRewardEnum.Parts, Rarity.Uncommon);
			AddChestRewarType(ChestContainEnum.RareParts, ChestRewardEnum.Parts, Rarity.Rare);

			AddChestRewarType(ChestContainEnum.PremRareToken, ChestRewardEnum.Token, Rarity.Rare);
			AddChestRewarType(ChestContainEnum.PremRareParts, ChestRewardEnum.Parts, Rarity.Rare);
			AddChestRewarType(ChestContainEnum.PremUncommonParts, ChestRewardEnum.Parts, Rarity.Uncommon);

			AddChestRewarType(ChestContainEnum.PremGold, ChestRewardEnum.Gold, Rarity.Uncommon);
			AddChestRewarType(ChestContainEnum.Gold, ChestRewardEnum.Gold, Rarity.Uncommon);

			AddChestRewarType(ChestContainEnum.Tag, ChestRewardEnum.Tags, Rarity.Uncommon);
			AddChestRewarType(ChestContainEnum.PremTag, ChestRewardEnum.Tags, Rarity.Uncommon);
		}

		void AddChestRewarType(ChestContainEnum type, ChestRewardEnum reward, Rarity rarity)
		{
			// Dictionary.Add throws if the same kind is registered twice.
			chestInfo.Add(type,new ChestInfo(type,reward,rarity));
		}
		public IDisplayItem GetRewardFromTable()
		{
			// Picks the row whose chest number equals the count of chests opened so far.
			var data = StuffHolder.TutorRewardFromBatle.FirstOrDefault((StuffTutorRewardFromBatle o)=> o.ChestNubmer == CharacterData.Instance.OpenChestCount);
			// A reward type that does not parse falls back to Tags.
			var type = Helper.StringToEnum(data.TypeReward, ChestRewardEnum.Tags);
			IDisplayItem chest = null;
			if(type == ChestRewardEnum.Token)
			{
				chest = new TokenInventoryItem(data.SubType,1);
			}else if(type == ChestRewardEnum.Parts)
			{
				var rarity = Helper.StringToEnum(data.Rarity,Rarity.Common);
				// The table subtype is shifted down by one, so a SubType of 1 gives ItemSubtype 0.
				chest = new InventoryItem(){ Rarity = rarity, ItemSubtype = data.SubType -1,Amount = 1};
			}else if(type == ChestRewardEnum.Gold)
			{
				chest = new CurrencyItem(CurrencyEnum.Gold,data.Ammount);
			}else if(type == ChestRewardEnum.Tags)
			{
				chest = new CurrencyItem(CurrencyEnum.Tags,data.Ammount);
			}

			return chest;
		}
		public IDisplayItem GetReward(bool isPrem)
		{
			List<ChestInfo> dueChests = new List<ChestInfo>(){chestInfo[isPrem ? ChestContainEnum.PremTag : ChestContainEnum.Tag]};
			foreach(var key in Helper.GetEnumValues<ChestContainEnum>())
			{
				if(chestInfo[key].IsPremium == isPrem)
				{
					if(!ChestDict.ContainsKey(key))
					{
						// Seeding here uses the level count current at first use, and later level
						// changes only apply once the kind is reset.
						ChestDict.Add(key,chestInfo[key].CountInLevel);
					}
					// With a CountInLevel of 10, the first call stores 10 and drops it to 9, and
					// the tenth call brings it to 0, making the kind due. A due kind that is not
					// drawn keeps falling below zero and stays due.
					ChestDict[key]--;
					if(ChestDict[key] <= 0)
					{
						dueChests.Add(chestInfo[key]);
					}
				}
			}

			// Only the group with the largest CountInLevel is drawn from, so the rarest due chest
			// type wins over more frequent ones; the Tag chest seeded into dueChests keeps First
			// from running on an empty sequence.
			var chestType = Helper.GetRandomValue(dueChests.GroupBy(o => o.CountInLevel).OrderByDescending(o => o.Key).First());
			// Resets only the drawn kind back to its full level count.
			ChestDict[chestType.TypeChest] = chestType.CountInLevel;

			return chestType.CreateReward();
		}

		class ChestInfo
		{
			public ChestContainEnum TypeChest;
			ChestRewardEnum TypeReward;
			Rarity Rarity;
			public ChestInfo(ChestContainEnum type, ChestRewardEnum reward, Rarity rarity)
			{
				TypeChest = type;
				TypeReward = reward;
				Rarity = rarity;
			}
			/// <summary>
			/// Clamps the level to 30 and re-reads the table on every access, so level 42 uses the
			/// row for level 30.
			/// </summary>
			StuffBattleReward GetStuffBattleRewardFromPlayerLevel => StuffHolder.ChestsCount.FirstOrDefault((StuffBattleReward o)=> o.Level == ((int)CharacterData.Instance.Info.Level < 30 ? (int)CharacterData.Instance.Info.Level : 30));
			public int CountInLevel
			{
				get
				{
					int result = 0;
					// A kind missing from the row counts as 0. In GetReward it is then due on
					// every call but ranks lowest when grouping.
					if(GetStuffBattleRewardFromPlayerLevel.ChestsLevelCount.ContainsKey((int)TypeChest))
					{
						result = GetStuffBattleRewardFromPlayerLevel.ChestsLevelCount[(int)TypeChest];
					}
					return result;
				}
			}
			public int GetTagsCount
			{
				get
				{
					// These reads use fixed keys instead of the chest kind's own value, so gold
					// and tag amounts come from the same row entries whatever kind asks.
					return IsPremium ? GetStuffBattleRewardFromPlayerLevel.ChestsLevelCount[15]
					:GetStuffBattleRewardFromPlayerLevel.ChestsLevelCount[13];
				}
			}
			public int GetGoldCount
			{
				get
				{
					return GetStuffBattleRewardFromPlayerLevel.ChestsLevelCount[14];
				}
			}
			public bool IsPremium
			{
				get{ return TypeChest == ChestContainEnum.PremTag || TypeChest == ChestContainEnum.PremGold
				||TypeChest == ChestContainEnum.PremRareParts || TypeChest == ChestContainEnum.PremRareToken ||
					 TypeChest == ChestContainEnum.PremUncommonParts;}
			}
			public IDisplayItem CreateReward()
			{
				IDisplayItem chest = null;
				if(TypeReward == ChestRewardEnum.Token)
				{
					chest = TokenInventoryItem.GenerateRandom(Rarity);
				}else if(TypeReward == ChestRewardEnum.Parts)
				{
					int subtype = UnityEngine.Random.Range(0,3);
					if(Rarity == Rarity.Rare || Rarity == Rarity.Uncommon)
					{
						// Uncommon and rare parts split the roll into bands of 0.3. For example,
						// 0.45 / 0.3 = 1.5 truncates to subtype 1.
						subtype = (int)(UnityEngine.Random.Range(0f,1f) / 0.3f);
					}
					chest = new InventoryItem(){ Rarity = Rarity, ItemSubtype = subtype,Amount = 1};
				}else if(TypeReward == ChestRewardEnum.Gold)
				{
					chest = new CurrencyItem(CurrencyEnum.Gold,GetGoldCount);
				}else if(TypeReward == ChestRewardEnum.Tags)
				{
					chest = new CurrencyItem(CurrencyEnum.Tags,GetTagsCount);
				}
				return chest;
			}
		}

	}
}
