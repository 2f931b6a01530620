/*
 * Holds an old-format player save: account info, profile, currencies, armor and weapon inventory,
 * and a premium end time. Load builds a blank instance, fills the marked fields from the "data"
 * node and Info from the "info" node, and returns null if any step throws. Premium and
 * cheater-warning status are computed on demand from stored values and the server clock.
 * ConvertToNewData turns this save into the FlatArmy2 character in order: league-based starting
 * currency, carried-over balances and premium time, weapons and armors matched by key, then
 * restored equipped items.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmyBA.Character.Inventory;
using DalriVex.Center.SimpleJSON;
using UnityEngine.Events;
using System.Linq;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmyBA.Character
{
    public class CharacterData : BaseSaveObject
    {
        public class OnLevelUpEvent : UnityEvent<int> { }

        /// <summary>
        /// The collections and Info are created before any loading so Load and the getters can
        /// write into and read from them; the string fields start empty rather than null.
        /// </summary>
        public CharacterData()
        {
            Info = new AccountInfo();
            ArmoryInfo = new PlayerInventory();
            Currency = new Dictionary<CurrencyEnum, ProtectedInt>();
            Profile = new ProfileInfo();
            PostLoading();
            Email = string.Empty;
            PushId = string.Empty;
            PushToken = string.Empty;
        }

        public static CharacterData Instance { get; set; }

        protected const string timerPremiumKey = "premium";

        [SaveValue]
        public int TutorialStage;

        [SaveValue]
        public bool ConvertedAccount;

        [SaveValue]
        public DateTime Created;

        [SaveValue]
        public DateTime WheelLastDate;

        [SaveValue]
        public int LocalWarnings;

        [SaveValue]
        public ProfileInfo Profile;

        [SaveValue]
        public PlayerInventory ArmoryInfo;

        [SaveValue]
        public Dictionary<CurrencyEnum, ProtectedInt> Currency;

        [SaveValue]
        private DateTime premiumEndTime;

        public double TotalSessionDuration;

        public bool IsReady { get; set; }

        public bool IsPremiumPlayer
        {
            get { return PremiumElapsed.TotalSeconds > 0; }
        }

        public TimeSpan PremiumElapsed
        {
            get
            {
                // Measures remaining premium against server time; a past end time or a flagged
                // back-time cheater gives a zero span, which makes IsPremiumPlayer false.
                TimeSpan result = premiumEndTime - ServerSettings.UtcNow;
                if (!BackTimeCheater && result.TotalSeconds > 0)
                    return result;
                else
                    return new TimeSpan();
            }
        }

        public int DayOfPlaying
        {
            get
            {
                // Counts calendar days in local time, not elapsed hours: created at 23:50 and read
                // at 00:10 the next day gives 1.
                DateTime createdLocal = Created.ToLocalTime();
                var startDate = new DateTime(createdLocal.Year, createdLocal.Month, createdLocal.Day);
                var curDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                return (int)(curDate - startDate).TotalDays;
            }
        }

        public int GetCurrency(CurrencyEnum type)
        {
            // Throws KeyNotFoundException when the type has no entry; the stored ProtectedInt goes
            // through its explicit int cast.
            return (int)Currency[type];
        }

        public bool IsValid()
        {
            // Needs at least one armor and one weapon.
            return ArmoryInfo.Armors.Count > 0 && ArmoryInfo.Weapons.Count > 0;
        }

        internal DalriVex.FlatArmy2.Character.CharacterData ConvertToNewData()
        {
            // Takes one token of every Uncommon stuff token, each created with 1.
            List<TokenInventoryItem> tokens = DalriVex.FlatArmy2.Stuff.StuffHolder.StuffTokens
                .Where(o => o.Rarity == DalriVex.FlatArmy2.Rarity.Uncommon)
                .Select(o => new TokenInventoryItem(o.Id, 1))
                .ToList();
            // FreeSkillPoint is one less than the old level, so level 10 gives 9.
            DalriVex.FlatArmy2.Character.CharacterData result = new DalriVex.FlatArmy2.Character.CharacterData()
            {
                Info = Info,
                TutorialStage = 8,
                FreeSkillPoint = (int) Info.Level - 1,
                Profile = Profile,
                Created = Created,
                MaxRating = new RatingInfo(Info.Rating.Elo),
                InventoryItems = new List<InventoryItem>(),
                TokenItems = tokens
            };

            // Starting currency grows with league; League counts from 0, the table from 1 as the
            // league names do (league_1..league_6).
            switch (Info.Rating.League + 1)
            {
                case 6:
                    result.Currency[CurrencyEnum.Gold] = 1500;
                    result.Currency[CurrencyEnum.Tags] = 15000;
                    break;
                case 5:
                    result.Currency[CurrencyEnum.Gold] = 1000;
                    result.Currency[CurrencyEnum.Tags] = 15000;
                    break;
                case 4:
                    result.Currency[CurrencyEnum.Gold] = 700;
                    result.Currency[CurrencyEnum.Tags] = 10000;
                    break;
                case 3:
                    result.Currency[CurrencyEnum.Gold] = 500;
                    result.Currency[CurrencyEnum.Tags] = 10000;
                    break;
                case 2:
                    result.Currency[CurrencyEnum.Gold] = 350;
                    result.Currency[CurrencyEnum.Tags] = 5000;
                    break;
                case 1:
                // League 0, and any league that maps outside 1..6, gets the lowest amounts; league
                // 3 instead maps to case 4 with 700 Gold and 10000 Tags.
                default:
                    result.Currency[CurrencyEnum.Gold] = 200;
                    result.Currency[CurrencyEnum.Tags] = 5000;
                    break;
            }

            // The old Gold and Tags balances are applied through ChangeCurrency only after the
            // league amounts are set.
            result.ChangeCurrency(CurrencyEnum.Gold, this.GetCurrency(CurrencyEnum.Gold));
            result.ChangeCurrency(CurrencyEnum.Tags, this.GetCurrency(CurrencyEnum.Tags));

            // Carries over only the premium time still left, which is zero if it has expired or
            // the player is flagged as a cheater.
            result.AddPremiumTime(PremiumElapsed, false);

            foreach (WeaponItem item in ArmoryInfo.Weapons)
            {
                try
                {
                    // Old weapons are matched to new stuff by key string; a key with no match is
                    // skipped, and each new weapon is created at the account's level.
                    var stuffWeapon = StuffHolder.StuffWeapons.FirstOrDefault(o => o.Key == item.Key);
                    if (stuffWeapon != null)
                    {
                        var inventoryWeaponItem = DalriVex.FlatArmy2.Character.Inventory.WeaponItem.Create(stuffWeapon.StuffId, 0f, (int)Info.Level);
                        result.AddNewWeapon(inventoryWeaponItem);
                    }
                }
                catch (Exception e)
                {
                    // A failure on one item, such as an id absent from the key table, is logged
                    // and the loop moves on to the next item.
                    Debug.LogException(e);
                }
            }

            foreach (ArmorItem item in ArmoryInfo.Armors)
            {
                try
                {
                    var stuffArmor = StuffHolder.StuffArmor.FirstOrDefault(o => o.Key == item.Key);
                    if (stuffArmor != null)
                    {
                        var inventoryArmorItem = DalriVex.FlatArmy2.Character.Inventory.ArmorItem.Create(stuffArmor.StuffId, 0f, (int)Info.Level);
                        result.AddNewArmor(inventoryArmorItem);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            // Called after both loops, once every converted item is in the new inventory.
            result.ArmoryInfo.RestoreEquippedItems();
            return result;
        }

        public string SupportId
        {
            get { return Info.pid; }
        }

        public AccountInfo Info { get; set; }

        public string AuthKey
        {
            // Base64 of "uid:pwd" built from the account credentials.
            get { return Info.Credentials.Base64String; }
        }

        public string Email { get; set; }

        public string PushId { get; set; }

        public string PushToken { get; set; }

        public bool BackTimeCheater { get; set; }

        public bool NeedShowCheaterMessage
        {
            get
            {
                // True while the server has issued more warnings than were last acknowledged; with
                // Info.Warnings 3 and LocalWarnings 1 it stays true until set.
                return LocalWarnings < Info.Warnings;
            }
            set
            {
                // Setting true marks the current warnings as seen; false cannot be set.
                if (value)
                {
                    LocalWarnings = Info.Warnings;
                }
                else
                {
                    throw new Exception("Operation not allowed");
                }
            }
        }

        public static CharacterData Load(JSONNode data)
        {
            CharacterData result = null;
            // Any exception while reading either node is logged and turns into a null result, so
            // callers must check for null.
            try
            {
                result = new CharacterData();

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

        void PostLoading()
        {
        }

        public override void LoadFromJson(JSONNode data)
        {
            base.LoadFromJson(data);
        }
    }
}
