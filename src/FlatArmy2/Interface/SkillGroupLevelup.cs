/*
 * Shows a skill group's icon in the level-up popup; Show only swaps the sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy2.Interface
{
	public class SkillGroupLevelup : MonoBehaviour
	{
		[SerializeField]
		Image icon;
		
		public void Show(SkillGroupItem item)
		{
			this.icon.sprite = item.Icon;
		}
	}
}
