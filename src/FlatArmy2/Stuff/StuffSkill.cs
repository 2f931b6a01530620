/*
 * A skill-tree entry read from table columns named by DataName attributes; ReadDictionary adds its
 * grid position and prerequisite ids, and GetPropDesc turns an effect type and value into display
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using System;
using UnityEngine;

namespace DalriVex.FlatArmy2.Stuff
{
	public class StuffSkill : BaseStuffItem
	{
		[DataName("ID")]
		public int Id { get; set; }

		[DataName("WeaponType")]
		public DamageTypeEnum WeaponType { get; set; }
        
		[DataName("Type of effect")]
		public EquipPropsEnum Type { get; set; }

		[DataName("uniqueeffect")]
		public SpecialSkillEnum SpecialType { get; set; }
		
		[DataName("Value")]
		public float Value1 { get; set; }
		
		[DataName("Value 2")]
		public float Value2 { get; set; }
		
		[DataName("Cost")]
		public int Cost { get; set; }
		
		[DataName("Max Skill LvL")]
		public int MaxLevel { get; set; }

		public List<int> ReqSkills { get; set; }

		public Vector2 Position { get; set; }

		public List<StuffSkill> Parents { get; set; }
        
		public override void ReadDictionary(Dictionary<string, string> valuesDict)
		{
			base.ReadDictionary(valuesDict);

			// The "column" value becomes x and "row" becomes y.
			Position = new Vector2(Parse<float>("column",valuesDict),Parse<float>("row", valuesDict));

			// Empty entries are dropped, so an empty cell gives an empty list. A missing column
			// throws KeyNotFoundException, and a non-integer id throws FormatException.
			ReqSkills = valuesDict["skill prereq id"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();

		}

		/// <summary>
		/// For GiveWeapon the value is a weapon StuffId, and the fallback text is "Prototype " plus
		/// that value. For other types the absolute value is shown as a percentage, and its sign
		/// picks the key: 0.15 gives "15%" with effect_increase_ and the lowercased type name,
		/// while 0 counts as a decrease.
		/// </summary>
		internal static string GetPropDesc(EquipPropsEnum type, float value)
		{
			var increase = value > 0;

			switch (type)
			{
				case EquipPropsEnum.GiveWeapon:
					var weapon = StuffHolder.StuffWeapons.FirstOrDefault(o => o.StuffId == value);
					if (weapon != null)
					{
						return weapon.DisplayName;
					}
					Debug.LogErrorFormat("Fail to load weapon {0}", value);
					return "Prototype " + value;
                
				default:
					var gui_value = Mathf.Abs(value*100).ToString("0") + '%';

					return L._(
						(increase ? "effect_increase_" : "effect_decrease_") + type.ToString().ToLower(), 
						new[] { gui_value });
            		
			}
            
		}

	}
}
