/*
 * Fades an image in and out around a pointer that OrientationFromLinkerKey places over a linked
 * rect. Show and Hide only set a target state. Update moves the alpha toward that state at one
 * unit per second, and deactivates the object once it has fully faded out.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
	class ReverseMaskPointer : BaseBindableBehaviour
	{
		Image faderImage;
		bool currentState;
		float progress;
		OrientationFromLinkerKey pointerLk;

		void Awake()
		{
			faderImage = GetComponent<Image>();
			pointerLk = GetComponent<OrientationFromLinkerKey>();
		}
		
		public void MoveToObject(string key)
		{
			pointerLk.PositionAndScaleFromLinker(key);
		}

		public void Hide()
		{
			currentState = false;
		}

		public void Show()
		{
			gameObject.SetActive(true);
			currentState = true;
			faderImage.enabled = true;
		}

		public void HideRect()
		{
			gameObject.SetActive(true);
			if (faderImage)
				faderImage.enabled = false;
		}

		void Update()
		{
			if (currentState && progress < 1f)
			{
				progress += Time.deltaTime;
				progress = Mathf.Clamp01(progress);
				faderImage.color = new Color(1, 1, 1, progress);
			}
			if (!currentState && progress > 0f)
			{
				progress -= Time.deltaTime;
				if (progress <= 0f)
				{
					// Deactivation stops Update, so Show reactivates the object before it can fade
					// in again.
					gameObject.SetActive(false);
				}
				progress = Mathf.Clamp01(progress);
				faderImage.color = new Color(1, 1, 1, progress);
			}
		}
	}
}
