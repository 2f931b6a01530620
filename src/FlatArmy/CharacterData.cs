/*
 * Holds one player's account state (currencies, experience and level, Elo rating, inventory
 * stacks, perks and armory) and turns it into a compact save and back again. Serialize runs
 * BinaryFormatter over the object, whose GetObjectData writes armory, inventory, currency and
 * rating under fixed keys, then zips the bytes; Deserialize unzips, restricts types through
 * SaveBinder and rebuilds state in the protected constructor from the same keys. The static
 * Instance is the shared current character, and tutorial flags are stored on the FlatArmy2
 * character's Instance rather than here. GetConvertedData maps this account onto a new FlatArmy2
 * character, filling any empty equipment slots with stock items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

using UnityEngine;

using Object = UnityEngine.Object;

using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy {
	[Serializable]
	public class CharacterData : AccountInfo
	{
		/// <summary>
		/// Global current character; MakeTutorialData replaces it, while Load and Deserialize only
		/// return a new object without assigning it here.
		/// </summary>
		public static CharacterData Instance { get; set; }

		// auxillary
		public bool IsReady { get; set; }
		[SaveValue] public int PerkPoints;
		// data
		[SaveValue]
		public string SupportId;
		[SaveValue]
		public DateTime Created;
		/// <summary>
		/// Not marked SaveValue: both constructors rebuild it, and GetObjectData writes its weapon
		/// and armor lists explicitly.
		/// </summary>
		public Armory ArmoryInfo { get; private set; }
		[SaveValue]
		public DateTime WheelLastDate;
		[SaveValue]
		public float Warnings;

		#region Classes

		[SaveValue]
		public ProfileInfo Profile;
		[SaveValue]
		public Hashtable IapsShowTime;
		#endregion Classes

		/// <summary>
		/// Used by MakeTutorialData; only Gold and Tags get currency entries here, so other
		/// currency types have no key until loaded from a save.
		/// </summary>
		private CharacterData()
		{
			level = 1;
			Rating = new RatingInfo();
			ArmoryInfo = new Armory();
			PerkInfos = new Hashtable();
			Currency = new Dictionary<CurrencyEnum, ProtectedInt>();
			Currency[CurrencyEnum.Gold] = new ProtectedInt();
			Currency[CurrencyEnum.Tags] = new ProtectedInt();
			InventoryItems = new List<InventoryItem>();
			Profile = new ProfileInfo();
			exp = new ProtectedInt();
			MaxRating = new RatingInfo();
			IapsShowTime = new Hashtable();
		}

		/// <summary>
		/// Reads back the keys written by GetObjectData, with defaults for any key that is absent:
		/// empty lists, zero currency, zero exp and Elo.
		/// </summary>
		protected CharacterData(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			ArmoryInfo = new Armory();
			var weapons = BaseSaveObject.GetValue<List<WeaponItem>>("weapons", info, new List<WeaponItem>());
			var armors = BaseSaveObject.GetValue<List<ArmorItem>>("armors", info, new List<ArmorItem>());
			ArmoryInfo.SetItems(weapons, armors);

			if (ArmoryInfo.Weapons.Count == 0)
				AddDefaultWeapon();

			if (ArmoryInfo.Armors.Count == 0)
				AddDefaultArmor();

			InventoryItems = BaseSaveObject.GetValue<List<InventoryItem>>("inv_items", info, new List<InventoryItem>());

			Currency = new Dictionary<CurrencyEnum, ProtectedInt>();
			// Every enum value gets an entry, so GetCurrency never misses a key on a loaded
			// character; the key is "currency_" plus the enum name, matching GetObjectData.
			foreach (var cur in Helper.GetEnumValues<CurrencyEnum>())
			{
				if (!Currency.ContainsKey(cur))
					Currency[cur] = new ProtectedInt();
				Currency[cur].Value = BaseSaveObject.GetValue<int>("currency_" + cur.ToString(), info, 0);
			}

			exp = new ProtectedInt(BaseSaveObject.GetValue<int>("exp", info, 0));
			MaxRating = new RatingInfo(BaseSaveObject.GetValue<float>("max_elo", info, 0f));
			Rating = new RatingInfo(BaseSaveObject.GetValue<float>("elo", info, 0f));
		}

		public int DayOfPlaying
		{
			get
			{
				// Created is set from UtcNow, so it is shifted to local time and both ends are cut
				// to midnight; this counts calendar days, e.g. created 23:00 yesterday and read at
				// 01:00 today gives 1.
				DateTime createdLocal = Created.ToLocalTime();
				var startDate = new DateTime( createdLocal.Year, createdLocal.Month, createdLocal.Day );
				var curDate = new DateTime( DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day );
				return ( int ) ( curDate - startDate ).TotalDays;
			}
		}

		#region Saving

		[SaveValue]
		protected Hashtable PerkInfos;

		protected List<InventoryItem> InventoryItems { get; set; }

		protected Dictionary<CurrencyEnum, ProtectedInt> Currency { get; set; }

		protected ProtectedInt exp;

		#endregion Saving

		#region Game operations

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException for a type with no entry.
		/// </summary>
		public int GetCurrency(CurrencyEnum type)
		{
			return (int)Currency[type];
		}

		public void ChangeCurrency(CurrencyEnum type, int value)
		{
			// value is a signed delta added to the stored amount; a negative value spends.
			Currency[type].Value += value;
		}

		public bool TutorialCompleteCraft
		{
			get {
				return HasFlag(TutorStatesEnum.Craft);
			}
			set {
				SetFlag(TutorStatesEnum.Craft, value);
			}
		}

		public bool TutorialCompletePerk
		{
			get {
				return HasFlag(TutorStatesEnum.Perk);
			}
			set {
				SetFlag(TutorStatesEnum.Perk, value);
			}
		}

		public bool TutorialNeedRegistration
		{
			get {
				return HasFlag(TutorStatesEnum.NeedRegistration);
			}
			set {
				SetFlag(TutorStatesEnum.NeedRegistration, value);
			}
		}

		protected bool HasFlag(TutorStatesEnum flag)
		{
			// Tutorial flags live in the TutorialStage integer, which is forwarded to the
			// FlatArmy2 character, so that Instance must exist before these accessors run.
			return ((long)TutorialStage).HasFlag((long)flag);
		}

		protected void SetFlag(TutorStatesEnum flag, bool value)
		{
			var stages = ((long)TutorialStage).SetFlag((long)flag, value);
			TutorialStage = (int)stages;
		}

		public int GetInventoryItemsAmount(InventoryItem item)
		{
			// The query is deferred, so each Count, Sum or First below re-runs the filter over
			// InventoryItems.
			var itemsList = from i in InventoryItems
							where i.ItemType == item.ItemType && i.ItemSubtype == item.ItemSubtype && i.Rarity == item.Rarity
							select i;
			// Items match on type, subtype and rarity together; no match gives 0 and several
			// stacks are summed.
			if (itemsList.Count() == 0)
			{
				return 0;
			}

			if (itemsList.Count() > 1)
			{
				return itemsList.Sum(i => (int)i.Amount);
			}
			else
			{
				return (int)itemsList.First().Amount;
			}
		}

		#region Level/Progress

		public static int GetExpCap(int lvl)
		{
			// Integer division rounds down to a whole thousand: lvl 1 gives 400/1000*1000 = 0, lvl
			// 2 gives (400 + 800) = 1200 → 1000, lvl 3 gives (1200 + 1200) = 2400 → 2000.
			return ((lvl - 1) * lvl * 200 + (lvl) * 400) / 1000 * 1000;
		}

		public int CurExpCap
		{
			get
			{
				// The cap is the amount of exp needed to leave the current level, measured from
				// zero within that level.
				return GetExpCap(Level + 1);
			}
		}

		public void AddElo(float amount)
		{
			Rating.Elo += amount;

			// Elo is kept within 0..8999 after every change.
			if ((float)Rating.Elo < 0)
				Rating.Elo = 0;

			if ((float)Rating.Elo > 8999)
				Rating.Elo = 8999;
		}

		public void AddExp(int value)
		{
			// The last BalanceList entry supplies the highest level, so that list must be loaded
			// and non-empty.
			int maxLevel = StuffManager.Instance.BalanceList.Last().Level;

			if (Level > maxLevel)
				return;

			exp.Value += value;

			// Carries surplus exp across as many levels as it covers: with a cap of 1000 and exp
			// 1500, level rises once and 500 remains for the next cap of 2000. Exp equal to the
			// cap does not level up, since the test is strictly greater.
			while (true)
			{
				int curExpCap = CurExpCap;

				if (level >= maxLevel)
				{
					// At the top level exp is held within 0..cap, so LevelProgress never passes 1
					// there.
					level = maxLevel;
					exp.Value = Mathf.Clamp(exp.Value, 0, curExpCap);
					break;
				}
				else if (exp.Value > curExpCap)
				{
					level++;
					OnLevelUp();
					exp.Value -= curExpCap;
				}
				else break;
			}

		}

		public void OnLevelUp()
		{
		}

		private float CalcElo(float localPlayerElo, float currentPlayerElo, float localPlayerAdvantage)
		{
			// Logistic Elo expectation on a 400-point scale: equal ratings give 0.5, and local
			// 1000 against current 1400 gives 1/(1 + 0.1) ≈ 0.909. A positive advantage returns 1
			// minus this, a negative one returns its negation, and zero returns 0.
			float expectedScore = 1f / (1f + Mathf.Pow(10f, (localPlayerElo - currentPlayerElo) / 400f));
			if (localPlayerAdvantage < 0f)
			{
				return 0f - expectedScore;
			}
			if (localPlayerAdvantage > 0f)
			{
				return 1f - expectedScore;
			}
			return 0f;
		}

		#endregion Level/Progress

		public void ChangeInventoryItemsAmount(InventoryItem item)
		{

			var itemsList = from i in InventoryItems
							where i.ItemType == item.ItemType && i.ItemSubtype == item.ItemSubtype && i.Rarity == item.Rarity
							select i;
			// Several matching stacks are collapsed into one new stack holding their total plus
			// the added amount: stacks of 3 and 4 plus 2 become a single stack of 9.
			if (itemsList.Count() > 1)
			{
				var mergedItem = new InventoryItem();
				mergedItem.ItemType = item.ItemType;
				mergedItem.ItemSubtype = item.ItemSubtype;
				mergedItem.Rarity = item.Rarity;
				// The sum must be taken before RemoveAll, because the deferred query would see no
				// matches afterwards.
				mergedItem.Amount = itemsList.Sum(i => (int)i.Amount) + (int)item.Amount;
				InventoryItems.RemoveAll(i => i.ItemType == item.ItemType && i.ItemSubtype == item.ItemSubtype && i.Rarity == item.Rarity);
				InventoryItems.Add(mergedItem);
			}
			else if (itemsList.Count() == 1)
			{
				var existingItem = itemsList.FirstOrDefault();
				existingItem.Amount = (int)existingItem.Amount + item.Amount.Value;
			}
			else
			{
				// A fresh item is added rather than the argument itself, so the caller's object is
				// not kept in the list.
				InventoryItems.Add(new InventoryItem(item.Rarity, item.ItemType, item.ItemSubtype)
				{
					Amount = item.Amount.Value
				});
			}
		}

		#endregion Game operations

		#region Other operations

		public void UpdateInterface()
		{
		}

		public void SetRegistrationsData(string nickname, string supportId)
		{
			this.Nickname = nickname;
			this.SupportId = supportId;

			// Registration clears the flag and starts the Created clock used by DayOfPlaying.
			this.TutorialNeedRegistration = false;
			this.Created = DateTime.UtcNow;
			this.IsReady = true;
		}

		static public void MakeTutorialData()
		{
			// Builds a brand-new character and makes it the shared Instance; TutorialStage = 1
			// writes to the FlatArmy2 character's Instance.
			Instance = new CharacterData();
			Instance.Nickname = "Player";
			Instance.SupportId = string.Empty;

			Instance.TutorialStage = 1;

			Instance.AddDefaultArmor();
			Instance.AddDefaultWeapon();

			Instance.ArmoryInfo.Weapons.Add(new WeaponItem(-10, 1, 0, 0, 0, 0));

			Instance.UpdateInterface();
			// Equipping runs after every item is added so it can choose among them; the starting
			// currency comes from ServerSettings and is added to the zero balances.
			Instance.ArmoryInfo.EquipBestItems();
			Instance.ChangeCurrency(CurrencyEnum.Gold, ServerSettings.startGold);
			Instance.ChangeCurrency(CurrencyEnum.Tags, ServerSettings.startTags);
		}

		#region Bundle rewards methods

		public int[] GetRewardMap(int seed, int count)
		{
			// Seeding with seed plus Id gives the same map for the same player and seed; Next's
			// upper bound is exclusive, so thresholds fall in 1..expCap-2 and need expCap - 1 to
			// be at least 1.
			System.Random rand = new System.Random(seed + Id);
			List<int> list = new List<int>();
			int expCap = CurExpCap;

			for (int i = 0; i < count; i++)
			{
				list.Add(rand.Next(1, expCap - 1));
			}

			// Sorted ascending so GetRewardMapValue can stop at the first threshold above Exp.
			return list.OrderBy(i => i).ToArray();
		}

		public int GetRewardMapValue(int[] map)
		{
			// Counts thresholds already reached: map {100, 500, 900} with Exp 600 gives 2.
			int counter = 0;
			foreach (var value in map)
			{
				if (Exp < value) break;
				counter++;
			}
			return counter;
		}

		public float LevelProgress
		{
			get {
				// Fraction of the current cap: Exp 500 with a cap of 2000 gives 0.25.
				return Exp / (float)CurExpCap;
			}
		}

		#endregion Bundle rewards methods

		#region Perk's methods

		public List<PerkInfo> GetAllPerks()
		{
			// Each perk's level is clamped to 0..MaxPerkLevel before the list is returned.
			var perks = PerkInfos.Values.Cast<PerkInfo>().ToList();
			perks.ForEach(o =>
			{
				o.level = Mathf.Clamp(o.level, 0, o.Perk.MaxPerkLevel);
			});
			return perks;
		}

		public PerkInfo GetPerk(PerkTypeEnum type)
		{
			return (PerkInfo)PerkInfos[type];
		}

		public int GetPerkLevel(PerkTypeEnum type)
		{
			// A perk that was never added counts as level 0.
			if (PerkInfos.ContainsKey(type))
				return ((PerkInfo)PerkInfos[type]).level;
			return 0;
		}

		public void AddPerk(PerkInfo perk)
		{
			// Hashtable.Add throws ArgumentException if this perk type is already present.
			PerkInfos.Add(perk.PerkType, perk);
		}

		#endregion Perk's methods

		public bool IsValid()
		{
			return ArmoryInfo.Armors.Count > 0 && ArmoryInfo.Weapons.Count > 0;
		}

		public void ReadParams(XmlNode node)
		{
			var warnings = node.TryGetChildFloat("warnings_score");
			// The old Warnings is compared before it is overwritten, so the message flag is raised
			// only when the score first crosses MaxWarning, not on every later read.
			if (warnings >= ServerSettings.MaxWarning && Warnings < ServerSettings.MaxWarning)
			{
				NeedShowCheaterMessage = true;
			}
			Warnings = warnings;
			DeviceId = node.GetChildStr("device_id");
			DeviceName = node.GetChildStr("device_name");
			// An empty or absent nickname keeps the current one.
			var nickname = node.TryGetChildStr("nickname", string.Empty);
			if (!string.IsNullOrEmpty(nickname))
			{
				Nickname = nickname;
			}
			LinkedCredentials = new CredentialsInfo(
				node.GetChildStr("uid"),
				node.GetChildStr("pwd"));
		}
		#endregion Other operations

		#region Data structure

		#region SessionData
		public static AccountManager Manager
		{
			get; set;
		}

		public int TutorialStage
		{
			get {
				// Reads and writes go to the FlatArmy2 character's shared Instance, not to this
				// object.
				return DalriVex.FlatArmy2.Character.CharacterData.Instance.TutorialStage;
			}
			set {
				DalriVex.FlatArmy2.Character.CharacterData.Instance.TutorialStage = value;
			}
		}

		public string DeviceId
		{
			get; set;
		}

		public string DeviceName
		{
			get; set;
		}

		public CredentialsInfo LinkedCredentials
		{
			get; set;
		}

		public string Email
		{
			get; set;
		}

		public string PushId
		{
			get; set;
		}
		public string PushToken
		{
			get; set;
		}

		public RatingInfo MaxRating { get; set; }

		public int Exp
		{
			get {
				// The stored ProtectedInt is converted to a plain int on read.
				return exp;
			}
		}

		public bool NeedShowCheaterMessage
		{
			get;
			set;
		}

		public bool IsCheater
		{
			get {
				// The threshold is inclusive: a score equal to MaxWarning counts.
				return Warnings >= ServerSettings.MaxWarning;
			}
		}

		#endregion SessionData

		#region Public static

		public static CharacterData Load(string data)
		{
			return Deserialize(data);
		}


		public void SetExp(int value)
		{
			// Replaces the stored ProtectedInt with one built from value, without the level-up
			// loop in AddExp.
			exp = value;
		}

		public DalriVex.FlatArmy2.Character.CharacterData GetConvertedData()
		{
			// Builds the FlatArmy2 character step by step: league-based currency, random
			// inventory, transferred armory, stock items for empty slots, equipping, then gold and
			// tags on top.
			var nextVersion = new DalriVex.FlatArmy2.Character.CharacterData() {
				ConvertedAccount = true,
				Info = new DalriVex.FlatArmy2.Character.AccountInfo() {
					Nickname = this.Nickname,
					pid = Id.ToString(),
					Level = this.Level,
					Rating = new DalriVex.FlatArmy2.Character.RatingInfo(0f)
				}
			};

			// рассчитываем голду и тэги; League counts from 0, the table from 1 (league_1..league_6)
			switch (Rating.League + 1)
			{
				// Values outside 2..6 fall to the default, e.g. League 3 reaches case 4 for 700
				// gold and 10000 tags.
				case 6:
					nextVersion.Currency[DalriVex.FlatArmy2.CurrencyEnum.Gold] = 1500;
					nextVersion.Currency[DalriVex.FlatArmy2.CurrencyEnum.Tags] = 15000;
					break;

				case 5:
					nextVersion.Currency[DalriVex.FlatArmy2.CurrencyEnum.Gold] = 1000;
					nextVersion.Currency[DalriVex.FlatArmy2.CurrencyEnum.Tags] = 15000;
					break;

				case 4:
					nextVersion.Currency[DalriVex.FlatArmy2.CurrencyEnum.Gold] = 700;
					nextVersion.Currency[DalriVex.FlatArmy2.CurrencyEnum.Tags] = 10000;
					break;

				case 3:
					nextVersion.Currency[DalriVex.FlatArmy2.CurrencyEnum.Gold] = 500;
					nextVersion.Currency[DalriVex.FlatArmy2.CurrencyEnum.Tags] = 10000;
					break;

				case 2:
					nextVersion.Currency[DalriVex.FlatArmy2.CurrencyEnum.Gold] = 350;
					nextVersion.Currency[DalriVex.FlatArmy2.CurrencyEnum.Tags] = 5000;
					break;

				default:
					nextVersion.Currency[DalriVex.FlatArmy2.CurrencyEnum.Gold] = 200;
					nextVersion.Currency[DalriVex.FlatArmy2.CurrencyEnum.Tags] = 5000;
					break;
			}

			// Each old entry becomes one random item of the same rarity, whatever its Amount was.
			foreach (var rarityGroup in InventoryItems.GroupBy(o => o.Rarity))
			{
				foreach (var inventoryItem in rarityGroup)
				{
					var item = DalriVex.FlatArmy2.InventoryItem
						.GenerateRandom((DalriVex.FlatArmy2.Rarity)rarityGroup.Key);
					nextVersion.ChangeInventoryItemsAmount(item);
				}
			}

			// Transferred items are raised to at least this level; 3 is used when the stat is
			// absent.
			var minLevel = DalriVex.FlatArmy2.Stuff.StuffHolder.Stats.GetInt("Character", "MaxFreeLevelUpgrades", 3);
			foreach (var w in ArmoryInfo.Weapons)
			{
				// A failing item is logged and skipped, so one bad StuffKey does not abort the
				// whole conversion.
				try
				{
					nextVersion.AddNewWeapon(new DalriVex.FlatArmy2.Character.Inventory.WeaponItem(w.StuffKey) {
						Level = Mathf.Max(minLevel, w.Level)
					});
				} catch (System.Exception exc)
				{
					Debug.LogError("[DalriVex.FlatArmy.CharacterData] Fail to restore weapon, id: " + w.StuffId);
					Debug.LogException(exc);
				}
			}

			foreach (var a in ArmoryInfo.Armors)
			{
				try
				{
					nextVersion.AddNewArmor(new DalriVex.FlatArmy2.Character.Inventory.ArmorItem(a.StuffKey) {
						Level = Mathf.Max(minLevel, a.Level)
					});
				} catch (System.Exception exc)
				{
					Debug.LogException(exc);
				}
			}

			foreach (DalriVex.FlatArmy2.ArmorSlotEnum slot in Helper.GetEnumValues<DalriVex.FlatArmy2.ArmorSlotEnum>())
			{
				// Any armor slot left empty gets the first Uncommon armor for that slot at the new
				// character's level; First throws if the catalog has none.
				var slotArmor = nextVersion.ArmoryInfo.Armors.Where(a => a.StuffArmor.Slot == slot).FirstOrDefault();
				if (slotArmor == null)
				{
					var armor = DalriVex.FlatArmy2.Stuff.StuffHolder.StuffArmor.Where(o => 
						o.Slot == slot && 
						o.Rarity == DalriVex.FlatArmy2.Rarity.Uncommon
					).First();
					nextVersion.AddNewArmor(
						DalriVex.FlatArmy2.Character.Inventory.ArmorItem.Create(armor.StuffId, 0, nextVersion.Info.Level)
					);
				}
			}

			var weaponSlots = DalriVex.FlatArmy2.Helper.GetActualWeaponSlots();

			for (int i = 0; i < weaponSlots.Length; i++)
			{
				DalriVex.FlatArmy2.WeaponSlotEnum slot = weaponSlots[i];
				// Any weapon slot left empty gets a stock weapon: an Uncommon rifle for Primary,
				// an Uncommon melee weapon for Melee, and the frag grenade for Grenade.
				var weapon = nextVersion.ArmoryInfo.Weapons.Where(g => g.StuffWeapon.Slot == slot).FirstOrDefault();
				if (weapon == null)
				{
					DalriVex.FlatArmy2.Stuff.StuffWeapon stuff = null;
					switch (slot)
					{
						case DalriVex.FlatArmy2.WeaponSlotEnum.Primary:
							stuff = DalriVex.FlatArmy2.Stuff.StuffHolder.StuffWeapons.Where(o =>
								o.DamageType == DalriVex.FlatArmy2.DamageTypeEnum.Rifle &&
								o.Rarity == DalriVex.FlatArmy2.Rarity.Uncommon
							).First();
							break;

						case DalriVex.FlatArmy2.WeaponSlotEnum.Melee:
							stuff = DalriVex.FlatArmy2.Stuff.StuffHolder.StuffWeapons.Where(o =>
								o.DamageType == DalriVex.FlatArmy2.DamageTypeEnum.Melee &&
								o.Rarity == DalriVex.FlatArmy2.Rarity.Uncommon
							).First();

							break;

						case DalriVex.FlatArmy2.WeaponSlotEnum.Grenade:
							stuff = DalriVex.FlatArmy2.Stuff.StuffHolder.StuffWeapons.Where(o =>
								o.Key == "frag_grenade"
							).First();
							break;
					}

					nextVersion.AddNewWeapon(new DalriVex.FlatArmy2.Character.Inventory.WeaponItem(stuff.ItemStuffId, nextVersion.Info.Level));
				}
			}

			// Equipping runs only after every slot has at least one item.
			nextVersion.ArmoryInfo.EquipSomeItems();

			{
				// Old gold is carried over capped at 4000 and added to the league amount, so
				// League 3 with 9000 gold keeps 700 + 4000 before the start gold is added.
				int startGold = Mathf.Clamp((int)Currency[CurrencyEnum.Gold], 0, 4000);
				nextVersion.ChangeCurrency(DalriVex.FlatArmy2.CurrencyEnum.Gold, startGold);
			}

			// Стартовая инфа
			nextVersion.ChangeCurrency(DalriVex.FlatArmy2.CurrencyEnum.Gold, DalriVex.FlatArmy2.Stuff.StuffHolder.Stats.GetInt("Character", "Start gold"));
			nextVersion.ChangeCurrency(DalriVex.FlatArmy2.CurrencyEnum.Tags, DalriVex.FlatArmy2.Stuff.StuffHolder.Stats.GetInt("Character", "Start tags"));
			// One free skill point per level gained above 1.
			nextVersion.FreeSkillPoint = Level - 1;

			return nextVersion;
		}

		public override void OnDeserialization(object sender)
		{
			base.OnDeserialization(sender);
		}

		#endregion Public static

		private void AddDefaultArmor()
		{
		}

		private void AddDefaultWeapon()
		{
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Keys here must match those read by the protected constructor.
			info.AddValue("max_elo", MaxRating.Elo.Value);
			info.AddValue("elo", Rating.Elo.Value);
			info.AddValue("exp", exp.Value);
			info.AddValue("eq_weapons", ArmoryInfo.GetEquipedWeaponsIndexes());
			info.AddValue("eq_armors", ArmoryInfo.GetEquipedArmorIndexes());
			info.AddValue("weapons", ArmoryInfo.Weapons);
			info.AddValue("armors", ArmoryInfo.Armors);
			info.AddValue("inv_items", InventoryItems);
			foreach (var cur in Helper.GetEnumValues<CurrencyEnum>())
			{
				// A currency missing from the dictionary is still written as 0, so every enum
				// value has a key.
				if (Currency.ContainsKey(cur))
					info.AddValue("currency_" + cur.ToString(), Currency[cur].Value);
				else
					info.AddValue("currency_" + cur.ToString(), 0);
			}
		}

		#endregion Data structure

		public byte[] Serialize()
		{
			var bf = new BinaryFormatter();
			var mem = new MemoryStream();

			try {
				// Compressed after serializing; the result is what Deserialize(byte[]) expects.
				bf.Serialize(mem, this);
				mem.Position = 0;
				byte[] result = Zip(mem.ToArray());
				Debug.Log("[CharacterData] Serializations len: " + result.Length);
				return result;
			} finally {
				mem.Close();
			}
		}

		public string SerializeToString()
		{
			return Convert.ToBase64String(Serialize());
		}

		public static CharacterData Deserialize(byte[] data)
		{
			// Reverses Serialize: unzip first, then deserialize with SaveBinder limiting the types
			// that may appear.
			var mem = new MemoryStream(Unzip(data));
			var bf = new BinaryFormatter() { Binder = new SaveBinder() };
			try {
				return (CharacterData)bf.Deserialize(mem);
			} finally {
				mem.Close();
			}
		}

		public static CharacterData Deserialize(string str)
		{
			return Deserialize(Convert.FromBase64String(str));
		}

		/// <summary>
		/// A save names only the types that Serialize writes; any other type fails the load.
		/// </summary>
		private sealed class SaveBinder : SerializationBinder
		{
			static readonly Type[] saveTypes = {
				typeof(CharacterData), typeof(WeaponItem), typeof(ArmorItem), typeof(InventoryItem), typeof(PerkInfo),
				typeof(PerkTypeEnum), typeof(Rarity), typeof(ProfileInfo), typeof(Hashtable),
				typeof(List<WeaponItem>), typeof(List<ArmorItem>), typeof(List<InventoryItem>)
			};

			public override Type BindToType(string assemblyName, string typeName)
			{
				// Matches on the full type name alone and ignores the assembly name.
				var type = saveTypes.FirstOrDefault(o => o.FullName == typeName);
				if (type == null)
					throw new SerializationException("Not a save type: " + typeName);
				return type;
			}
		}

		static private byte[] Zip(byte[] bytes)
		{
			using(var byteStream = new MemoryStream(bytes)) {
				using(var compressedStream = new MemoryStream()) {
					using(var zipStream = new ZipOutputStream(compressedStream)) {
						// One entry named "data" at compression level 3; Unzip reads only the
						// first entry.
						zipStream.SetLevel(3);
						var entry = new ZipEntry("data");
						entry.DateTime = DateTime.Now;
						zipStream.PutNextEntry(entry);
						StreamUtils.Copy(byteStream, zipStream, new byte[4096]);
						zipStream.CloseEntry();

						// Stop ZipStream.Dispose() from also Closing the underlying stream.
						zipStream.IsStreamOwner = false;
						zipStream.Close();
					}
					// Read after Close, which finishes the archive, so the bytes form a complete
					// zip.
					return compressedStream.ToArray();
				}
		  }
		}
		/// <summary>
		/// Unzip.
		/// </summary>
		static private byte[] Unzip(byte[] bytes)
		{
			using(var byteStream = new MemoryStream(bytes)) {
				using(var zipStream = new ZipInputStream(byteStream)) {
					// Positions the stream at the first entry; its contents are all that is
					// returned.
					zipStream.GetNextEntry();
					using(var unZipStream = new MemoryStream()) {
						StreamUtils.Copy(zipStream, unZipStream, new byte[4096]);
						return unZipStream.ToArray();
					}
				}
		  }
		}

		public override string ToString()
		{
			string result = string.Empty;

			result += "\nArmoryInfo:";
			result += "\n    Weapons: \n        " + Helper.ToStringCustom(ArmoryInfo.Weapons, "\n        ");
			result += "\n    Armors:  \n        " + Helper.ToStringCustom(ArmoryInfo.Armors, "\n        ");
			result += "\n    Used Weapons: ";

			result += "\nProfile:";
			result += ("\n" + Helper.ToStringFull(Profile)).Replace("\n", "\n\t");

			result += string.Format("\nIapsShowTime(count={0}):", IapsShowTime.Count);
			result += "\n    " + Helper.ToStringCustomDict(IapsShowTime.Cast<DictionaryEntry>().ToDictionary(kvp => kvp.Key, kvp => kvp.Value));

			// GetProperties and GetFields return public members only, so protected state such as
			// Currency and exp is not listed.
			System.Reflection.PropertyInfo[] props = GetType().GetProperties();
			System.Reflection.FieldInfo[] fields = GetType().GetFields();

			foreach (var p in props)
			{
				// A null property becomes the string "(null)" and is printed, while a null field
				// fails IsConvertableToString and is left out.
				var val = p.GetValue(this, null) ?? "(null)";
				if (IsConvertableToString(val))
					result += "\n" + p.Name + ": " + val.ToString();
			}

			foreach (var f in fields)
			{
				var val = f.GetValue(this);
				if (IsConvertableToString(val))
					result += "\n" + f.Name + ": " + val.ToString();
			}

			result += "\nMaxElo: " + MaxRating.Elo;
			result += "\nElo: " + Rating.Elo;

			return result;
		}

		private bool IsConvertableToString(System.Object value)
		{
			// Only primitives, strings and DateTime are printed; collections and objects are
			// skipped.
			return
				value is Boolean ||
				value is Byte ||
				value is SByte ||
				value is Int16 ||
				value is UInt16 ||
				value is Int32 ||
				value is UInt32 ||
				value is Int64 ||
				value is UInt64 ||
				value is IntPtr ||
				value is UIntPtr ||
				value is Char ||
				value is Double ||
				value is Single ||
				value is String ||
				value is System.DateTime;
		}

		#region Fields

		public static class Fields
		{
			public static string RebuildPerks = "player_perks";
			public static string PlayerPerksPoints = "player_perks_points";
			public static string PlayerSupportId = "player_support_id";
			public static string LastCombatPictureUrl = "player_combat_picture_url";
			public static string PlayerCurrency = "player_currency_";
		}
		#endregion Fields
	}
}
