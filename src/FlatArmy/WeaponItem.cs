/*
 * Describes one owned weapon, saved through BaseSaveObject and used both as a reward and as an
 * armory entry. StuffId, Cooldown, DpsModifier, AccuracyModifier, level and upgrade carry
 * SaveValue tags, while RateOfFireModifier and the stat auto-properties do not. Create reads the
 * character's level and progress, rolls random modifiers and calls the full constructor. StuffKey
 * maps StuffId to a text key, UniqueId packs DPS and StuffId into one int, and Salvage asks
 * InventoryItem.Generate for a new reward.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using DalriVex.FlatArmy2;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// класс оружия
    /// </summary>
    [Serializable]
    public class WeaponItem : BaseSaveObject, IRewardItem, IArmoryItem
    {
        [SaveValue]
        public int StuffId;
        [SaveValue]
        public float Cooldown;
        [SaveValue]
        public float DpsModifier;
        [SaveValue]
        public float AccuracyModifier;
        [SaveValue]
        protected int level;
        [SaveValue]
        protected int upgrade;

        #region Lifecycle
        public WeaponItem()
        {
        }

        protected WeaponItem(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }
        /// <summary>
        /// The argument order is accuracy, then rate of fire, then DPS modifier, and Create relies
        /// on this order when it passes its rolls. Upgrades is set through its property, which
        /// writes the saved upgrade field.
        /// </summary>
        public WeaponItem(int stuffId, int level, float accModifier, float rateOfFireModifier, float dpsModifier, int upgrades)
            :this()
        {
            this.StuffId = stuffId;
            this.level = level;
            this.AccuracyModifier = accModifier;
            this.RateOfFireModifier = rateOfFireModifier;
            this.DpsModifier = dpsModifier;
            this.Upgrades = upgrades;
        }


        #endregion

        #region Properties

        public int Level
        {
            get { return level; }
            set { level = value; }
        }
        public int UniqueId
        {
            get
            {
                // Scales DPS by 65535, truncates toward zero, and shifts the result up 10 bits so
                // StuffId fills the low 10 bits. Example: DPS 0.5 gives 32767, which shifts to
                // 33553408, and StuffId 12 then makes 33553420. Results stay distinct only for
                // StuffId 0–1023 and scaled values below 2^22. A negative StuffId such as -10 sets
                // every high bit, so the result is just -10.
                int dpsBits = (int)(this.DPS * 65535) << 10;
                return dpsBits | this.StuffId;
            }
        }

        public float AccuracyModifierTotal
        {
            get;
            protected set;
        }

        /// <summary>
        /// The full constructor fills this, but unlike AccuracyModifier and DpsModifier it has no
        /// SaveValue tag.
        /// </summary>
        public float RateOfFireModifier
        {
            get;
            protected set;
        }

        public float DpsModifierTotal
        {
            get;
            protected set;
        }

        public float DamageModifierTotal
        {
            get;
            protected set;
        }

        public float RateOfFire
        {
            get;
            private set;
        }

        public float DPS
        {
            get;
            private set;
        }

        public float Damage
        {
            get;
            private set;
        }

        /// <summary>
        /// Maps 1–9 to melee1–9, 10–18 to rifle1–9, 19–26 to shotgun1–8, 27–34 to sniperrifle1–8
        /// and 35–42 to launcher1–8. Ids 43–55 map to premium variants, 56 to the exclusive tier,
        /// 57–58 to rifle10–11, 60–61 to sniperrifle9–10, 62–63 to launcher9–10, and -10 to
        /// frag_grenade. Id 59 and any other id give an empty string. Example: 44 returns
        /// rifle_premium_1.
        /// </summary>
        public string StuffKey
        {
            get
            {
                switch (this.StuffId)
				{
				case 1:
					return "melee1";
				case 2:
					return "melee2";
				case 3:
					return "melee3";
				case 4:
					return "melee4";
				case 5:
					return "melee5";
				case 6:
					return "melee6";
				case 7:
					return "melee7";
				case 8:
					return "melee8";
				case 9:
					return "melee9";
				case 10:
					return "rifle1";
				case 11:
					return "rifle2";
				case 12:
					return "rifle3";
				case 13:
					return "rifle4";
				case 14:
					return "rifle5";
				case 15:
					return "rifle6";
				case 16:
					return "rifle7";
				case 17:
					return "rifle8";
				case 18:
					return "rifle9";
				case 19:
					return "shotgun1";
				case 20:
					return "shotgun2";
				case 21:
					return "shotgun3";
				case 22:
					return "shotgun4";
				case 23:
					return "shotgun5";
				case 24:
					return "shotgun6";
				case 25:
					return "shotgun7";
				case 26:
					return "shotgun8";
				case 27:
					return "sniperrifle1";
				case 28:
					return "sniperrifle2";
				case 29:
					return "sniperrifle3";
				case 30:
					return "sniperrifle4";
				case 31:
					return "sniperrifle5";
				case 32:
					return "sniperrifle6";
				case 33:
					return "sniperrifle7";
				case 34:
					return "sniperrifle8";
				case 35:
					return "launcher1";
				case 36:
					return "launcher2";
				case 37:
					return "launcher3";
				case 38:
					return "launcher4";
				case 39:
					return "launcher5";
				case 40:
					return "launcher6";
				case 41:
					return "launcher7";
				case 42:
					return "launcher8";
				case 43:
					return "melee_premium_1";
				case 44:
					return "rifle_premium_1";
				case 45:
					return "shotgun_premium_1";
				case 46:
					return "sniperrifle_premium_1";
				case 47:
					return "launcher_premium_1";
				case 48:
					return "melee_premium_2";
				case 49:
					return "rifle_premium_2";
				case 50:
					return "shotgun_premium_2";
				case 51:
					return "melee_premium_3";
				case 52:
					return "rifle_premium_3";
				case 53:
					return "shotgun_premium_3";
				case 54:
					return "sniperrifle_premium_2";
				case 55:
					return "launcher_premium_2";
				case 56:
					return "exclusive_weapon_tier_1";
				case 57:
					return "rifle10";
				case 58:
					return "rifle11";
				case 60:
					return "sniperrifle9";
				case 61:
					return "sniperrifle10";
				case 62:
					return "launcher9";
				case 63:
					return "launcher10";
				case -10:
					return "frag_grenade";
				default:
					return string.Empty;
            }
        }
        }

        public int Upgrades
        {
            get { return upgrade; }
            set { upgrade = value; }
        }

        public int UpgradePrice
        {
            get;
            private set;
        }

        public int MaximumUpgrades
        {
            get;
            private set;
        }


        /// <summary>
        /// Joins the text L._ returns for "dps", a colon and space, and DPS formatted with "0",
        /// which rounds to a whole number, so DPS 12.6 shows as 13.
        /// </summary>
        public string DisplayText
        {
            get { return L._("dps") + ": " + this.DPS.ToString("0"); }
        }
        #endregion

        public Rarity Rarity
        {
            get { return Rarity.Common; }
        }

        public Sprite Icon
        {
            get { return null; }
        }

        public string DisplayName
        {
            get { return string.Empty; }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        #region Methods

        /// <summary>
        /// Rarity is always Common here, and true is passed where ArmorItem.Salvage passes false.
        /// </summary>
        public IRewardItem Salvage()
        {
            return InventoryItem.Generate(Rarity, true);
        }
        /// <summary>
        /// Reads CharacterData.Instance without a null check, so the character data must exist
        /// first. The three-argument overload avoids this dependency.
        /// </summary>
        public static WeaponItem Create(int stuffId)
        {
            float progress = CharacterData.Instance.LevelProgress;
            int level = CharacterData.Instance.Level;
            return Create(stuffId, progress, level);

        }
        public static WeaponItem Create(int stuffId, float progress, int level)
        {
            // Shifts progress by a random amount of up to 0.2 either way, then clamps it to 0–1.
            // Example: progress 0.9 with a roll of 0.15 gives 1.05, clamped to 1, and progress 0.1
            // with a roll of -0.18 gives 0. Accuracy and rate of fire are independent rolls in
            // 0–1, and upgrades start at 0.
            float dpsmodifier = Mathf.Clamp01(progress + UnityEngine.Random.Range(-0.2f, 0.2f));
            return new WeaponItem(stuffId, level, UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), dpsmodifier, 0);
        }


        #endregion
        #region Private Methods
        private void UpdateStats()
        {
      }
        #endregion
    }
}
