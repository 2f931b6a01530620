/*
 * Scene component that holds prefab, sprite and controller-icon references and exposes itself
 * through a static Instance set in Awake. Awake turns the serialized Xbox and PlayStation button
 * lists into dictionaries keyed by action button. The stat icon methods build a key from an
 * equipment property's enum name and look it up with Helper.GetSkillIcon.
 */
using DalriVex.FlatArmy2.Stuff;
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	public class ResourceHolder : MonoBehaviour
	{
		public GameObject MessageBoxPrefab;
		public GameObject SoulPrefab;
		public GameObject ShadowPrefab;
		public GameObject CombatFader;

		public RagdollPrefabInfo SkeletPrefab;
		public RagdollPrefabInfo RagdollPrefab;
		public Sprite[] MainMenuIcons;

		[SerializeField]
		Sprite[] weaponStatsIcons;

		[SerializeField]
		List<ButtonIcon> XBoxButtons;

		[SerializeField]
		List<ButtonIcon> PSButtons;

		[SerializeField]
		GameObject[] preloadedObjects;

		public Dictionary<ActionButtonsEnum, Sprite> XBoxButtonsDict { get; private set; }
		public Dictionary<ActionButtonsEnum, Sprite> PSButtonsDict { get; private set; }
		/// <summary>
		/// Points to whichever ResourceHolder ran Awake last, and is null until one has.
		/// </summary>
		public static ResourceHolder Instance { get; protected set; }

		void Awake()
		{
			Instance = this;
			XBoxButtonsDict = new Dictionary<ActionButtonsEnum, Sprite>();
			// A button listed twice keeps the icon of its last entry.
			foreach (var item in XBoxButtons)
			{
				XBoxButtonsDict[item.Button] = item.Icon;
			}

			PSButtonsDict = new Dictionary<ActionButtonsEnum, Sprite>();
			foreach (var item in PSButtons)
			{
				PSButtonsDict[item.Button] = item.Icon;
			}
		}

		public Sprite GetArmoreStatIcon(ArmorSlotEnum armoreType, EquipPropsEnum prop)
		{
			return Helper.GetSkillIcon(prop.ToString());
		}

		public Sprite GetWeaponStatIcon(DamageTypeEnum damageType, EquipPropsEnum prop)
		{
			string iconBinding = prop.ToString();
			switch (prop)
			{
				case EquipPropsEnum.Dmg:
				case EquipPropsEnum.AttackSpeed:
					if (damageType == DamageTypeEnum.Unknown)
						iconBinding += damageType;
					break;
			}

			return Helper.GetSkillIcon(iconBinding);
		}
	}
}
