/*
 * A weapon row read from table columns; its stat columns are write-only setters that store into
 * the Properties dictionary keyed by EquipPropsEnum. Props seeds a default for each known
 * property, and its getters read the values back. After the base parse, ReadDictionary adds
 * type-specific properties, several of them derived from the Custom column.
 */
using System;
using System.Collections.Generic;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff.BaseStats;
using UnityEngine;

namespace DalriVex.FlatArmy2.Stuff
{
	public class StuffWeapon : StuffEquip, IDisplayItem
	{
		public StuffWeapon()
		{
			// Created here so that the write-only stat setters always have a dictionary to store
			// into.
			Properties = new Props();
		}

		public Props Properties { get; set; }

		[DataName("Type")]
		public DamageTypeEnum DamageType { get; set; }

		[DataName("Tier")]
		public int Tier { get; set; }

		[DataName("Rarity")]
		public Rarity Rarity { get; set; }

		/// <summary>
		/// Write-only; the value is read back through Properties.Damage.
		/// </summary>
		[DataName("Dmg per shot")]
		public float Damage
		{
			set
			{
				Properties[EquipPropsEnum.Dmg] = value;
			}
		}

		[DataName("Attacks/per second")]
		public float RateOfFire
		{
			set
			{
				Properties[EquipPropsEnum.AttackSpeed] = value;
			}
		}

		[DataName("Accuracy")]
		public float Accuracy
		{
			set
			{
				Properties[EquipPropsEnum.SpreadDecrease] = value;
			}

		}
        
		[DataName("Reload speed")]
		public float ReloadTime
		{
			set
			{
				Properties[EquipPropsEnum.ReloadSpeed] = value;
			}

		}

		[DataName("Custom value")]
		public float Custom
		{
			set
			{
				Properties[EquipPropsEnum.Custom] = value;
			}

		}

		[DataName("Bullet speed")]
		public float BulletSpeed
		{
			set
			{
				Properties[EquipPropsEnum.BulletSpeed] = value;
			}

		}

		[DataName("Bullet mass")]
		public float BulletMass
		{
			set
			{
				Properties[EquipPropsEnum.BulletMass] = value;
			}

		}
		
		[DataName("Movement speed")]
		public float MovementSpeed
		{
			set
			{
				// Stored as a multiplier around 1, e.g. a column value of 0.1 becomes 1.1.
				Properties[EquipPropsEnum.MoveSpeed] = 1 + value;
			}
		}

		[DataName("Bullets in magazine")]
		public int ClipSize
		{
			set
			{
				Properties[EquipPropsEnum.ClipSize] = value;
			}
		}

		[DataName("Exclusive")]
		public bool Exclusive { get; set; }

		public bool IsExclusive {
			// Depends only on a zero Price, not on the Exclusive column.
			get { return Price == 0; }
		}

		public WeaponSlotEnum Slot { get; set; }


		public bool SkipQuest { get; set; }


		public Sprite Icon
		{
			get
			{
				return Helper.GetWeaponIcon(Key);
			}
		}

		public int ItemStuffId {
			get {
				return StuffId;
			}
		}

		/// <summary>
		/// Each known property is seeded with 0 or 1 depending on its group. An unrecognised enum
		/// value is only logged and left absent, so reading it later throws KeyNotFoundException.
		/// </summary>
		public class Props : Dictionary<EquipPropsEnum, float>, ICloneable
		{
			public Props()
			{
				foreach (var type in Helper.GetEnumValues<EquipPropsEnum>())
				{
					switch (type)
					{
						case EquipPropsEnum.MoveSpeed:
						case EquipPropsEnum.CriticalChance:
						case EquipPropsEnum.Health:	
						case EquipPropsEnum.SpreadDecrease:
						case EquipPropsEnum.GiveWeapon:
						case EquipPropsEnum.CrouchAccuracy:	
						case EquipPropsEnum.Custom:
						case EquipPropsEnum.MaxHealth:	
						case EquipPropsEnum.BulletType:
							this[type] = 0.0f;
							break;
						case EquipPropsEnum.AttackSpeed:
						case EquipPropsEnum.BulletSpeed:
						case EquipPropsEnum.Dmg:
						case EquipPropsEnum.ExplosionZone:
						case EquipPropsEnum.BulletMass:
						case EquipPropsEnum.AttackRange:
						case EquipPropsEnum.MoreShells:
						case EquipPropsEnum.ClipSize:
						case EquipPropsEnum.ReloadSpeed:
							this[type] = 1.0f;
							break;
						default:
							Debug.LogError("Unknown type " + type);
							break;
					}
				}
			}

