using UnityEngine;
using System;
using UnityEngine.EventSystems;

namespace DalriVex.Center {
	public static class SGExtensions {
		/// <summary>
		/// Deactivates the object while adding so Awake and OnEnable wait until onInit has set the
		/// component up.
		/// </summary>
		internal static T AddComponentWithInit<T> (this GameObject obj, Action<T> onInit) where T : Component {
			bool previousState = obj.activeSelf;
			obj.SetActive (false);
			T t = obj.AddComponent<T> ();
			if (onInit != null) {
				onInit (t);
			}
			// Restores the earlier active state rather than forcing it on.
			obj.SetActive (previousState);
			return t;
		}
	}
}
