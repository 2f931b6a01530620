/*
 * Fills the icon, title and Elo text once at Start from the character's current rating, with Elo
 * rounded to a whole number; any field left unassigned is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy2
{
	public class LeagueControl : MonoBehaviour 
	{
		public Image icon;
		public Text title;
		public Text elo;

		void Start ()
		{
			ShowLeague ();
		}

		void ShowLeague()
		{
			if (icon != null) {
				icon.sprite = CharacterData.Instance.Info.Rating.Icon;
			}
			if (title != null) {
				title.text = CharacterData.Instance.Info.Rating.RankName;
			}
			if (elo != null) {
				elo.text = CharacterData.Instance.Info.Rating.Elo.Value.ToString("0");
			}
		}
	}
}