			/// <summary>
			/// Copies every entry. The values are floats, so a clone made by Clone can change
			/// without affecting the source.
			/// </summary>
			public Props(IDictionary<EquipPropsEnum, float> p) : base(p) {}

			public float Damage			{ get { return this[EquipPropsEnum.Dmg];	}}
			public float Accuracy		{ get { return this[EquipPropsEnum.SpreadDecrease];}}
			public float ReloadTime		{ get { return this[EquipPropsEnum.ReloadSpeed];}}
			public float Custom			{ get { return this[EquipPropsEnum.Custom]; }}
			public float BulletSpeed	{ get { return this[EquipPropsEnum.BulletSpeed]; }}
			public float BulletMass		{ get { return this[EquipPropsEnum.BulletMass];	}}
			public float AttackSpeed	{ get { return this[EquipPropsEnum.AttackSpeed];}}
			/// <summary>
			/// Attacks per second inverted, e.g. 4 gives 0.25; an AttackSpeed of 0 gives infinity.
			/// </summary>
			public float Cooldown		{ get { return (1 / this[EquipPropsEnum.AttackSpeed]); }}
			/// <summary>
			/// Truncated to a whole number but returned as float.
			/// </summary>
			public float ClipSize		{ get { return (int)this[EquipPropsEnum.ClipSize]; }}
			public float MovementSpeed	{ get { return this[EquipPropsEnum.MoveSpeed];	}}
			public float ExplosionZone	{ get { return this[EquipPropsEnum.ExplosionZone]; }}
			public float AttackRange	{ get { return this[EquipPropsEnum.AttackRange];	}}
			public int MoreShells		{ get { return (int)this[EquipPropsEnum.MoreShells];	 }}
			public float CrouchAccuracy	{ get { return this[EquipPropsEnum.CrouchAccuracy];}}
			public float CriticalChance	{ get { return this[EquipPropsEnum.CriticalChance];}}
			public int BulletType		{ get { return (int)this[EquipPropsEnum.BulletType]; }}

			public object Clone()
			{
				return new Props(this);
			}

		}

		public override void ReadDictionary(Dictionary<string, string> valuesDict)
		{
			base.ReadDictionary(valuesDict);
			// Runs after the base parse so that DamageType and Custom are already set. Shotguns
			// take their shell count from Custom, and launchers take their bullet type from
			// Custom.
			switch (DamageType)
			{
				case DamageTypeEnum.Melee:
					Properties[EquipPropsEnum.AttackRange] = 1.3f;
					break;
				case DamageTypeEnum.Rifle:
					break;
				case DamageTypeEnum.Shotgun:
					Properties[EquipPropsEnum.MoreShells] = Properties.Custom;
					break;
				case DamageTypeEnum.Sniper:
					break;
				case DamageTypeEnum.Launcher:
                    // StuffHolder.Init must have run, or Stats is null here.
                    Properties[EquipPropsEnum.ExplosionZone] = StuffHolder.Stats.GetFloat("Accuracy", "Explosion Radius");
                    Properties[EquipPropsEnum.BulletType] = Properties.Custom;
					break;
				case DamageTypeEnum.Accident:
				case DamageTypeEnum.HandGrenade:
				case DamageTypeEnum.Unknown:
				default:
					break;
			}
		}

		public bool IsAutoFireAvailable()
		{
			// Snipers never auto-fire, and launchers holding one round do not either.
			if (DamageType == DamageTypeEnum.Sniper)
			{
				return false;
			}

			if (DamageType == DamageTypeEnum.Launcher && Properties[EquipPropsEnum.ClipSize] == 1)
			{
				return false;
			}

			return true;
		}

		public int GetSlotCount()
		{
			// The underlying Rarity value plus 2, e.g. a rarity with value 0 has 2 slots.
			return ((int)Rarity) + 2;
		}
	}

	
}
