/*
 * Holds the icon image and count text for one level-up reward item.
 */
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy2
{
	public class LevelUpRewardItemInfo : MonoBehaviour {
		public Image Icon;
		public Text Count;
	}
}
