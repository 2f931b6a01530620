/*
 * Describes a saved inventory item made of a subtype from 0 to 3 and a rarity, and creates new
 * ones as rewards. Subtype and rarity form one key, which is both the localization key for the
 * description and the icon sprite name under Textures/Inventory. Generate chooses between
 * GenerateRequired and GenerateRandom by character level, and GenerateMissing picks among the
 * least-owned subtypes; all three read owned amounts from CharacterData.Instance.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using UnityEngine;



using DalriVex.FlatArmy2.Character;

using DalriVex.FlatArmy2.Stuff;



namespace DalriVex.FlatArmy2

{

	[Serializable]

	public class InventoryItem : BaseSaveObject, IRewardItem, IDisplayItem, IColorIcon

	{

		[SaveValue]

		public int ItemSubtype;

		[SaveValue]

		public Rarity Rarity;

		[SaveValue]

		public ProtectedInt Amount;



		public InventoryItem()
		{

		}



		public InventoryItem(Rarity rarity, int itemSubtype)
		{

			this.Rarity = rarity;

			this.ItemSubtype = itemSubtype;

		}



		#region DisplayItem



		/// <summary>
		/// This is explicit because the public Rarity field cannot satisfy an interface property;
		/// it just returns that field.
		/// </summary>
		Rarity IDisplayItem.Rarity
		{
			get
			{
				return this.Rarity;
			}
		}



		#endregion



		#region RewardItem



		Rarity IRewardItem.Rarity
		{
			get
			{
				return this.Rarity;
			}
		}



		#endregion



		public string DisplayName
		{
			get
			{
				return string.Empty;
			}
		}



		public string DisplayDesc
		{
			get
			{
				return L._(this.Key);
			}
		}



		public string Key
		{
			get
			{
				// Subtype 2 with rarity Rare gives "2_rare".
				return string.Format("{0}_{1}", this.ItemSubtype, this.Rarity.ToString().ToLower());
			}
		}



		public Sprite Icon
		{
			get
			{
				// The sprite is loaded again on every read; for that key the path is
				// Textures/Inventory/2_rare.
				return Resources.Load<Sprite>(string.Format("Textures/Inventory/{0}", this.Key));
			}
		}



		public Color Color
		{
			get
			{
				return Helper.GetRarityColor(this.Rarity);
			}
		}



		public static InventoryItem Generate(Rarity rarity)
		{
			// The level is cast to int before dividing, so level 3 gives 0.5 and sends about half
			// the calls to GenerateRandom. From level 6 the chance is at least 1, Random.value
			// never exceeds it, and every call is random.
			var chance = (int)CharacterData.Instance.Info.Level / 6f;
			if (UnityEngine.Random.value > chance)
				return GenerateRequired(rarity);
			else
				return GenerateRandom(rarity);
		}



		public static InventoryItem GenerateRandom(Rarity rarity)
		{
		    var item = new InventoryItem
            {
                Rarity = rarity,
                ItemSubtype = UnityEngine.Random.Range(0, 4),
                Amount = 1
            };
			return item;
		}



		public static InventoryItem GenerateMissing(Rarity rarity)
		{
			var list = new List<InventoryItem>();
			// Builds one probe per subtype and stores how many of each the character owns.
			for (int i = 0; i < 4; i++)
			{
				var item = new InventoryItem()
				{
					Rarity = rarity,
					ItemSubtype = i
				};
				item.Amount = CharacterData.Instance.GetInventoryItemsAmount(item);
				list.Add(item);
			}
			// Groups by owned count and keeps the lowest group: owning 2, 0, 0 and 5 leaves
			// subtypes 1 and 2 to choose from.
			var leastOwned = list.GroupBy(o => (int)o.Amount).OrderBy(g => g.Key).FirstOrDefault();
			var result = Helper.GetRandomValue(leastOwned);
			// The chosen probe held the owned count, so it is reset to one item.
			result.Amount = 1;
			return result;
		}



		public static InventoryItem GenerateRequired(Rarity rarity)
		{
			var list = new List<InventoryItem>();
			for (int i = 0; i < 4; i++)
			{
				var item = new InventoryItem(rarity, i)
				{
					Amount = 1
				};
				var amount = CharacterData.Instance.GetInventoryItemsAmount(item);
				// Only subtypes with none owned stay as candidates; if every subtype is owned, the
				// choice falls back to GenerateRandom.
				if (amount == 0)
				{
					list.Add(item);
				}
			}
			if (list.Count == 0)
				return GenerateRandom(rarity);
			else
				return list.OrderBy(i => UnityEngine.Random.value).First();
		}

	}

}
