/*
 * Unity helper extensions: measuring a layout group's content height, instantiating copies that
 * reset local position and scale, reparenting, clamping vectors, listing children, truncating
 * strings and toggling a CanvasGroup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
	public static class Extentions
	{
		/// <summary>
		/// Adds the preferred heights of active children, both paddings and the spacing between
		/// children; e.g. heights 20, 30, 40, padding 5 and 5, spacing 10 give 90 + 10 + 20 = 120.
		/// </summary>
		public static float CalcLayoutHeight(this IEnumerable<Transform> childs, HorizontalOrVerticalLayoutGroup group)
		{
			var data = childs.Where(o => o.gameObject.activeSelf).Select(o => o.GetComponent<ILayoutElement>()).ToList();

			return data.Sum(o => o.preferredHeight) + group.padding.top + group.padding.bottom + group.spacing * (data.Count - 1);
		}

		public static T Clone<T>(this T origin, bool setActive = true) where T : Component
		{
			// The copy becomes a sibling of the original; only local position and scale are reset,
			// and rotation is kept.
			var result = Object.Instantiate(origin, origin.transform.parent);
			result.transform.localPosition = Vector3.zero;
			result.transform.localScale = Vector3.one;
			result.gameObject.SetActive(setActive);
			return result;
		}

		public static T CloneChild<T>(this T origin, Transform parent, bool setActive = true) where T : Component
		{
			var result = Object.Instantiate(origin, parent);
			result.transform.localPosition = Vector3.zero;
			result.transform.localScale = Vector3.one;
			result.gameObject.SetActive(setActive);
			return result;
		}

		public static GameObject ClonePrefab(this GameObject prefab, bool setActive = true)
		{
			var result = Object.Instantiate(prefab, prefab.transform.parent);
			result.transform.localPosition = Vector3.zero;
			result.transform.localScale = Vector3.one;
			result.SetActive(setActive);
			return result;
		}

		public static void SetParentClear(this Transform transform, Transform parent)
		{
			// SetParent keeps the world pose, so position and scale are then overwritten to sit at
			// the parent's origin.
			transform.SetParent(parent);
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
		}

		public static Vector2 ClampPositive(this Vector2 origin, Vector2 max)
		{
			return new Vector2(Mathf.Clamp(origin.x, 0, max.x), Mathf.Clamp(origin.y, 0, max.y));
		}

		public static Vector2 Clamp(this Vector2 origin, Vector2 min, Vector2 max)
		{
			return new Vector2(Mathf.Clamp(origin.x, min.x, max.x), Mathf.Clamp(origin.y, min.y, max.y));
		}

		public static List<Transform> GetChilds(this Transform parent)
		{
			var childs = new List<Transform>();
			for (var i = 0; i < parent.childCount; i++)
			{
				childs.Add(parent.GetChild(i));
			}
			return childs;
		}

		public static string Truncate(this string value, int maxLength)
		{
			if (string.IsNullOrEmpty(value)) return value;
			// A negative maxLength makes Substring throw when the string is not empty.
			return value.Length > maxLength ? value.Substring(0, maxLength) : value;
		}

		public static bool IsZero(this Vector2 vector)
		{
			// A squared length under 0.01 means a length under 0.1; e.g. (0.05, 0.05) gives 0.005
			// and counts as zero.
			return vector.sqrMagnitude < 0.01f;
		}

		public static void ChangeState(this CanvasGroup group, bool state)
		{
			group.alpha = state ? 1 : 0;
			group.interactable = state;
			group.blocksRaycasts = state;
		}
	}
}
