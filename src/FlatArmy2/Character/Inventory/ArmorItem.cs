/*
 * Represents one owned armor piece: its catalog stuff id, level, experience container, random
 * modifier and upgrade count. Catalog data is resolved lazily by stuff id, and Power and props
 * derive maximum health from the catalog value, scaled exponentially by level plus the fraction of
 * progress. The experience container is wired to this item's level field both when the item is
 * built from a stuff id and after loading from JSON. The static Create methods size new items to
 * the character's current level and exp progress.
 */
using System;
using System.Linq;

using DalriVex.Center.SimpleJSON;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FlatArmy2.Character;

using UnityEngine;

namespace DalriVex.FlatArmy2.Character.Inventory
{
    [Serializable]
    public class ArmorItem : BaseSaveObject, IDisplayItem, IArmoryItem, INotification, IRewardItem, IUpgradeableItem
    {
        [SaveValue]
        public int StuffId;

        [SaveValue]
        public ProtectedInt level;

        [SaveValue]
        private ExpContainer progress;

        [SaveValue]
        public float Modifier;

        [SaveValue]
        protected int Upgrade;

        [SaveValue]
        protected bool isShowNotification;

        private StuffArmor stuff;

        /// <summary>
        /// Starts at level 1 with an experience container that is not configured yet; the other
        /// constructors or LoadFromJson must configure it.
        /// </summary>
        public ArmorItem()
        {
            level = new ProtectedInt(1);
            progress = new ExpContainer();
        }

        /// <summary>
        /// Resolves the key through the armor catalog; a key with no match throws when reading
        /// StuffId from the null result.
        /// </summary>
        public ArmorItem(string key)
            : this(StuffHolder.StuffArmor.FirstOrDefault(o => o.Key == key).StuffId)
        {
            
        }


        public ArmorItem(int stuffId)
            :this()
        {
            // StuffId must be set before Config, because Rarity below reads the catalog entry to
            // pick the interval list.
            this.StuffId = stuffId;
            // Level cap 30; the getter and setter close over this object, so they follow later
            // replacements of the level field. Level changes are reported to an empty callback.
            progress.Config(
                () => { return 30; },
                () => { return level.Value; },
                (l) => { level.Value = l; },
                (int levels, double sessionDuration) =>
                {
                },
                StuffHolder.UpgradeWeaponInfo[Rarity].Cast<IExpInterval>().ToList()
            );
        }

        public ArmorItem(int stuffId, int level, float modifier, int upgrades)
            : this(stuffId)
        {
            // Replaces the level field after the base constructor has already configured progress;
            // the Config delegates read this new value.
            this.level = level;
            this.Modifier = modifier;
            this.Upgrade = upgrades;
        }

        public ProtectedInt Level
        {
            get { return level; }
            set { level = value; }
        }

