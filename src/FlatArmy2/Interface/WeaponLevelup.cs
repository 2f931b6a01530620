/*
 * Fills the weapon level-up panel: a header built by L._ from the got_level key and the weapon's
 * level, then the weapon's display name and icon.
 */
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FlatArmy2.Character.Inventory;

namespace DalriVex.FlatArmy2.Interface
{
	public class WeaponLevelup : MonoBehaviour
	{
		[SerializeField]
		Text header;

		[SerializeField]
		Text label;

		[SerializeField]
		Image icon;

		public void Show(WeaponItem item)
		{
			header.text = L._("got_level", item.Level);
			label.text = item.DisplayName;
			icon.sprite = item.Icon;
		}
	}
}
