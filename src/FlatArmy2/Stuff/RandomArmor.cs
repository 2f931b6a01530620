/*
 * Stands for an armor piece not yet chosen, with a given slot and rarity. Its name, description
 * and icon come from slot and rarity, and reading RandomItem picks a concrete piece from
 * StuffHolder.StuffArmor.
 */
using System.Linq;

using UnityEngine;



using DalriVex.FlatArmy2;

using DalriVex.FlatArmy2.Character;

using DalriVex.FlatArmy2.Character.Inventory;

using DalriVex.FlatArmy2.Stuff;





namespace DalriVex.FlatArmy2.Stuff

{
	public class RandomArmor : IRandomItem

	{

		protected ArmorSlotEnum slot;

		protected Rarity rarity;

		protected ArmorItem item;

		protected Sprite icon;



		public RandomArmor(Rarity rarity, ArmorSlotEnum slot)
		{

			this.rarity = rarity;

			this.slot = slot;

			// Slot and rarity are lowercased into the icon path; a missing sprite is logged and
			// Icon stays null.
			string path = string.Format("Textures/ArmorIcons/Random/{0}_{1}", slot.ToString().ToLower(), rarity.ToString().ToLower());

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
				return "random_armor";
			}
		}



		public string DisplayName
		{
			get
			{
				return L._(string.Format("random_{0}_{1}", this.slot.ToString().ToLower(), this.rarity.ToString().ToLower()));
			}
		}



		public string DisplayDesc
		{
			get
			{
				return L._(string.Format("random_{0}_{1}_desc", this.slot.ToString().ToLower(), this.rarity.ToString().ToLower()));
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
				// Null until RandomItem has been read, and after that the last item it picked.
				return this.item;
			}
		}



		public IDisplayItem RandomItem
		{
			get
			{
				// Each read draws a new piece matching rarity and slot and replaces the stored
				// one, so read it once and use DisplayItem afterwards.
				var stuff = StuffHolder.StuffArmor.Where(o => o.Rarity == this.Rarity && o.Slot == slot).GetRandomValue();
				this.item = ArmorItem.Create(stuff.StuffId);
				return this.item;
			}
		}



	}

}
