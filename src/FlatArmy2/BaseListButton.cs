using System;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
	/// <summary>
	/// An entry of a built list (menu button, shop tile): a click runs the actions added to it and
	/// sends its event, if one is set.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class BaseListButton : MonoBehaviour
	{
		private Button button;
		private Action actions;
		private string eventName;
		private object eventArg;

		protected virtual void Awake()
		{
			button = GetComponent<Button>();
			button.onClick.AddListener(Click);
		}

		public void AddAction(Action action)
		{
			actions += action;
		}

		/// <summary>
		/// On click, sends the event with this button as sender and arg as its argument. A tile
		/// configured again keeps one event, the last one set.
		/// </summary>
		public void AddAction(string eventName, object arg)
		{
			this.eventName = eventName;
			eventArg = arg;
		}

		public void Click()
		{
			if (actions != null)
			{
				actions();
			}
			if (!string.IsNullOrEmpty(eventName))
			{
				Main.Send(eventName, this, eventArg);
			}
		}

		public void SetInteractable(bool state)
		{
			button.interactable = state;
		}

		/// <summary>
		/// An active copy under the same parent, named name.
		/// </summary>
		public BaseListButton Clone(string name)
		{
			var copy = this.Clone<BaseListButton>(true);
			copy.name = name;
			return copy;
		}
	}
}
