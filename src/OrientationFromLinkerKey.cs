/*
 * Keeps this RectTransform on a rect that LinkerRect registered under a key, and places it again
 * every Update so it follows the target. The rotation variant also turns the rect by quarter turns
 * and offsets it onto one edge of the target.
 */
using UnityEngine;
using DalriVex.FlatArmy2;

public class OrientationFromLinkerKey : MonoBehaviour
{
	private Vector2 offset;
	private string targetKey = string.Empty;
	private bool changeScale;

	private RectTransform RectTransform { get { return GetComponent<RectTransform>(); } }
	private RectTransform TargetRectTransform { get { return Main.Instance.Data.Get<RectTransform>(LinkerRect.GetDataName(targetKey)); } }

	void Awake()
	{
		offset = Vector2.zero;
	}

	public void PositionAndScaleFromLinker(string key)
	{
		changeScale = true;
		GetRectFromKey(key);
		UpdatePosition();
	}

	public void PositionFromLinker(string key)
	{
		changeScale = false;
		GetRectFromKey(key);
		UpdatePosition();
	}

	public void PositionFromLinkerAndRotation(string key, int angle)
	{
		changeScale = false;

		GetRectFromKey(key);
		// A key not linked yet gives no offset; UpdatePosition places the rect once it appears.
		var size = TargetRectTransform != null ? TargetRectTransform.rect.size : Vector2.zero;

		// Angle 0 puts it on the bottom edge, 1 the right, 2 the top and 3 the left. For example,
		// a 200×100 target with angle 1 gives an offset of (100, 0).
		if (angle == 0)
		{
			offset = new Vector2(0, -size.y / 2);
		}
		if (angle == 2)
		{
			offset = new Vector2(0, size.y / 2);
		}
		if (angle == 1)
		{
			offset = new Vector2(size.x / 2, 0);
		}
		if (angle == 3)
		{
			offset = new Vector2(-size.x / 2, 0);
		}
		RectTransform.rotation = Quaternion.Euler(0, 0, angle * 90);

		UpdatePosition();
	}

	void UpdatePosition()
	{
		if (RectTransform != null && TargetRectTransform != null)
		{
			if (changeScale)
				RectTransform.sizeDelta = TargetRectTransform.rect.size;

			// Shifts by the pivot difference times the target size. For example, own pivot (0.5,
			// 0.5), target pivot (0, 0) and size 200×100 give (100, 50).
			Vector2 centerOffset = Vector2.Scale(RectTransform.pivot - TargetRectTransform.pivot, TargetRectTransform.rect.size);

			RectTransform.position = TargetRectTransform.position;
			RectTransform.anchoredPosition += centerOffset + offset;
		}
	}

	void Update()
	{
		UpdatePosition();
	}

	void GetRectFromKey(string key)
	{
		targetKey = key;
		offset = Vector2.zero;
		if (TargetRectTransform == null)
		{
			Debug.LogError("PositionAndScaleFromLinker key:" + targetKey);
		}
	}
}
