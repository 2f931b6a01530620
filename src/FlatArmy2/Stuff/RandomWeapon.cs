/*
 * Stands for a weapon not yet chosen, with a given damage type and rarity. Text and icon come from
 * those two values, and reading RandomItem picks a concrete weapon from StuffHolder.StuffWeapons.
 */
using System.Linq;

using UnityEngine;



using DalriVex.FlatArmy2;

using DalriVex.FlatArmy2.Character;

using DalriVex.FlatArmy2.Character.Inventory;

using DalriVex.FlatArmy2.Stuff;





namespace DalriVex.FlatArmy2.Stuff

{
	public class RandomWeapon : IRandomItem

	{

		protected Rarity rarity;

		protected WeaponItem item;

		protected Sprite icon;

		/// <summary>
		/// Starts as Unknown, but the constructor always overwrites it.
		/// </summary>
		protected DamageTypeEnum damageType = DamageTypeEnum.Unknown;



		public RandomWeapon(Rarity rarity, DamageTypeEnum damageType)
		{

			this.rarity = rarity;

			this.damageType = damageType;

			// Damage type and rarity are lowercased into the path; a missing sprite is logged and
			// Icon stays null.
			string path = string.Format("Textures/WeaponIcons/Random/{0}_{1}", damageType.ToString().ToLower(), rarity.ToString().ToLower());

			this.icon = Resources.Load<Sprite>(path);

			if (icon == null)
			{

				Debug.LogError("Icon not found: " + path);

			}

		}



		public string Key
		{
			get
			{
				return "random_weapon";
			}
		}



		public string DisplayName
		{
			get
			{
				return L._(string.Format("random_{0}_{1}", this.damageType.ToString().ToLower(), this.rarity.ToString().ToLower()));
			}
		}



		public string DisplayDesc
		{
			get
			{
				return L._(string.Format("random_{0}_{1}_desc", this.damageType.ToString().ToLower(), this.rarity.ToString().ToLower()));
			}
		}



		public Rarity Rarity
		{
			get
			{
				return this.rarity;
			}
		}



		public Sprite Icon
		{
			get
			{
				return this.icon;
			}
		}



		public IDisplayItem DisplayItem
		{
			get
			{
				// Null until RandomItem is read, and after that the last weapon it created.
				return this.item;
			}
		}



		public IDisplayItem RandomItem
		{
			get
			{
				// Exclusive weapons are never drawn; each read picks a new matching weapon and
				// replaces the stored item.
				var stuff = StuffHolder.StuffWeapons.Where(o => o.Rarity == this.Rarity && o.DamageType == this.damageType && !o.Exclusive).GetRandomValue();
				this.item = WeaponItem.Create(stuff.StuffId);
				return this.item;
			}
		}



	}

}
