/*
 * Static registry of the game's table-driven data, such as stats, items, skills, shop sales, game
 * types and rewards, whose lists are assigned from outside through public setters. Init must run
 * first so that Stats, the localization tree and the special box exist before data is read into
 * them. UpdateStorage uses reflection to find every receiver type in this assembly and passes it
 * to SGStorage. PostLoading must follow once the lists are filled: it loads localization, sale
 * content, rotation indexes, in-app purchases and the legal texts. The private sale-offer builders
 * append derived ShopItems to Sales, and they snapshot Sales before they add to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FlatArmy2.Stuff.BaseStats;
using UnityEngine;
using DalriVex.Center;
using Object = UnityEngine.Object;
using DalriVex.Center.Storage;
using System.Reflection;

namespace DalriVex.FlatArmy2.Stuff
{
	public static class StuffHolder
	{
		public static BaseStats.BaseStats				Stats { get; set; }
		public static List<StuffArmor>					StuffArmor { get; set; }
		public static List<StuffWeapon>					StuffWeapons { get; set; }
		public static List<StuffSkill>					Skills { get; set; }
		public static List<StuffWeaponToken>			StuffTokens { get; set; }
		public static List<StuffTask>					StuffTasks { get; set; }
		public static List<ShopItem>					Sales { get; set; }
		public static List<GameTypeInfo>				GameTypes { get; set; }
		public static List<Map>							Maps { get; set; }
		public static List<EloRewardItem>				EloRewards { get; set; }
		public static List<WeaponLevelReward>			WeaponLevelRewards { get; set; }
		public static List<ExpRecordInterval>			LevelingSkills { get; set; }
		public static List<CharLevelingInfo>			LevelingCharacter { get; set; }
		public static List<WeaponMaxLevelReward>		MaxLevelWeaponQuestRewards { get; set; }
		public static List<CraftItemInfo>				CraftItemInfoList { get; set; }
		public static Dictionary<Rarity, List<ExpInterval>>		UpgradeWeaponInfo { get; set; }
		public static SimpleTree						LocalizationData { get; set; }
		public static List<StuffBattleReward>			ChestsCount { get; set; }
		public static List<StuffTutorRewardFromBatle>	TutorRewardFromBatle { get; set; }
		public static SpecialBoxInfo					SpecialBox { get; set; }
		public static BotConfigInfo						BotConfig { get; internal set; }
		public static List<AvgWeaponStatInfo>			AvgWeaponsStats { get; set; }

		/// <summary>
		/// Used both as the rotation group number that CalcRotationIndexes skips and as the
		/// multiplier that rounds offer prices to multiples of 10.
		/// </summary>
		public const int ROTATIONSWEAPONGROUP = 10;
		/// <summary>
		/// Rotation group given to the discounted armor offers; CalcRotationIndexes indexes this
		/// group.
		/// </summary>
		public const int ROTATIONSARMORGROUP = 5;

		public static string[] PrivacyPolicy {
			get {
				// Falls back to the "english" entry when the current language has no file; if
				// PostLoading has not run, the dictionary is null and this throws.
				return privacyPolicy.ContainsKey(L.Localization.CurrentLanguage) ? privacyPolicy[L.Localization.CurrentLanguage] : privacyPolicy["english"];
			}
		}

		private static Dictionary<string, string[]> privacyPolicy;


		public static string[] TermsOfUse {
			get {
				return termsOfUse.ContainsKey(L.Localization.CurrentLanguage) ? termsOfUse[L.Localization.CurrentLanguage] : termsOfUse["english"];
			}
		}

		private static Dictionary<string, string[]> termsOfUse;

		/// <summary>
		/// Must run before table data is parsed, because StuffWeapon.ReadDictionary reads Stats for
		/// launchers.
		/// </summary>
		public static void Init()
		{
			LocalizationData = new SimpleTree();
			Stats = new BaseStats.BaseStats();
			SpecialBox = new SpecialBoxInfo();
		}

		public static int RankedLevel()
		{
			int res = 0;
			// Takes MinLevel of the first rating-giving game type in list order; First throws
			// InvalidOperationException if none gives rating.
			List<GameTypeInfo> gt = GameTypes.Where(o => o.GivesRating).ToList();
			res = gt.First().MinLevel;
			return res;
		}

		public static CraftItemInfo CraftItemInfo(int playerLevel)
		{
            // An exact level match wins; otherwise the entry with the highest PlayerLevel is used,
            // e.g. entries for levels 1, 5 and 10 queried with 7 return the level-10 entry.
            // Returns null only if the list is empty.
            var res = CraftItemInfoList.FirstOrDefault(o => o.PlayerLevel == playerLevel);
            if (res == null)
            {
                res = CraftItemInfoList.OrderBy(o => o.PlayerLevel).LastOrDefault();
            }
			return res;
		}

		public static int GameTypeLevel(GameTypeEnum gameType)
		{
			int res = 0;
			// First throws InvalidOperationException when no game type of this kind is loaded.
			List<GameTypeInfo> gt = GameTypes.Where(o => o.Type == gameType).ToList();
			res = gt.First().MinLevel;
			return res;
		}

		public static void UpdateStorage()
		{
			// Keeps types that implement IDataReciever and carry RecieveFromAttribute directly,
			// since inherited attributes are not searched.
			var calls = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IDataReciever)) && t.GetCustomAttributes(typeof(RecieveFromAttribute), false).Any());
			SGStorage.Instance.UpdateStorage(new List<Type>(calls));
		}

		public static void PostLoading()
		{
			// The localization tree filled during loading is handed over first, before sale
			// content and in-app purchases are set up.
			L.Load(LocalizationData);

			Sales.ForEach(o => o.LoadContent());

			CalcRotationIndexes();

			LoadSkillGroups();

			// Only sales priced in real currency are passed on.
			IapManager.Init(Sales.Where(o => o.Currency == CurrencyEnum.Real));

			privacyPolicy = new Dictionary<string, string[]>();

			foreach(TextAsset file in Resources.LoadAll("Text/PrivacyPolicy").Select(o=> o as TextAsset))
			{
				// The lowercased file name is the language key. Text is split only on CRLF with
				// blank lines dropped, so a file with bare LF line endings stays one entry. Two
				// files whose names differ only in case make Add throw ArgumentException.
				privacyPolicy.Add(file.name.ToLower(), file.text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
			}

			termsOfUse = new Dictionary<string,string[]>();

			foreach(TextAsset file in Resources.LoadAll("Text/TermsOfUse").Select(o=> o as TextAsset))
			{
				termsOfUse.Add(file.name.ToLower(), file.text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
			}


		}



		static void LoadSkillGroups() {
			
		}

		static void MakeArmorSaleOffers()
		{
			// The multiplier comes from Stats and defaults to 0.7 when the entry is absent.
			float discount = Stats.GetFloat("Economy", "Armor_set_offer_multiplier", 0.7f);

			// ToArray takes a snapshot so that Sales.Add inside the loop does not invalidate the
			// enumeration.
			foreach (var saleItem in Sales.Where(o => o.Type == PurchaseType.Armor && o.Currency != CurrencyEnum.Real).ToArray())
			{
				
				// All is true for empty content too, so an armor sale with no content also gets an
				// offer.
				if (saleItem.Content.All (o => o is StuffArmor))
				{
					
					// With price 1000 and multiplier 0.7, the price is 10 * round(70) = 700 and
					// Discount is 30. The Id is shifted by 10000 so it differs from the source
					// sale.
					var newSale = new ShopItem {
						Enabled = true,
						Currency = saleItem.Currency,
						RawPrice =  ROTATIONSWEAPONGROUP * Mathf.RoundToInt(saleItem.RawPrice * discount *0.1f) ,
						Id = saleItem.Id + 10000,
						Key = saleItem.Key + "_rotation",
						FakeDisplayKey = saleItem.Key,
						Discount = (int)(100 - (discount * 100)),
						RotationGroup = ROTATIONSARMORGROUP,
						Tab = TabEnum.Special,
					};

					newSale.LoadContent();
					Sales.Add(newSale);

				}
			}

			
		}

		static void CalcRotationIndexes() {
			int calcRotationIndex = 0;
			// Only enabled items in a rotation group above 0 are indexed, and weapon group 10 is
			// left out.
			IEnumerable<ShopItem> specShopItems = Sales.Where (o => o.RotationGroup > 0);
			IEnumerable<ShopItem> shopItems = specShopItems.Where (o => o.RotationGroup != ROTATIONSWEAPONGROUP && o.Enabled);
			IEnumerable<IGrouping<int, ShopItem>> gropuedByRotation = shopItems.GroupBy (o => o.RotationGroup);

			foreach (IGrouping<int,ShopItem> group in gropuedByRotation) {
				calcRotationIndex = 0;
				int groupSize = group.Count ();
				foreach (var item in group) {
					// Indexes restart at 0 for each group and follow Sales order, e.g. three items
					// in group 5 get (0,3), (1,3) and (2,3).
					item.SetupRotation (calcRotationIndex++, groupSize);
				}


			}


		}

		static void MakeWeaponSaleOffers()
		{
			foreach (var wepon in StuffWeapons)
			{
				if (wepon.DamageType == DamageTypeEnum.Launcher) {
					// Launchers get the global explosion radius from Stats, replacing the value
					// set while parsing.
					wepon.Properties[EquipPropsEnum.ExplosionZone] = Stats.ExplosionRadius;
				}

				// Weapons with Unknown currency get no shop entries at all.
				if (wepon.Currency != CurrencyEnum.Unknown)
				{
					
					// The regular shop offer, at the weapon's price.
					var normalShopItem = new ShopItem {
						Enabled = true,
						Currency = wepon.Currency,
						RawPrice = wepon.Price,
						Id = wepon.StuffId,
						Key = wepon.Key,
						Tab = TabEnum.Weapon,
					};

					Sales.Add(normalShopItem);

					// Shares the weapon's StuffId with the normal item, but it is sold for gold,
					// time-limited to 120, and labelled 30 percent off.
					var shortOfferShopItem = new ShopItem {
						Enabled = true,
						Currency = CurrencyEnum.Gold,
						Id = wepon.StuffId,
						Key = wepon.Key + "_short_offer",
						Tab = TabEnum.Special,
						TimepressingDuration = 120,
						Discount = 30,
					};

					if (wepon.Currency == CurrencyEnum.Gold)
					{
						shortOfferShopItem.RawPrice = wepon.Price;
					}
					

					if (wepon.Currency == CurrencyEnum.Tags)
					{
						// Tag prices are converted to gold first, so the short offer is always
						// priced in gold.
						shortOfferShopItem.RawPrice = CurrencyItem.ConvertTagsToGold(wepon.Price);
					}

					// The short offer takes its 30% off, e.g. price 1000 gives (int)70 * 10 = 700.
					shortOfferShopItem.RawPrice = ((int)(shortOfferShopItem.RawPrice * 0.07f)) * ROTATIONSWEAPONGROUP;
					
					Sales.Add(shortOfferShopItem);
				}
			}
		}
	}
}
