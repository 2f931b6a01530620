/*
 * A toggle card for one rarity and item type in the craft list. Set applies rarity colors at three
 * alphas, stores the callback and subscribes to the toggle, and the callback fires only when the
 * toggle turns on. SetInteractable dims the label to 0.33 alpha when disabled.
 */
using System;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
	public class CraftListCard : MonoBehaviour
	{
		public bool IsWeapon { get; set; }
		public Rarity Rarity { get; set; }
		public Image background;
		public Image checkmarkBackground;
		public Image tintBackground;
		public Image iconImage;
		public Text text;
		public Toggle toggle;
		private Action<CraftListCard> callback;

		public void Set(Sprite icon, string text, Rarity rarity, bool isWeapon, Action<CraftListCard> callback) {
			iconImage.sprite = icon;
			this.text.text = text.ToUpper();
			background.color = Helper.GetRarityColor(rarity, 1f);
			checkmarkBackground.color = Helper.GetRarityColor(rarity, 0.3f);
			tintBackground.color = Helper.GetRarityColor(rarity, 0.13f);
			this.callback = callback;
			this.Rarity = rarity;
			this.IsWeapon = isWeapon;
			toggle.onValueChanged.AddListener(OnvalueChanged);
		}

		public void SetValue(bool value) {
			toggle.isOn = value;
		}

		private void OnvalueChanged(bool newValue) {
			if(newValue && callback != null) {
				callback.Invoke(this);
			}
		}

		public void SetInteractable(bool value) {
			this.toggle.interactable = value;
			this.text.color = value ? Color.white : new Color(1,1,1, 0.33f);
		}
	}
}
