using System;
using System.Linq;
using UnityEngine;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2
{
	/// <summary>
	/// A stack of weapon tokens of one kind; only the token id and the amount are saved.
	/// </summary>
	[Serializable]
	public class TokenInventoryItem : BaseSaveObject, IDisplayItem
	{
		[SaveValue]
		public int Id;

		[SaveValue]
		public ProtectedInt Amount;

		public TokenInventoryItem()
		{
			Amount = new ProtectedInt();
		}

		public TokenInventoryItem(int tokenId, int amount)
		{
			Id = tokenId;
			Amount = amount;
		}

		public StuffWeaponToken StuffToken
		{
			get { return StuffHolder.StuffTokens.First(o => o.Id == Id); }
		}

		public Rarity Rarity
		{
			get { return StuffToken.Rarity; }
		}

		public string Key
		{
			get { return StuffToken.Key; }
		}

		public string DisplayName
		{
			get { return L._("item_name_" + Key); }
		}

		public string DisplayDesc
		{
			get { return L._("item_desc_" + Key); }
		}

		public Sprite Icon
		{
			get { return StuffToken.Icon; }
		}

		/// <summary>
		/// One token of the rarity, picked at random.
		/// </summary>
		public static TokenInventoryItem GenerateRandom(Rarity rarity)
		{
			var token = StuffHolder.StuffTokens.Where(o => o.Rarity == rarity).GetRandomValue();
			return new TokenInventoryItem(token.Id, 1);
		}
	}
}
