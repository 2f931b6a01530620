/*
 * Plays a level-up animation. Show sets the level text, plays a sound, clears the ContinuesPath
 * and queues four steps that Update advances each frame. Each step returns Wait until finished and
 * Next to move on: fill the bar as DeltaF nears 0.7, hold until 0.2, then fade the flash in and
 * out over 0.2 each.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2.Interface
{
	public class CharacterLevelup : MonoBehaviour
	{
		[SerializeField]
		Image progressBar;
		
		[SerializeField]
		Image flash;

		[SerializeField]
		Text level;

		ContinuesPath path = new ContinuesPath();

		void Update()
		{
			path.Update();
		}

		public void Show(int lvl)
		{
			level.text = "" + lvl;
			
			SoundManager.PlayUISoundByName("levelup");

			path.Clear();
			path.Add(p =>
			{
				var duration = 0.7f;
				var value = Mathf.Clamp01(p.DeltaF / duration);
				progressBar.fillAmount = value;

				if (value < 1)
					return Statuses.Wait;

				return Statuses.Next;
			});

			path.Add(p => (p.DeltaF < 0.2f) ? Statuses.Wait : Statuses.Next);

			path.Add(p => SetAlpha(p, flash, 0.2f, false));

			path.Add(p => SetAlpha(p, flash, 0.2f, true));
		}

		Statuses SetAlpha(ContinuesPath p, Image icon, float duration, bool invert)
		{
			var value = Mathf.Clamp01(p.DeltaF / duration);
			var color = icon.color;
			// invert turns the fade-in into a fade-out, e.g. progress 0.25 gives alpha 0.75
			// instead of 0.25.
			color.a = invert ? 1f - value : value;
			icon.color = color;

			if (value < 1)
				return Statuses.Wait;

			return Statuses.Next;
		}
	}
}
