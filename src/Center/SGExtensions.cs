/*
 * Adds a component while its GameObject is deactivated, so the init callback runs before the
 * component's Awake and OnEnable, then restores the previous active state.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

namespace DalriVex.Center {
	public static class SGExtensions {
		internal static T AddComponentWithInit<T> (this GameObject gameObject, Action<T> onInit) where T : Component {
			bool previousState = gameObject.activeSelf;
			gameObject.SetActive (false);
			T component = gameObject.AddComponent<T> ();
			if (onInit != null) {
				onInit (component);
			}
			gameObject.SetActive (previousState);
			return component;
		}
	}
}
