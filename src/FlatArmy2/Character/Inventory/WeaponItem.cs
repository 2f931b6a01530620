using System;
using System.Collections.Generic;
using System.Linq;

using DalriVex.Center.SimpleJSON;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FlatArmy2.Character;

using UnityEngine;

namespace DalriVex.FlatArmy2.Character.Inventory
{
    /// <summary>
    /// Weapon owned by the player; damage scales with level plus the fractional progress inside it,
    /// and the active tokens add their effects.
    /// </summary>
    [Serializable]
    public class WeaponItem : BaseSaveObject, IDisplayItem, IArmoryItem, INotification, IRewardItem, IUpgradeableItem
    {
        [SaveValue]
        public int StuffId;

        [SaveValue]
        public ProtectedInt level;

        [SaveValue]
        private ExpContainer progress;

        [SaveValue]
        private List<int> activeTokens;

        [SaveValue]
        protected bool isShowNotification;

        private StuffWeapon stuff;

        private static readonly StuffWeapon.Props defaultProps = new StuffWeapon.Props();

        public WeaponItem()
        {
            level = new ProtectedInt(1);
            progress = new ExpContainer();
            activeTokens = new List<int>();
        }

        public WeaponItem(int stuffId)
            : this()
        {
            this.StuffId = stuffId;
            ConfigProgress();
        }

        public WeaponItem(int stuffId, int level)
            : this(stuffId)
        {
            this.level = level;
        }

        public WeaponItem(string key)
            : this(StuffHolder.StuffWeapons.First(o => o.Key == key).StuffId)
        {
        }

        public WeaponItem(WeaponItem copy)
            : this(copy.StuffId, copy.Level)
        {
            this.activeTokens = new List<int>(copy.activeTokens);
        }

        public ProtectedInt Level
        {
            get { return level; }
            set { level = value; }
        }

        public ExpContainer Progress
        {
            get { return progress; }
        }

        /// <summary>
        /// Ids of the tokens set into the weapon.
        /// </summary>
        public List<int> ActiveTokens
        {
            get { return activeTokens; }
            set { activeTokens = value; }
        }

        /// <summary>
        /// Tokens that fit this weapon's damage type.
        /// </summary>
        public IEnumerable<StuffWeaponToken> AvailableToken
        {
            get
            {
                var damageTypeFlag = StuffWeapon.DamageType.ToDamageTypeFlagEnum();
                return StuffHolder.StuffTokens.Where(o => o.CanEquipToWeapon(damageTypeFlag));
            }
        }

        public bool IsShowNotification
        {
            get { return this.isShowNotification; }
            set { this.isShowNotification = value; }
        }

        public int ItemStuffId
        {
            get { return this.StuffId; }
        }

        #region WeaponItem

        public Rarity Rarity
        {
            get { return this.StuffWeapon.Rarity; }
        }

        public string DisplayName
        {
            get { return this.StuffWeapon.DisplayName; }
        }

        public string DisplayDesc
        {
            get { return this.StuffWeapon.DisplayDesc; }
        }

        public Sprite Icon
        {
            get { return this.StuffWeapon.Icon; }
        }

        public GameObject Prefab
        {
            get { return Helper.GetWeaponPrefab(this.StuffWeapon.Key); }
        }

        public string Key
        {
            get { return this.StuffWeapon.Key; }
        }

        /// <summary>
        /// Throws ItemNotFoundException for an id the weapon table does not hold.
        /// </summary>
        public StuffWeapon StuffWeapon
        {
            get
            {
                if (this.stuff == null)
                {
                    this.stuff = StuffHolder.StuffWeapons.FirstOrDefault(o => o.StuffId == this.StuffId);
                    if (this.stuff == null)
                    {
                        throw new ItemNotFoundException();
                    }
                }
                return this.stuff;
            }
        }

        #endregion

        /// <summary>
        /// The weapon's stats at its level and progress, with the active tokens.
        /// </summary>
        public StuffWeapon.Props GetWeaponPropsFull()
        {
            var props = new StuffWeapon.Props(StuffWeapon.Properties);
            foreach (var type in props.Keys.ToArray())
            {
                props[type] = GetWeaponValue(type, null);
            }
            return props;
        }

