/*
 * Describes one shop offer read from a data table. The DataName-tagged properties receive the raw
 * column values, and LoadContent must run before the rest is used, because it turns those strings
 * and counts into times, rarity, the Content list and the purchase Type. The visibility and
 * purchase checks combine the enabled flag and the start/end window with per-player state in
 * CharacterData, where IapsShowTime keeps the tick count at which a timed offer was first shown.
 * Rotation items share a cycle counted from 1 January UTC, and chest offers draw their rewards
 * from StuffHolder.SpecialBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using UnityEngine;

namespace DalriVex.FlatArmy2.Stuff
{
    public class ShopItem : BaseStuffItem, IDisplayItem
    {
        /// <summary>
        /// Lazily filled sprite cache. It is set on the first Icon read, except for single armor or
        /// weapon offers, whose icon is fetched from the item on every read.
        /// </summary>
        Sprite icon;
        /// <summary>
        /// Element type of RequrementSkillGroups; LoadContent resets that list to empty and nothing
        /// here adds entries to it.
        /// </summary>
        public class SkillGroupReq
        {
            public DamageTypeEnum Type { get; set; }

            public int Level { get; set; }

            public StuffSkill ReqSkill { get; set; }
        }
        public ShopItem()
        {
        }

        #region StuffItem Fields   
        [DataName("ID")]
        public int Id { get; set; }

        [DataName("KEY")]
        public string Key { get; set; }

        [DataName("CURRENCY")]
        public CurrencyEnum Currency { get; set; }

        [DataName("PRICE")]
        public float RawPrice { get; set; }

        /// <summary>
        /// Truncates toward zero, so a RawPrice of 4.99 gives 4; IsEnoughMoney compares this value,
        /// not RawPrice.
        /// </summary>
        public int Price => (int)RawPrice;

        /// <summary>
        /// Real-money offers show the price text, which after LoadContent is "$" plus RawPrice
        /// until SetIapPrice replaces it; other currencies show the truncated Price.
        /// </summary>
        public string DisplayPrice => Currency == CurrencyEnum.Real
                    ? iapPrice
                    : Price.ToString();

        [DataName("DISCOUNT")]
        public int Discount { get; set; }

        [DataName("ENABLED")]
        public bool Enabled { get; set; }

        [DataName("MIN LEVEL")]
        public int MinLevel { get; set; }

        /// <summary>
        /// True while a time-pressing or rotation countdown has more than half a second left; items
        /// with neither get a zero span from ElapsedDuration and so return false.
        /// </summary>
        public bool IsTimed => ElapsedDuration.TotalSeconds > 0.5;

        /// <summary>
        /// Counted in minutes; LoadContent converts it into TimePressing.
        /// </summary>
        [DataName("TIME PRESSING")]
        public int TimepressingDuration { get; set; }

        [DataName("START TIME")]
        public string StartTimeStr { get; set; }

        [DataName("END TIME")]
        public string EndTimeStr { get; set; }

        [DataName("TAB")]
        public TabEnum Tab { get; set; }

        [DataName("TAGS")]
        public int Tags { get; set; }

        [DataName("GOLD")]
        public int Gold { get; set; }

        [DataName("PREMIUM")]
        public int Premium { get; set; }

        [DataName("rotation")]
        public int RotationGroup { get; set; }

        public string FakeDisplayKey { get; set; } // fake key for compatibility to research/invasion difficulty stuffs

        /// <summary>
        /// Used for the icon path and the localization keys: FakeDisplayKey when it is set,
        /// otherwise Key.
        /// </summary>
        string DisplayKey => string.IsNullOrEmpty(FakeDisplayKey) ? Key : FakeDisplayKey;

        /// <summary>
        /// Store product id, made by appending a dot and the Key to the app bundle identifier.
        /// </summary>
        public string IapPurchaseId => Bundle.identifier + "." + Key;

        [DataName("TYPE")]
        public string TypeItemsText { get; set; }

        [DataName("SUBTYPE")]
        public string SubtypeText { get; set; }

        [DataName("RARITY")]
        public string RarityText { get; set; }

        public Rarity Rarity { get; set; }

        /// <summary>
        /// Both subtype getters parse the same SubtypeText; an empty or unparseable value falls
        /// back to Rifle or Body.
        /// </summary>
        public DamageTypeEnum WeaponSubtype => Helper.StringToEnum<DamageTypeEnum>(SubtypeText, DamageTypeEnum.Rifle);

        public ArmorSlotEnum ArmorSubtype => Helper.StringToEnum<ArmorSlotEnum>(SubtypeText, ArmorSlotEnum.Body);

        /// <summary>
        /// Two keys map straight to Parts and Token whatever the TYPE column says; every other key
        /// parses TypeItemsText and defaults to None.
        /// </summary>
        public RewardItemTypeEnum TypeItem
        {
            get
            {
                if (Key == "parts_box")
                    return RewardItemTypeEnum.Parts;
                if (Key == "tokens_box")
                    return RewardItemTypeEnum.Token;
                return Helper.StringToEnum<RewardItemTypeEnum>(TypeItemsText, RewardItemTypeEnum.None);
            }
        }

        /// <summary>
        /// Chest offers build the sprite path from the rarity number and the subtype number, so
        /// rarity 2 with weapon subtype 3 loads c_chest_w2_3. A single armor or weapon offer
        /// returns that item's icon uncached. Anything else loads by DisplayKey and falls back to
        /// the default sprite when Resources.Load finds none.
        /// </summary>
        public virtual Sprite Icon
        {
            get
            {
                if (icon == null)
                {
                    if (TypeItem == RewardItemTypeEnum.Weapon)
                    {
                        icon = Resources.Load<Sprite>("Textures/ShopItems/c_chest_w" + ((int)Rarity) + "_" + (byte)WeaponSubtype);
                    }
                    else if (TypeItem == RewardItemTypeEnum.Armor)
                    {
                        icon = Resources.Load<Sprite>("Textures/ShopItems/c_chest_a" + ((int)Rarity) + "_" + (byte)ArmorSubtype);
                    }
                    else
                    {
                        if (Type == PurchaseType.Armor || Type == PurchaseType.Weapon)
                            return SingleItem.Icon;
                        icon = Resources.Load<Sprite>("Textures/ShopItems/" + DisplayKey) ??//texture with shop item name
                            Resources.Load<Sprite>("Textures/ShopItems/default");
                    }
                }

                return icon;
            }
        }

        /// <summary>
        /// Throws unless Content holds exactly one entry. DisplayName and Icon call it only for the
        /// Armor and Weapon types, which LoadContent assigns only when Content has a single
        /// element.
        /// </summary>
        public IDisplayItem SingleItem => Content.Count == 1 ? Content[0] : throw new Exception("[ShopItem.get_SinleItem] shop item content is not single item");
        #endregion

        #region Management
        /// <summary>
        /// Define type of item
        /// </summary>
        public PurchaseType Type { get; set; }

        public bool IsExclusive { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// How long players may buy exclusive item
        /// </summary>
        public TimeSpan TimePressing { get; private set; }
        #endregion

        #region Content
        public List<IDisplayItem> Content { get; protected set; }

        public List<int> WeaponIds { get; protected set; }

        public List<int> ArmorIds { get; protected set; }
        #endregion

        /// <summary>
        /// Type is Set only when LoadContent's currency and single-item cases all fail, so a
        /// starter pack is a real-money mixed bundle with a countdown.
        /// </summary>
        public bool IsStarterPack => Type == PurchaseType.Set && Currency == CurrencyEnum.Real && TimepressingDuration > 0;

        public virtual string DisplayName => (Type == PurchaseType.Armor || Type == PurchaseType.Weapon)
                    ? SingleItem.DisplayName
                    : L._("item_name_" + DisplayKey);

        public virtual string DisplayDesc => L._("item_desc_" + DisplayKey);

        /// <summary>
        /// Returns the time remaining. For a time-pressed offer it is the duration minus the time
        /// since the offer was first shown: a 60-minute offer shown 15 minutes ago gives 45
        /// minutes, and one never shown gives the full 60. It turns negative once that window has
        /// passed. For rotation items it is the time to the next rotation boundary, and otherwise
        /// it is zero.
        /// </summary>
        public TimeSpan ElapsedDuration
        {
            get
            {
                if (TimePressing.TotalSeconds > 0.5)//time presssing
                    return TimePressing - ShowDuration;

                if (RotationGroup > 0)
                    return ElapsedRotationTime;

                return new TimeSpan();
            }
        }

        private TimeSpan ShowDuration => DateTime.UtcNow - ShowTime;

        /// <summary>
        /// Reads the stored tick count for this Key; without one it reports now, so ShowDuration
        /// stays zero until StartTimePressing records a start.
        /// </summary>
        private DateTime ShowTime
        {
            get
            {
                if (CharacterData.Instance.IapsShowTime.ContainsKey(Key))
                    return new DateTime(CharacterData.Instance.IapsShowTime[Key]);
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Overwrites any earlier start, so calling it again restarts the countdown; IsOpened and
        /// DisplayInShop depend on this entry existing.
        /// </summary>
        public void StartTimePressing()
        {
            CharacterData.Instance.IapsShowTime[Key] = DateTime.UtcNow.Ticks;
        }

        public bool IsOpened() => CharacterData.Instance.IapsShowTime.ContainsKey(Key);

        public List<SkillGroupReq> RequrementSkillGroups { get; set; }

        #region Rotation
        /// <summary>
        /// Set by SetupRotation; the count must be positive before IsInRotationNow runs, because it
        /// is the modulo divisor there.
        /// </summary>
        int rotationIndex, rotationGroupCount;
        public void SetupRotation(int index, int count)
        {
            rotationIndex = index;
            rotationGroupCount = count;
        }

        /// <summary>
        /// Time since 00:00 on 1 January of the current UTC year, so the rotation cycle restarts at
        /// each new year.
        /// </summary>
        TimeSpan RotationGlobalTimer
        {
            get
            {
                var now = DateTime.UtcNow;
                DateTime new_year = new DateTime(now.Year, 1, 1);
                return now - new_year;
            }
        }

        public DateTime RotationEndTime => DateTime.UtcNow + ElapsedRotationTime;

        /// <summary>
        /// Rotation period in whole hours, read from the Economy/RotationTimer stat with 24 passed
        /// as the default; the int cast drops fractional hours.
        /// </summary>
        TimeSpan EconomyTimer => new TimeSpan((int)StuffHolder.Stats.GetFloat("Economy", "RotationTimer", 24f), 0, 0);

        public TimeSpan ElapsedRotationTime
        {
            get
            {
                // Seconds left in the current period: with a 24-hour period and 10 hours already
                // elapsed in this cycle, 86400 - 36000 = 50400 seconds, or 14 hours.
                int second = (int)(EconomyTimer.TotalSeconds - RotationGlobalTimer.TotalSeconds % EconomyTimer.TotalSeconds);
                return new TimeSpan(0, 0, second);
            }
        }

        public bool IsInRotationNow()
        {
            // Index of the current period since the year began. With a 24-hour period on day 40
            // and three groups, 40 % 3 = 1, so only the item set up with index 1 is in rotation.
            int currentRotation = (int)(RotationGlobalTimer.TotalSeconds / EconomyTimer.TotalSeconds);
            return currentRotation % rotationGroupCount == rotationIndex;
        }
        #endregion

        public bool DisplayInShop(DateTime now, IEnumerable<int> weaponIds, IEnumerable<int> armorIds)
        {
            // The checks run in order: hidden tab, an unopened or expired countdown, any rotation
            // membership (rotation items never show through this path), then the player's level,
            // before falling through to CanPurchase.
            if (Tab == TabEnum.None) return false;
            if (TimepressingDuration > 0)
            {
                if (!IsOpened() || ShowDuration > TimePressing) return false;
            }

            if (RotationGroup > 0)
                return false;

            if (MinLevel > CharacterData.Instance.Info.Level)
                return false;

            return CanPurchase(now, weaponIds, armorIds);
        }

        /// <summary>
        /// Shortcut
        /// </summary>
        public bool CanPurchase()
        {
            var now = DateTime.UtcNow;
            // Builds the owned weapon and armor id sequences lazily from the armory and passes
            // them to the full overload.
            var weaponIds = CharacterData.Instance.ArmoryInfo.Weapons.Select((w) => w.StuffId);
            var armorIds = CharacterData.Instance.ArmoryInfo.Armors.Select((a) => a.StuffId);

            return CanPurchase(now, weaponIds, armorIds);
        }

        public bool CanPurchase(DateTime now, IEnumerable<int> weaponIds, IEnumerable<int> armorIds)
        {
            if (Tab == TabEnum.None) return false; // Can't display not selled things
            if (IsExclusive) return false; // No one can buy exlusive item again

            // Empty START/END columns became MinValue/MaxValue in LoadContent, so a blank date
            // leaves that side of the window open.
            if (!Enabled || StartTime > now || EndTime < now) return false;
            return true;
        }

        public bool IsEnoughMoney() => Price <= CharacterData.Instance.GetCurrency(Currency);

        string iapPrice;
        public void SetIapPrice(string text)
        {
            iapPrice = text;
        }

        /// <summary>
        /// Fill content of bought item, reward shop etc
        /// </summary>
        public void LoadContent()
        {
            RequrementSkillGroups = new List<SkillGroupReq>();

            // Default price text until SetIapPrice supplies another.
            iapPrice = "$" + RawPrice.ToString();

            // TimeSpan takes (hours, minutes, seconds) here, so TimepressingDuration counts
            // minutes.
            TimePressing = new TimeSpan(0, TimepressingDuration, 0);

            try
            {
                // An unknown rarity name makes Enum.Parse throw; the exception is logged and
                // Rarity keeps its previous value.
                if (!string.IsNullOrEmpty(RarityText))
                    Rarity = (Rarity)Enum.Parse(typeof(Rarity), RarityText);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }

            // Reset before classification; only the single-StuffWeapon branch below can set it
            // true, and that then blocks CanPurchase.
            IsExclusive = false;
            // DateTime.Parse without a culture argument uses the current culture, so the date text
            // must match that format.
            if (string.IsNullOrEmpty(StartTimeStr)) StartTime = DateTime.MinValue;
            else StartTime = DateTime.Parse(StartTimeStr);
            if (string.IsNullOrEmpty(EndTimeStr)) EndTime = DateTime.MaxValue;
            else EndTime = DateTime.Parse(EndTimeStr);

            // Content is rebuilt from scratch on each call: currency amounts first, then at most
            // one random weapon or armor chest entry chosen by TypeItem.
            Content = new List<IDisplayItem>();
            if (Tags > 0) Content.Add(new CurrencyItem(CurrencyEnum.Tags, Tags));
            if (Gold > 0) Content.Add(new CurrencyItem(CurrencyEnum.Gold, Gold));
            if (Premium > 0) Content.Add(new PremiumItem { Amount = Premium, Key = Key });

            if (TypeItem == RewardItemTypeEnum.Weapon)
                Content.Add(new RandomWeapon(Rarity, WeaponSubtype));
            else if (TypeItem == RewardItemTypeEnum.Armor)
                Content.Add(new RandomArmor(Rarity, ArmorSubtype));

            // The first matching branch wins. Exactly one nonzero currency gives that type: Tags
            // 100 with Gold and Premium 0 gives Tags. Tags 100 with Gold 50 falls through to Set,
            // because Content then has two entries.
            if (Tags > 0 && Gold == 0 && Premium == 0)
                Type = PurchaseType.Tags;
            else if (Tags == 0 && Gold > 0 && Premium == 0)
                Type = PurchaseType.Gold;
            else if (Tags == 0 && Gold == 0 && Premium > 0)
                Type = PurchaseType.Premium;
            else if (Content.Count == 1 && Content[0] is StuffArmor)
                Type = PurchaseType.Armor;
            else if (Content.Count == 1 && Content[0] is StuffWeapon)
            {
                Type = PurchaseType.Weapon;
                IsExclusive = (Content[0] as StuffWeapon).IsExclusive;
            }
            else Type = PurchaseType.Set;
        }

        public void CreateSpecialOfferContent()
        {
            // Appends to Content, so LoadContent must have run first; only Special-tab offers with
            // a countdown receive items.
            if (Tab == TabEnum.Special)
            {
                if (TimePressing.TotalSeconds > 0.5)
                {//time pressing
                    OfferItemsInfo infoOffer;
                    // The chosen armor set and weapon are stored per offer Id in CharacterData, so
                    // later calls rebuild the same bundle instead of rolling again.
                    if (!CharacterData.Instance.SpecialOfferInfo.ContainsKey(Id))
                    {//if not create
                        // Picks a random named armor set with exactly three pieces, plus the first
                        // non-melee weapon of this offer's Rarity; First throws if no such weapon
                        // exists.
                        var set = Helper.GetRandomValue(StuffHolder.StuffArmor.GroupBy(o => o.Set)
                            .Where(o => !string.IsNullOrEmpty(o.Key) && o.Count() == 3));
                        infoOffer = new OfferItemsInfo
                        {
                            ArmoreGroup = set.Key,
                            WeaponId = StuffHolder.StuffWeapons.Where(o => o.Rarity == Rarity && o.DamageType != DamageTypeEnum.Melee).First().StuffId,
                        };
                        CharacterData.Instance.SpecialOfferInfo.Add(Id, infoOffer);
                    }
                    else infoOffer = CharacterData.Instance.SpecialOfferInfo[Id];
                    var needArmo = StuffHolder.StuffArmor.Where(o => o.Set == infoOffer.ArmoreGroup);
                    // A stored set that no longer has three pieces is discarded, and the method
                    // starts over to roll a new one.
                    if (needArmo.Count() < 3)
                    {
                        CharacterData.Instance.SpecialOfferInfo.Remove(Id);
                        CreateSpecialOfferContent();
                        return;
                    }
                    // Adds one piece per armor slot; a slot missing from the set makes First
                    // throw, which is logged and skipped so the other pieces are still added.
                    foreach (ArmorSlotEnum armoreType in Helper.GetEnumValues<ArmorSlotEnum>())
                        try
                        {
                            Content.Add(ArmorItem.Create(needArmo.First(o => o.Slot == armoreType).StuffId));
                        }
                        catch (Exception ex)
                        {
                            Debug.LogException(ex);
                        }
                    Content.Add(WeaponItem.Create(infoOffer.WeaponId));
                }
            }
        }

        public List<IDisplayItem> CreateChestReward()
        {
            var reward = new List<IDisplayItem>();
            // Only token and parts chests produce rewards; any other TypeItem returns an empty
            // list.
            if (TypeItem == RewardItemTypeEnum.Token || TypeItem == RewardItemTypeEnum.Parts)
            {
                // Indexed by Key, so the SpecialBox table needs an entry for this Key or the
                // dictionary lookup throws.
                var seting = StuffHolder.SpecialBox[Key];
                const int NumBox = 5;//chest count
                // Rolls boxes numbered 1 to 4, one reward each.
                for (int i = 1; i < NumBox; i++)
                {
                    var items = seting.Where(o => o.BoxNumber == i).ToList();
                    float rand = UnityEngine.Random.Range(0f, 1f);
                    // Each box number needs at least one row here, because the first row's rarity
                    // is read as the starting value.
                    var curRarity = items.FirstOrDefault().BoxRarity;
                    // Walks the rows as a cumulative distribution: a row is taken while the roll
                    // is still positive, and its chance is subtracted. With chances 0.6, 0.3 and
                    // 0.1 and a roll of 0.7, the first row leaves 0.1, the second takes it to
                    // -0.2, and the third is skipped, so the second row's rarity wins.
                    foreach (var item in items)
                    {
                        if (rand > 0)
                        {
                            rand -= item.Chance;
                            curRarity = item.BoxRarity;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    if (TypeItem == RewardItemTypeEnum.Token)
                        reward.Add(TokenInventoryItem.GenerateRandom(curRarity));
                    else reward.Add(InventoryItem.GenerateMissing(curRarity));
                }
            }
            return reward;
        }

        /// <summary>
        /// Formats the runtime type, the Key and the Content entries joined by commas.
        /// </summary>
        public override string ToString() => string.Format("[{0}] {1}: {2}", GetType(), Key, Helper.ToStringCustom(Content, ", "));
    }
}
