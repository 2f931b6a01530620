/*
 * Builds the display string for one weapon property as a chain of calls. A constructor stores the
 * property type and the weapon. ApplyValue or ApplyTokens then sets the raw number and its base
 * text. Later calls add a sign, a unit suffix, a localized description or a rich-text colour, and
 * ToString returns the result. Each step edits the current text, and ApplyValue overwrites it, so
 * decorations must come after the value. The static helpers combine a token or stored value with
 * its unit suffix.
 */
using System;
using System.Collections.Generic;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Annotations;

namespace DalriVex.FlatArmy2.Interface
{
    public class WeaponPropBuilder
    {
        /// <summary>
        /// Value used for sign and increase checks; for SpreadDecrease and MoveSpeed it is the
        /// value times 100.
        /// </summary>
        private float raw;
        private EquipPropsEnum type;
        private StuffWeapon stuffWeapon;
        private WeaponItem weaponItem;
        /// <summary>
        /// Stays "Not inited" until ApplyValue or SetText runs.
        /// </summary>
        private string text = "Not inited";

        public WeaponPropBuilder(EquipPropsEnum type)
        {
            this.type = type;
        }

        public WeaponPropBuilder(EquipPropsEnum type, StuffWeapon weapon, bool applyValue = false)
            :this(type)
        {
            this.stuffWeapon = weapon;
            if(applyValue)
            {
                // Takes the value stored on the weapon for this property type.
                ApplyValue(stuffWeapon.Properties[type]);
            }
        }

        public WeaponPropBuilder(EquipPropsEnum type, WeaponItem weapon, bool applyTokens = false)
            :this(type)
        {
            this.weaponItem = weapon;
            this.stuffWeapon = weapon.StuffWeapon;
            if(applyTokens)
            {
                // Computes the value from the item with no token list passed.
                ApplyTokens();
            }
        }

        public static string GetStatByWeapon(EquipPropsEnum type, WeaponItem weapon)
        {
            return new WeaponPropBuilder(type, weapon, true)
                .ApplyMeasure().ToString();
        }

        public static string GetStatByStuff(EquipPropsEnum type, StuffWeapon weapon)
        {
            return new WeaponPropBuilder(type, weapon, true)
                .ApplyMeasure().ToString();
        }

        public WeaponPropBuilder ApplyDesc()
        {
            // The key is effect_increase_ or effect_decrease_ plus the lower-cased type name,
            // chosen by IsIncreaseValue, and the current text fills the format argument. For
            // example, raw 5 for Dmg gives key effect_increase_dmg with "5".
            text = L._((IsIncreaseValue() ? "effect_increase_" : "effect_decrease_") + type.ToString().ToLower(), text);
            return this;
        }

        public WeaponPropBuilder ApplyValue(float value)
        {
            this.raw = value;
            // The default format keeps at most one decimal: 2.46 becomes "2.5" and 3.0 becomes
            // "3".
            text = String.Format("{0:0.#}", raw);
            switch (this.type)
            {
                case EquipPropsEnum.SpreadDecrease:
                case EquipPropsEnum.MoveSpeed:
                    // These two show as whole percentages: 0.15 becomes raw 15 and text "15".
                    this.raw = value * 100;
                    text = String.Format("{0:0}", raw);
                    break;
                case EquipPropsEnum.Dmg:
                    // Damage shows as a whole number: 12.6 becomes "13" while raw stays 12.6.
                    this.text = String.Format("{0:0}", raw);
                    break;
            }
            return this;
        }

        public WeaponPropBuilder ApplyTokens(List<StuffWeaponToken> tokens = null)
        {
            if (weaponItem == null)
            {
                // Token-based values need a WeaponItem, so a builder made from a StuffWeapon alone
                // throws here.
                throw new Exception("No weapon");
            }
            return ApplyValue(weaponItem.GetWeaponValue(type, tokens));
        }

        public WeaponPropBuilder ApplySign()
        {
            // Zero counts as non-negative and gets "+"; negative values already carry "-" from
            // formatting.
            if (this.raw >= 0)
            {
                this.text = '+' + this.text;
            }
            return this;
        }

        public WeaponPropBuilder IgnoreSign()
        {
            // Removes every plus and minus sign anywhere in the current text.
            text = text.Replace("+", string.Empty).Replace("-", string.Empty);
            return this;
        }

        public WeaponPropBuilder ApplyMeasure()
        {
            // Types not listed here get no suffix.
            switch (this.type)
            {
                case EquipPropsEnum.SpreadDecrease:
                case EquipPropsEnum.MoveSpeed:
                    // Matches the ×100 scaling in ApplyValue.
                    this.text += '%';
                    break;

                case EquipPropsEnum.Dmg:
                case EquipPropsEnum.MoreShells:
                    this.text += L._("units_short");
                    break;

                case EquipPropsEnum.ReloadSpeed:
                    this.text += L._("seconds_short");
                    break;

                case EquipPropsEnum.AttackSpeed:
                    this.text += L._("shots_per_second_short");
                    break;
            }
            return this;
        }

        public WeaponPropBuilder ApplyColor()
        {
            if (this.type == EquipPropsEnum.BulletType)
            {
                // BulletType always gets this fixed colour, whatever its value.
                this.text = string.Format("<color={0}>{1}</color>", "#FFFFFF00", this.text);
                return this;
            }
            // Green for an increase and red otherwise, so zero is red for every type.
            this.text = string.Format("<color={0}>{1}</color>", (this.IsIncreaseValue() ? "#5f5" : "#f55"), this.text);
            return this;
        }

        public WeaponPropBuilder SetText(string text)
        {
            this.text = text;
            return this;
        }
        
        public bool IsIncreaseValue()
        {
            return IsIncreaseValue(this.raw);
        }

        public bool IsIncreaseValue(float value)
        {
            // Lower is better for ReloadSpeed and BulletMass, so a negative value counts as an
            // increase; for every other type a positive one does. Zero is never an increase.
            switch (this.type)
            {
                case EquipPropsEnum.ReloadSpeed:
                case EquipPropsEnum.BulletMass:
                    return value < 0;
                default:
                    return value > 0;
            }
        }

        public override string ToString()
        {
            return this.text;
        }
    }
}