        /// <summary>
        /// One stat with the given tokens (null: the active ones). Damage grows by "DPS per level"
        /// per level like armour health. A stat that defaults to 1 in Props is a multiplier, so a
        /// token effect of 0.05 adds 5%; on the others the effect is added as it is.
        /// </summary>
        public float GetWeaponValue(EquipPropsEnum type, List<StuffWeaponToken> tokens)
        {
            if (tokens == null)
            {
                tokens = StuffHolder.StuffTokens.Where(o => activeTokens.Contains(o.Id)).ToList();
            }
            float value = StuffWeapon.Properties[type];
            if (type == EquipPropsEnum.Dmg)
            {
                value *= Mathf.Pow(StuffHolder.Stats.GetFloat("Combat", "DPS per level"), (int)Level + (float)Progress.ExpProgress - 1f);
            }
            float effect = tokens.Sum(o => o.GetValueSumm(type));
            return defaultProps[type] == 1f ? value * (1f + effect) : value + effect;
        }

        public override void LoadFromJson(JSONNode json)
        {
            base.LoadFromJson(json);

            // An id no longer in the table is left unconfigured; PlayerInventory drops it.
            if (StuffHolder.StuffWeapons.Any(o => o.StuffId == StuffId))
            {
                ConfigProgress();
            }
        }

        /// <summary>
        /// Levels are capped at 30 and leveling data comes from the table for this weapon's rarity.
        /// </summary>
        private void ConfigProgress()
        {
            progress.Config(
                () => { return 30; },
                () => { return level.Value; },
                (l) => { level.Value = l; },
                (levels, sessionDuration) =>
                {
                },
                StuffHolder.UpgradeWeaponInfo[Rarity].Cast<IExpInterval>().ToList()
            );
        }

        public override string ToString()
        {
            return string.Format("[WeaponItem] StuffId:'{0}', Level:'{1}'", StuffId, Level);
        }

        /// <summary>
        /// A weapon at the character's level.
        /// </summary>
        public static WeaponItem Create(int stuffId)
        {
            return Create(stuffId, (float)CharacterData.Instance.ExpInfo.ExpProgress, CharacterData.Instance.Info.Level);
        }

        /// <summary>
        /// Unlike armour, a weapon has no quality modifier, so the progress is not used.
        /// </summary>
        public static WeaponItem Create(int stuffId, float progress, int level)
        {
            return new WeaponItem(stuffId, level);
        }

        /// <summary>
        /// A random weapon of the rarity and damage type.
        /// </summary>
        public static WeaponItem Create(Rarity rarity, DamageTypeEnum damageType)
        {
            StuffWeapon weapon = StuffHolder.StuffWeapons.Where(o => o.Rarity == rarity && o.DamageType == damageType)
                .OrderBy(o => UnityEngine.Random.value).FirstOrDefault();

            if (weapon == null)
                throw new System.NullReferenceException("No suitable weapon to create");

            return Create(weapon.StuffId);
        }

        /// <summary>
        /// A random weapon of the rarity, one the player does not own yet while there is one;
        /// exclusive weapons are not crafted.
        /// </summary>
        public static WeaponItem CreateMissing(Rarity rarity)
        {
            var owned = CharacterData.Instance.ArmoryInfo.Weapons.Select(o => o.StuffId).ToList();
            var weapons = StuffHolder.StuffWeapons.Where(o => o.Rarity == rarity && !o.Exclusive).ToList();
            var missing = weapons.Where(o => !owned.Contains(o.StuffId)).ToList();

            StuffWeapon weapon = (missing.Count > 0 ? missing : weapons).GetRandomValue();
            if (weapon == null)
                throw new System.NullReferenceException("No suitable weapon to craft");

            return Create(weapon.StuffId);
        }

        /// <summary>
        /// A level 1 weapon without tokens, as another player's weapon is first built.
        /// </summary>
        public static WeaponItem GetSimpleWeapon(int stuffId)
        {
            return new WeaponItem(stuffId);
        }
    }
}
