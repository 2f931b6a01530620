/*
 * Menu button that caches its own Image as Bg and its RectTransform at Awake, and carries the Glow
 * flag MainMenuBuilder uses for the modal highlight.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
	public class MainMenuItem : BaseListButton 
	{
		public Image Icon;
		public Text Text;
		public GameObject Notification;

		public Image Bg { get; set; }

		public bool Glow { get;set; }

		public bool Blink { get; set; }

		public RectTransform RectTrnsfrm { get; private set;}

		protected override void Awake()
		{
			base.Awake ();
			Bg = GetComponent<Image> ();
			RectTrnsfrm = transform as RectTransform;
		}
	}
}
