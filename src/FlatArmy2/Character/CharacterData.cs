using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DalriVex.Center.SimpleJSON;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2.Character
{
    /// <summary>
    /// The player's progress. The [SaveValue] fields go to the "data" node of the save, the account
    /// info to the "info" node.
    /// </summary>
    public class CharacterData : BaseSaveObject
    {
        public CharacterData()
        {
            Info = new AccountInfo();
            Profile = new ProfileInfo();
            ArmoryInfo = new PlayerInventory();
            Currency = new Dictionary<CurrencyEnum, ProtectedInt>();
            Currency[CurrencyEnum.Gold] = new ProtectedInt();
            Currency[CurrencyEnum.Tags] = new ProtectedInt();
            InventoryItems = new List<InventoryItem>();
            TokenItems = new List<TokenInventoryItem>();
            ExpInfo = new ExpContainer();
            MaxRating = new RatingInfo();
            SkillGroups = new Dictionary<DamageTypeEnum, SkillGroupItem>();
            Skills = new List<SkillItem>();
            Quests = new List<QuestItem>();
            Season = new SeasonInfo();
            ChestCount = new BattleReward();
            IapsShowTime = new Dictionary<string, long>();
            SpecialOfferInfo = new Dictionary<int, OfferItemsInfo>();
            favoriteItems = new List<FavoriteItem>();
            Created = ServerSettings.UtcNow;
            Email = string.Empty;
            // The leveling table is there once the game data is loaded; a save loaded later is
            // configured again in PostLoading.
            if (StuffHolder.LevelingCharacter != null)
            {
                ConfigExp();
            }
        }

        public static CharacterData Instance { get; set; }

        #region Saved values

        [SaveValue]
        public int TutorialStage;

        [SaveValue]
        public bool ConvertedAccount;

        [SaveValue]
        public DateTime Created;

        [SaveValue]
        public DateTime WheelLastDate;

        [SaveValue]
        public DateTime LastWatchVideoTime;

        [SaveValue]
        public ProfileInfo Profile;

        [SaveValue]
        public PlayerInventory ArmoryInfo;

        [SaveValue]
        public Dictionary<CurrencyEnum, ProtectedInt> Currency;

        [SaveValue]
        public List<InventoryItem> InventoryItems;

        [SaveValue]
        public List<TokenInventoryItem> TokenItems;

        [SaveValue]
        public ExpContainer ExpInfo;

        /// <summary>
        /// The highest rating reached; Elo rewards are paid once per step above it.
        /// </summary>
        [SaveValue]
        public RatingInfo MaxRating;

        [SaveValue]
        public int FreeSkillPoint;

        [SaveValue]
        public Dictionary<DamageTypeEnum, SkillGroupItem> SkillGroups;

        [SaveValue]
        public List<SkillItem> Skills;

        [SaveValue]
        public List<QuestItem> Quests;

        [SaveValue]
        public SeasonInfo Season;

        /// <summary>
        /// Countdowns of the chests due.
        /// </summary>
        [SaveValue]
        public BattleReward ChestCount;

        [SaveValue]
        public int OpenChestCount;

        /// <summary>
        /// Offer key to the UTC ticks it was first shown.
        /// </summary>
        [SaveValue]
        public Dictionary<string, long> IapsShowTime;

        [SaveValue]
        public Dictionary<int, OfferItemsInfo> SpecialOfferInfo;

        [SaveValue]
        private List<FavoriteItem> favoriteItems;

        [SaveValue]
        private DateTime premiumEndTime;

        [SaveValue]
        public bool IsSendedToServer;

        [SaveValue]
        public string Email;

        #endregion

        public AccountInfo Info { get; set; }

        /// <summary>
        /// True once the account is registered and loaded, so it may be uploaded.
        /// </summary>
        public bool IsReady { get; set; }

        public string SupportId
        {
            get { return Info.pid; }
        }

        public string AuthKey
        {
            get { return Info.Credentials.Base64String; }
        }

        /// <summary>
        /// A player without credentials (the tutorial data) must register before going on.
        /// </summary>
        public bool TutorialNeedRegistration
        {
            get { return !Info.Credentials.IsValid; }
        }

        public bool IsCheater
        {
            get { return Info.Warnings >= StuffHolder.Stats.MaxWarning; }
        }

        public int CombatLevelPvP
        {
            get { return Info.Level; }
        }

        public IEnumerable<FavoriteItem> FavoriteItems
        {
            get { return favoriteItems; }
        }

        public List<TokenInventoryItem> GetTokenItems
        {
            get { return TokenItems; }
        }

        #region Timers

        public bool IsPremiumPlayer
        {
            get { return PremiumElapsed.TotalSeconds > 0; }
        }

        /// <summary>
        /// Premium time left by the server clock; zero when it has run out.
        /// </summary>
        public TimeSpan PremiumElapsed
        {
            get
            {
                TimeSpan result = premiumEndTime - ServerSettings.UtcNow;
                return result.TotalSeconds > 0 ? result : TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Time left until the free wheel; zero or less when it is ready.
        /// </summary>
        public TimeSpan WheelElapsed
        {
            get { return WheelLastDate + StuffHolder.Stats.FreeChestInterval - ServerSettings.UtcNow; }
        }

        public TimeSpan WatchVideoElapsed
        {
            get { return LastWatchVideoTime + StuffHolder.Stats.GoldForVideoCooldown - ServerSettings.UtcNow; }
        }

        /// <summary>
        /// Premium left is extended; expired premium starts again from now.
        /// </summary>
        public void AddPremiumTime(TimeSpan time, bool needSave)
        {
            DateTime from = IsPremiumPlayer ? premiumEndTime : ServerSettings.UtcNow;
            premiumEndTime = from + time;
            if (needSave && CharacterDataLayer.Manager != null)
            {
                CharacterDataLayer.Manager.NeedSave();
            }
        }

        #endregion

        #region Tutorial

        public bool TutorOnStage(TutorStatesEnum stage)
        {
            return TutorialStage == (int)stage;
        }

        /// <summary>
        /// Moves the tutorial past the given stage; it never moves back.
        /// </summary>
        public void TutorCompleteStage(TutorStatesEnum stage)
        {
            TutorialStage = Math.Max(TutorialStage, (int)stage + 1);
            if (CharacterDataLayer.Manager != null)
            {
                CharacterDataLayer.Manager.NeedSave();
            }
        }

        #endregion

        #region Currency and inventory

        /// <summary>
        /// A currency the save holds no entry for counts as 0.
        /// </summary>
        public int GetCurrency(CurrencyEnum type)
        {
            ProtectedInt value;
            return Currency.TryGetValue(type, out value) ? (int)value : 0;
        }

        /// <summary>
        /// A negative value spends; callers check the balance first.
        /// </summary>
        public void ChangeCurrency(CurrencyEnum type, int value)
        {
            Currency[type] = GetCurrency(type) + value;
        }

        public int GetInventoryItemsAmount()
        {
            return InventoryItems.Sum(i => (int)i.Amount);
        }

        public int GetInventoryItemsAmount(InventoryItem item)
        {
            return InventoryItems.Where(i => i.Rarity == item.Rarity && i.ItemSubtype == item.ItemSubtype).Sum(i => (int)i.Amount);
        }

        /// <summary>
        /// Adds item.Amount (negative to spend) to the stack of the same rarity and subtype.
        /// </summary>
        public void ChangeInventoryItemsAmount(InventoryItem item)
        {
            var stack = InventoryItems.FirstOrDefault(i => i.Rarity == item.Rarity && i.ItemSubtype == item.ItemSubtype);
            if (stack == null)
            {
                InventoryItems.Add(new InventoryItem(item.Rarity, item.ItemSubtype) { Amount = (int)item.Amount });
            }
            else
            {
                stack.Amount = (int)stack.Amount + (int)item.Amount;
            }
        }

        public int GetInventoryTokenAmount(int id)
        {
            return TokenItems.Where(i => i.Id == id).Sum(i => (int)i.Amount);
        }

        public void ChangeInventoryTokenAmount(TokenInventoryItem item)
        {
            var stack = TokenItems.FirstOrDefault(i => i.Id == item.Id);
            if (stack == null)
            {
                TokenItems.Add(new TokenInventoryItem(item.Id, item.Amount));
            }
            else
            {
                stack.Amount = (int)stack.Amount + (int)item.Amount;
            }
        }

        public WeaponItem AddNewWeapon(string key)
        {
            return AddNewWeapon(new WeaponItem(key));
        }

        public WeaponItem AddNewWeapon(WeaponItem item)
        {
            item.IsShowNotification = true;
            ArmoryInfo.Add(item);
            if (CharacterDataLayer.Manager != null)
            {
                CharacterDataLayer.Manager.NeedSave();
            }
            return item;
        }

        public ArmorItem AddNewArmor(ArmorItem item)
        {
            item.IsShowNotification = true;
            ArmoryInfo.Add(item);
            return item;
        }

        #endregion

        #region Skills

        public Dictionary<DamageTypeEnum, SkillGroupItem> GetSkillGroups()
        {
            return SkillGroups;
        }

        public SkillGroupItem GetSkillGroup(DamageTypeEnum type)
        {
            SkillGroupItem group;
            if (!SkillGroups.TryGetValue(type, out group))
            {
                group = new SkillGroupItem(type);
                SkillGroups[type] = group;
            }
            return group;
        }

        #endregion

        #region Session

        public void SessionStart()
        {
            ExpInfo.SessionStart();
            Quests.ForEach(q => q.SessionStart());
        }

        public void SessionEnd()
        {
            ExpInfo.SessionEnd();
            Quests.ForEach(q => q.SessionEnd());
        }

        #endregion

        /// <summary>
        /// Fills in the account after the server registered it, and keeps the credentials in the
        /// files the next run logs in with.
        /// </summary>
        public void SetRegistrationsData(string nickname, CredentialsInfo credentials)
        {
            Info.Nickname = nickname;
            Info.pid = credentials.Uid;
            Info.Device_Id = credentials.Pwd;
            Created = ServerSettings.UtcNow;
            TutorCompleteStage(TutorStatesEnum.NeedRegistration);
            IsReady = true;
            AccountManager.SaveCredentialsToFile(credentials);
        }

        /// <summary>
        /// A new player: the first weapon of each slot (a rifle first, lowest rarity, no exclusive
        /// one) and the first armour of each slot, equipped, and the start currency.
        /// </summary>
        public static void MakeTutorialData()
        {
            var data = new CharacterData();
            data.Info.Nickname = "Player";
            data.TutorialStage = (int)TutorStatesEnum.Combat;

            foreach (var slot in Helper.GetActualWeaponSlots())
            {
                var stuff = StuffHolder.StuffWeapons.Where(o => o.Slot == slot && !o.Exclusive)
                    .OrderBy(o => o.DamageType != DamageTypeEnum.Rifle).ThenBy(o => o.Rarity).ThenBy(o => o.StuffId).FirstOrDefault();
                if (stuff != null)
                {
                    data.ArmoryInfo.Add(new WeaponItem(stuff.StuffId, 1));
                }
            }

            foreach (var slot in Helper.GetEnumValues<ArmorSlotEnum>())
            {
                var stuff = StuffHolder.StuffArmor.Where(o => o.Slot == slot).OrderBy(o => o.Rarity).ThenBy(o => o.StuffId).FirstOrDefault();
                if (stuff != null)
                {
                    data.ArmoryInfo.Add(new ArmorItem(stuff.StuffId));
                }
            }

            data.ArmoryInfo.EquipSomeItems();
            data.ChangeCurrency(CurrencyEnum.Gold, StuffHolder.Stats.GetInt("Character", "Start gold", 0));
            data.ChangeCurrency(CurrencyEnum.Tags, StuffHolder.Stats.GetInt("Character", "Start tags", 0));
            Instance = data;
        }

        public string GetFullStringJsonData()
        {
            var json = new JSONObject();
            json["data"] = GetJsonData();
            json["info"] = Info.GetJsonData();
            return json.ToString();
        }

        /// <summary>
        /// Null when the save cannot be read.
        /// </summary>
        public static CharacterData Load(JSONNode data)
        {
            try
            {
                var result = new CharacterData();
                result.LoadFromJson(data["data"]);
                result.Info.LoadFromJson(data["info"]);
                result.PostLoading();
                return result;
            }
            catch (Exception e)
            {
                Debug.Log("Fail to load JSON data");
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Wires what the save does not hold: the leveling delegates, the equipped items and the
        /// quest definitions (quests of a task no longer in the table are dropped).
        /// </summary>
        private void PostLoading()
        {
            ConfigExp();
            ArmoryInfo.RestoreEquippedItems();
            foreach (var quest in Quests.ToArray())
            {
                var task = StuffHolder.StuffTasks.FirstOrDefault(o => o.Id == (int)quest.TaskId);
                if (task == null)
                {
                    Quests.Remove(quest);
                }
                else
                {
                    quest.Load(task, task.BaseCount);
                }
            }
        }

        private void ConfigExp()
        {
            ExpInfo.Config(
                () => StuffHolder.Stats.MaxLevelCharacter,
                () => Info.Level,
                l => Info.Level = l,
                OnLevelUp,
                StuffHolder.LevelingCharacter.Cast<IExpInterval>().ToList());
        }

        /// <summary>
        /// One skill point per level gained.
        /// </summary>
        private void OnLevelUp(int level, double sessionSeconds)
        {
            Debug.LogFormat("[CharacterData] level {0} after {1:0} s", level, sessionSeconds);
            FreeSkillPoint++;
        }
    }
}
