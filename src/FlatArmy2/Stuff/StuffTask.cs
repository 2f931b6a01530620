/*
 * A task or quest row read from table columns named by DataName attributes: action type, minimum
 * amount, daily and weapon-quest flags, and the level it unlocks at.
 */
using System;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Interface;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;

namespace DalriVex.FlatArmy2.Stuff
{
	public class StuffTask : BaseStuffItem
	{
		[DataName("Type")]
		public ActionTypeEnum Type { get; set; }
		
		[DataName("ID")]
		public int Id { get; set; }

		/// <summary>
		/// The MinAmount column is stored as BaseCount.
		/// </summary>
		[DataName("MinAmount")]
		public int BaseCount { get; set; }

		[DataName("QuestDay")]
		public bool QuestDaily { get; set; }

		[DataName("QuestWeapon")]
		public bool QuestWeapon { get; set; }

		[DataName("MIN LEVEL")]
		public int MinLevel { get; set; }
	}
}
