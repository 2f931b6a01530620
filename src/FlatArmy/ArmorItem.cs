/*
 * Describes one owned armor piece that is saved through BaseSaveObject and is used both as a
 * reward and as an armory entry. StuffId, Modifier, level and upgrades are the fields tagged for
 * saving. The public properties and the explicit IArmoryItem members read the same level and
 * upgrades fields, but several interface members return fixed values rather than fields. StuffKey
 * turns StuffId into a text key, and Salvage asks InventoryItem.Generate for a new reward.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using DalriVex.FlatArmy2;

namespace DalriVex.FlatArmy
{
    [Serializable]
    public class ArmorItem : BaseSaveObject, IRewardItem, IArmoryItem
    {
        [SaveValue]
        public int StuffId;

        [SaveValue]
        public float Modifier;

        [SaveValue]
        protected int level;

        [SaveValue]
        protected int upgrades;

        /// <summary>
        /// Unlike the four fields above, Icon, UpgradePrice and DisplayName carry no SaveValue tag.
        /// </summary>
        public Sprite Icon;
        public int UpgradePrice;
        public string DisplayName;

        #region Lifecycle
        public ArmorItem()
        {
            // Starts level from a ProtectedInt built with 1, through its explicit conversion to
            // int. The four-argument constructor chains here first and then overwrites level with
            // its own argument.
            level = (int)new ProtectedInt(1);
        }

        /// <summary>
        /// The deserialization path hands info and context to BaseSaveObject and does not chain to
        /// the parameterless constructor, so the starting level set there is not applied here.
        /// </summary>
        protected ArmorItem(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }
        public ArmorItem(int stuffId, int level, float modifier, int upgrades)
            : this()
        {
            this.level = level;
            this.Modifier = modifier;
            this.upgrades = upgrades;
            this.StuffId = stuffId;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Level and Upgrades share their backing fields with IArmoryItem.Level and
        /// IArmoryItem.Upgrades, so a write through either view shows in both.
        /// </summary>
        public int Level
        {
            get { return level; }
            set { level = value; }
        }
        public int Upgrades
        {
            get { return upgrades; }
            set { upgrades = value; }
        }

        /// <summary>
        /// Fixed at Common, and Salvage passes this value on, so every armor piece salvaged through
        /// either route is generated as Common.
        /// </summary>
        public Rarity Rarity
        {
            get { return Rarity.Common; }
        }

        /// <summary>
        /// DisplayText and MaximumUpgrades are fixed: empty text and 0, whatever level or upgrades
        /// hold.
        /// </summary>
        public string DisplayText { get { return string.Empty; } }

        public int MaximumUpgrades { get { return 0; } }

        #endregion



        /// <summary>
        /// Returns the assigned Icon field, while the IArmoryItem view below returns null
        /// regardless of that field.
        /// </summary>
        Sprite IRewardItem.Icon
        {
            get { return Icon; }
        }

        int IArmoryItem.UpgradePrice
        {
            get { return UpgradePrice; }
        }

        int IArmoryItem.Level
        {
            get { return level; }
        }

        /// <summary>
        /// Reads and writes the same saved upgrades field as the public Upgrades.
        /// </summary>
        int IArmoryItem.Upgrades
        {
            get { return upgrades; }
            set { upgrades = value; }
        }

        int IArmoryItem.MaximumUpgrades
        {
            get { return 0; }
        }

        /// <summary>
        /// A caller holding the item as IArmoryItem gets null here, and an empty string for
        /// DisplayName, even when the public Icon and DisplayName fields are set.
        /// </summary>
        Sprite IArmoryItem.Icon
        {
            get { return null; }
        }

        Rarity IArmoryItem.Rarity
        {
            get { return Rarity.Common; }
        }

        string IArmoryItem.DisplayName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Maps StuffId by fixed ranges: 1–15 give head1–head15, 16–30 give body1–body15, 31–45
        /// give legs1–legs15, 46–48 give head16, body16 and legs16, and 49–57 give head17–head25.
        /// Ids 58, 59, 61 and 62 give legs25, body25, legs26 and body26. Id 60, zero, negatives and
        /// any other id give an empty string. Example: StuffId 47 returns body16.
        /// </summary>
        public string StuffKey
        {
            get
            {
                switch (StuffId)
                {
                    case 1:
                        return "head1";
                    case 2:
                        return "head2";
                    case 3:
                        return "head3";
                    case 4:
                        return "head4";
                    case 5:
                        return "head5";
                    case 6:
                        return "head6";
                    case 7:
                        return "head7";
                    case 8:
                        return "head8";
                    case 9:
                        return "head9";
                    case 10:
                        return "head10";
                    case 11:
                        return "head11";
                    case 12:
                        return "head12";
                    case 13:
                        return "head13";
                    case 14:
                        return "head14";
                    case 15:
                        return "head15";
                    case 16:
                        return "body1";
                    case 17:
                        return "body2";
                    case 18:
                        return "body3";
                    case 19:
                        return "body4";
                    case 20:
                        return "body5";
                    case 21:
                        return "body6";
                    case 22:
                        return "body7";
                    case 23:
                        return "body8";
                    case 24:
                        return "body9";
                    case 25:
                        return "body10";
                    case 26:
                        return "body11";
                    case 27:
                        return "body12";
                    case 28:
                        return "body13";
                    case 29:
                        return "body14";
                    case 30:
                        return "body15";
                    case 31:
                        return "legs1";
                    case 32:
                        return "legs2";
                    case 33:
                        return "legs3";
                    case 34:
                        return "legs4";
                    case 35:
                        return "legs5";
                    case 36:
                        return "legs6";
                    case 37:
                        return "legs7";
                    case 38:
                        return "legs8";
                    case 39:
                        return "legs9";
                    case 40:
                        return "legs10";
                    case 41:
                        return "legs11";
                    case 42:
                        return "legs12";
                    case 43:
                        return "legs13";
                    case 44:
                        return "legs14";
                    case 45:
                        return "legs15";
                    case 46:
                        return "head16";
                    case 47:
                        return "body16";
                    case 48:
                        return "legs16";
                    case 49:
                        return "head17";
                    case 50:
                        return "head18";
                    case 51:
                        return "head19";
                    case 52:
                        return "head20";
                    case 53:
                        return "head21";
                    case 54:
                        return "head22";
                    case 55:
                        return "head23";
                    case 56:
                        return "head24";
                    case 57:
                        return "head25";
                    case 58:
                        return "legs25";
                    case 59:
                        return "body25";
                    case 61:
                        return "legs26";
                    case 62:
                        return "body26";
                    default:
                        return string.Empty;
                }
            }
        }
        #region Methods
        /// <summary>
        /// Calls InventoryItem.Generate with this item's Rarity and false. WeaponItem.Salvage
        /// differs only in passing true.
        /// </summary>
        public IRewardItem Salvage()
        {
            return InventoryItem.Generate(Rarity, false);
        }

        /// <summary>
        /// Delegates to the public Salvage, so both routes give the same result.
        /// </summary>
        IRewardItem IArmoryItem.Salvage()
        {
            return Salvage();
        }
        #endregion
    }
}
