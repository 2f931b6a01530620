/*
 * Shows a loading bar while the shared Data field show_loading_bar is true. It refreshes when that
 * field or data_loading_progress changes, and also every frame. The fill blends real progress with
 * a time-based fake progress that reaches 1 after 20 seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FSM;

namespace DalriVex.FlatArmy2.Interface
{
	public class DataLoadingView : MonoBehaviour
	{
		public Image progress;

		float fakeProgress;

		void Awake()
		{
			fakeProgress = 0f;
			Main.Instance.Data.AddChangeFieldEvent("show_loading_bar", Refresh);
			Main.Instance.Data.AddChangeFieldEvent("data_loading_progress", Refresh);
			Refresh(null);
		}

		void OnDestroy()
		{
			if (Main.Instance != null)
				Main.Instance.Data.EventManager.RemoveEvent(Refresh);
		}

		void Refresh(ZEventArgs args)
		{
			// Unity objects compare equal to null once destroyed, so change events that arrive
			// after destruction are ignored.
			if (this.Equals(null) || gameObject == null || gameObject.Equals(null))
				return;

			if (Main.Instance.Data.Get<bool>("show_loading_bar"))
			{
				gameObject.SetActive(true);

				// Real progress gives at most 0.8, e.g. real 0.5 after 10 s gives 0.4 + 0.0875 =
				// 0.4875, and both at 1 give 0.975.
				progress.fillAmount = Mathf.Clamp01(Main.Instance.Data.Get<float>("data_loading_progress") * 0.8f + fakeProgress * 0.175f);
			}
			else
			{
				// Update no longer runs on an inactive object, so only the change events can show
				// the bar again.
				gameObject.SetActive(false);
			}
		}

		void Update()
		{
			fakeProgress += Time.deltaTime / 20f;
			fakeProgress = Mathf.Clamp01(fakeProgress);
			Refresh(null);
		}
	}
}
