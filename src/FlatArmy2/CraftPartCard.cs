/*
 * Shows a part's owned and required counts as "owned/required" with a rarity-tinted icon. When
 * inactive, the icon drops to half alpha and the text to 128 of 255.
 */
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
	public class CraftPartCard : MonoBehaviour
	{
		public Image icon;
		public Text text;

		public int Amount { get; set; }

		public void Set(Sprite icon, Rarity rarity, int amount, int price, bool active) {
			this.icon.sprite = icon;
			this.text.text = string.Format("{0}/{1}", amount.ToString(), price.ToString());
			this.Amount = amount;
			this.icon.color = Helper.GetRarityColor(rarity, active? 1f : 0.5f);
			if(!active) {
				this.text.color = new Color32(255, 255, 255, 128);
			}
		}
	}
}