        public ExpContainer Progress
        {
            get
            {
                return progress;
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

        #region ArmorItem

        public Rarity Rarity
        {
            get { return this.StuffArmor.Rarity; }
        }

        public string DisplayName
        {
            get { return this.StuffArmor.DisplayName; }
        }

        public string DisplayLevel
        {
            get { return this.Level.ToString(); }
        }

        public GameObject Prefab
        {
            get { return this.StuffArmor.Prefab; }
        }

        public Sprite Icon
        {
            get { return this.StuffArmor.Icon; }
        }

        public Sprite SlotIcon
        {
            get { return this.StuffArmor.SlotIcon; }
        }

        public string Key
        {
            get
            {
                return this.StuffArmor.Key;
            }
        }

        public string DisplayDesc
        {
            get { throw new NotImplementedException(); }
        }

        public float Power
        {
            // Example: level 4 with progress 0.5 evaluates health at level 4.5.
            get { return ParamFromLevel((int)Level + (float)Progress.ExpProgress); }
        }

        public StuffArmor StuffArmor
        {
            get
            {
                try
                {
                    if (this.stuff == null)
                    {
                        // The catalog match is cached; later calls skip the search.
                        this.stuff = StuffHolder.StuffArmor.FirstOrDefault(o => o.StuffId == this.StuffId);

                        if (this.stuff == null)
                        {
                            // No catalog match yields a placeholder with slot value 250, which is
                            // also cached, so the lookup is never retried.
                            this.stuff = new StuffArmor();
                            this.stuff.Slot = (ArmorSlotEnum)250;
                        }
                    }
                }
                catch
                {
                    // Logs the stuff id and rethrows the same exception.
                    UnityEngine.Debug.LogWarning(this.StuffId);
                    throw;
                }
                return this.stuff;
            }
        }

        #endregion

        public override void LoadFromJson(JSONNode json)
        {
            // Saved fields load first, because Rarity in the Config call below depends on the
            // loaded StuffId.
            base.LoadFromJson(json);

            // Items created through the parameterless constructor get their level delegates and
            // exp only here, from the saved progress fraction.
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
            return string.Format("[ArmorItem]  Key:'{0}', Slot:'{1}'", StuffArmor.Key, StuffArmor.Slot);
        }
        
        /// <summary>
        /// Sizes the item to the character's current level and exp progress.
        /// </summary>
        public static ArmorItem Create(int stuffId)
        {
            int level = CharacterData.Instance.Info.Level;
            float progress = (float)CharacterData.Instance.ExpInfo.ExpProgress;

            return Create(stuffId, progress, level);
        }

        public static ArmorItem Create(int stuffId, float progress, int level)
        {
            // Example: progress 0.9 with a roll of +0.15 gives 1.05, which is clamped to 1. The
            // upgrade count starts at 0.
            float modifier = Mathf.Clamp01(progress + UnityEngine.Random.Range(-0.2f, 0.2f));

            return new ArmorItem(stuffId, level, modifier, 0);
        }

        
        public static ArmorItem Create(Rarity rarity, ArmorSlotEnum slot, float progress, int level)
        {
            // Shuffles the catalog entries matching the rarity and slot by random key and takes
            // the first one; with no match it throws.
            StuffArmor armor = StuffHolder.StuffArmor.Where(o => o.Rarity == rarity 
                                                              && o.Slot == slot).OrderBy(o => UnityEngine.Random.value)
                .FirstOrDefault();

            if (armor == null)
                throw new System.NullReferenceException("No suitable armor to craft");

            return Create(armor.StuffId, progress, level);
        }

        public static ArmorItem Create(Rarity rarity)
        {
            // Picks one of Body, Headgear or Legs at random.
            ArmorSlotEnum slot = Helper.GetRandomValue(new[] { ArmorSlotEnum.Body, ArmorSlotEnum.Headgear, ArmorSlotEnum.Legs });

            return Create(rarity, slot);
        }


        public static ArmorItem Create(Rarity rarity, ArmorSlotEnum slot)
        {
            int level = CharacterData.Instance.Info.Level;
            float progress = (float)CharacterData.Instance.ExpInfo.ExpProgress;

            return Create(rarity, slot, progress, level);
        }

        public int ParamFromLevel(float level)
        {
            // Health is truncated to an int.
            return (int)GetArmorPropsFull(level)[EquipPropsEnum.MaxHealth];
        }

        public StuffWeapon.Props GetArmorPropsFull()
        {
            return GetArmorPropsFull((int)Level + (float)Progress.ExpProgress);
        }

        public StuffWeapon.Props GetArmorPropsFull(float level)
        {
            StuffArmor armor = StuffArmor;
            StuffWeapon.Props props = new StuffWeapon.Props();
            // Example: MaxHealth 100, a per-level factor of 1.1 and level 3 give 100 × 1.1² = 121;
            // level 1 returns the catalog value.
            props[EquipPropsEnum.MaxHealth] = armor.MaxHealth * Mathf.Pow(StuffHolder.Stats.GetFloat("Combat", "DPS per level"), level - 1f);
            return props;
        }
    }
}
