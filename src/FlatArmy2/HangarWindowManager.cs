/*
 * Keeps the registered hangar windows sorted by Index, and on each pass opens at most one: the
 * first whose IsNeedShow is set after every window has run Check. Start waits for two end-of-frame
 * points, so windows that register earlier in that frame are checked before the first Next. Each
 * window that closes starts a new check-and-open pass.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	public class HangarWindowManager : BaseBindableBehaviour
	{
		public static HangarWindowManager Instance;

		List<IHangarWindow> windows = new List<IHangarWindow> ();

		void Awake()
		{
			Instance = this;
		}

		public void Register(IHangarWindow window)
		{
			windows.Add (window);
			// Sorting again after each add and remove keeps Next's priority order by Index.
			windows = windows.OrderBy (o => o.Index).ToList ();
			window.OnWindowClosed += OnWindowClosed;
		}

		public void Remove(IHangarWindow window)
		{
			windows.Remove (window);
			windows = windows.OrderBy (o => o.Index).ToList ();
			window.OnWindowClosed -= OnWindowClosed;
		}

		IEnumerator Start()
		{
			yield return new WaitForEndOfFrame ();
			foreach (IHangarWindow window in windows) {
				window.Check ();
			}
			yield return new WaitForEndOfFrame ();
			Next ();
		}
			
		private void OnWindowClosed (IHangarWindow window)
		{
			UpdateWindowState ();
		}

		public void UpdateWindowState()
		{
			foreach (IHangarWindow window in windows) {
				window.Check ();
			}
			Next ();
		}

		public void Next()
		{
			foreach (IHangarWindow window in windows) {
				if (window.IsNeedShow) {
					window.Open ();
					return;
				}
			}
		}
	}
}
