/*
 * Describes one selectable game mode with its level range and enabled flag, and builds its
 * selector text and description from localization keys based on SelectorKey.
 */
using DalriVex.FlatArmy2.Stuff;


using UnityEngine;



namespace DalriVex.FlatArmy2.Stuff

{

	public class GameTypeInfo : BaseStuffItem, ISelectorItem

	{

		[DataName("Type")]

		public GameTypeEnum Type { get; set; }

		[DataName("MIN LEVEL")]

		public int MinLevel { get; set; }

		[DataName("MAX LEVEL")]

		public int MaxLevel { get; set; }

		[DataName("ENABLED")]

		public bool Enabled { get; set; }

		[DataName("KEY")]

		public string SelectorKey { get; set; }

		public Sprite SelectorIcon { get; set; }



		public string DisplayText
		{
			get
			{
				return L._(SelectorKey);
			}
		}



		public string Description
		{
			get
			{
				// A key of "deathmatch" reads the "deathmatch_desc" entry.
				return L._(SelectorKey + "_desc");
			}
		}



		public bool GivesExp { get; set; }



		public bool GivesChestsKeys { get; set; }



		public bool GivesRating
		{
			get
			{
				return IsRating(this.Type);
			}
		}



		/// <summary>
		/// Only RatingDeathmatch counts as rated; every other mode returns false.
		/// </summary>
		public static bool IsRating(GameTypeEnum gameType)
		{
			return (gameType == GameTypeEnum.RatingDeathmatch);
		}
	}

}
