/*
 * Describes an upgrade token read from table columns: up to two effects, a rarity, and a bit mask
 * of the weapon types it fits, held as DamageTypeFlagEnum. Icon and GetDescription present the
 * token; GetDescription compares a weapon's value with and without this token. GetValueSumm adds
 * up the token's effects of one type.
 */
using System;
using System.Collections.Generic;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using UnityEngine;

namespace DalriVex.FlatArmy2.Stuff
{
	/// <summary>
	/// Bit flags that can be combined; Unknown is no bits and All sets the low eight bits.
	/// </summary>
	[Flags]
	public enum DamageTypeFlagEnum
    {
		Rifle = 1,
		Shotgun = 2,
		Sniper = 4,
		Launcher = 8,
		Unknown = 0,
		All = 0xff,
    }
    
	public class StuffWeaponToken : BaseStuffItem
	{
		public class Effect
		{
			public EquipPropsEnum type;
			public float value;
            
			public Effect() {}
			public Effect(EquipPropsEnum type, float value = 0 )
			{
				this.type = type;
				this.value = value;
			}

			public override string ToString()
			{
				return string.Format("[Effect] {0}: {1}", type, value);
			}
		}

        [DataName("ID")]
        public int Id { get; set; }

		[DataName("Icon")]
		public string IconName { get; set; }

		[DataName("key")]
		public string Key { get; set; }
       
        [DataName("Rarity")]
        public Rarity Rarity { get; set; }

        /// <summary>
        /// The table stores the mask as an int, e.g. 5 means Rifle and Sniper.
        /// </summary>
        [DataName("WeaponAvalability")]
		public int ByteMask { 
			get { return (int)DamageTypeByteMask; } 
			set { DamageTypeByteMask = (DamageTypeFlagEnum)value; }
		}

		public DamageTypeFlagEnum DamageTypeByteMask;
			
		public Effect PrimaryEffect { get; set; }

		public Effect SecondaryEffect { get; set; }

		public Sprite Icon
		{
			get
			{
				// With no icon name, the icon comes from the primary effect type; otherwise the
				// rarity number is appended to the name, as in name_2.
				return string.IsNullOrEmpty(IconName)
					? Helper.GetTokenIcon(PrimaryEffect.type)
					: Resources.Load<Sprite>("Textures/TokenIcons/"+IconName+"_"+(int)Rarity);
			}
		}
        
        public bool CanEquipToWeapon(DamageTypeFlagEnum damageType)
        {
            // HasFlag is true only when every bit of the argument is set, e.g. mask 5 accepts
            // Rifle but not Shotgun, and Unknown (0) is always accepted.
            return DamageTypeByteMask.HasFlag(damageType);
        }

		public static Sprite GetLockIcon()
		{
			return Resources.Load<Sprite>("Textures/TokenIcons/locked");
		}

		public static Sprite GetBorderIcon()
		{
			return Resources.Load<Sprite>("Textures/TokenIcons/border");
		}

		

		public static Sprite GetBorderLockIcon()
		{
			return Resources.Load<Sprite>("Textures/TokenIcons/border_lock");
		}
		
		public static Sprite GetPlusIcon()
		{
			return Resources.Load<Sprite>("Textures/TokenIcons/plus");
		}
        
		public string GetDescription(WeaponItem weapon)
		{
			// The token's shown effect is the weapon value with only this token minus the value
			// with none. PrimaryEffect must be set; a secondary line is added only when present.
			var thisToken = new List<StuffWeaponToken> { this };
			var noTokens = new List<StuffWeaponToken>();

			var value = weapon.GetWeaponValue(PrimaryEffect.type, thisToken) - weapon.GetWeaponValue(PrimaryEffect.type, noTokens);
			var valueDesc = new DalriVex.FlatArmy2.Interface.WeaponPropBuilder(PrimaryEffect.type, weapon)
				.ApplyValue(value).IgnoreSign().ApplyMeasure().ApplyColor().ApplyDesc().ToString();
			
			if (SecondaryEffect != null)
			{
				var value2 = weapon.GetWeaponValue(SecondaryEffect.type, thisToken) - weapon.GetWeaponValue(SecondaryEffect.type, noTokens);
				valueDesc += '\n' + new DalriVex.FlatArmy2.Interface.WeaponPropBuilder(SecondaryEffect.type, weapon)
					.ApplyValue(value2).IgnoreSign().ApplyMeasure().ApplyColor().ApplyDesc().ToString();
			}
            
			return valueDesc;
		}

		public float GetValueSumm(EquipPropsEnum type)
		{
			// Adds the values of both effects when both match the type, and returns 0 when neither
			// does.
			var res = 0.0f;
			if(PrimaryEffect != null && PrimaryEffect.type == type)
			{
				res += PrimaryEffect.value;
			}

			if (SecondaryEffect != null && SecondaryEffect.type == type)
			{
				res += SecondaryEffect.value;
			}

			return res;
		}

		public override void ReadDictionary(Dictionary<string, string> valuesDict)
		{
			base.ReadDictionary(valuesDict);
			
			PrimaryEffect = GetEffect(valuesDict, "effect_1", "effect_strenght1");
			SecondaryEffect = GetEffect(valuesDict, "effect_2", "effect_strenght2");
		}

		Effect GetEffect(Dictionary<string, string> valuesDict, string effectKey, string valueKey)
		{
			var effect = valuesDict[effectKey];
			// An empty cell yields no effect, which is how the second effect stays optional; a
			// missing column throws KeyNotFoundException.
			if (string.IsNullOrEmpty(effect))
				return null;
			
			var effectType = EquipPropsEnum.Custom;

			// Names match in any letter case, as the Parse below reads them; unknown names fall
			// back to Custom and are logged.
			if (Array.Exists(Enum.GetNames(typeof(EquipPropsEnum)), o => string.Equals(o, effect, StringComparison.OrdinalIgnoreCase)))
			{
				effectType = (EquipPropsEnum) Enum.Parse(typeof (EquipPropsEnum), effect, true);
			} else {
				UnityEngine.Debug.LogErrorFormat("Unknown effect '{0:s}'", effect);
			}
			

			
			var value = Parse<float>(valueKey,valuesDict);

			return new Effect(effectType, value);
		}

		public override string ToString()
		{
			// Prints the Id first, then both effects.
			return string.Format("[Token] {2}: {0}, {1}", PrimaryEffect, SecondaryEffect, Id);
		}
	}
}
