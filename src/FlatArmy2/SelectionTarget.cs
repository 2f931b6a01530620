/*
 * A selectable UI node that forms a tree: a target may have child targets, and ChildIndex marks
 * the current one. Selection is shown by setting _Color_over on its graphics' materials and
 * toggling checkmark objects, and selecting a node also selects its current child. Direction and
 * button actions go to the current child first and reach this node only if the child returns
 * false. SetChildSelection makes directions move ChildIndex along a row or column.
 * ReBindChildsClickEvents makes a click on a child select that child in its parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DalriVex.FlatArmy2
{
	public class SelectionTarget : UIBehaviour, IPointerClickHandler
	{
		public delegate void DClick(PointerEventData.InputButton btn);
		public delegate bool DButtonAction(ActionButtonsEnum btn, int childIndex);
		public delegate bool DDirectionAction(DirectionButtonsEnum dir);
		public delegate void DChangeStateAction(bool state);
		/// <summary>
		/// Receives the pending selection change as an action and decides when, or whether, to run
		/// it.
		/// </summary>
		public delegate void DDelayedSelection(Action action);

		/// <summary>
		/// The parent sets OnClickEventBack in ReBindChildsClickEvents; OnClickEventSelf is left
		/// for other listeners.
		/// </summary>
		public DClick OnClickEventSelf;
		public DClick OnClickEventBack;

		public DDirectionAction OnDirectionAction { get; set; }
		public DButtonAction OnButtonAction { get; set; }

		public DChangeStateAction OnChangeStateAction { get; set; }

		int childIndex = 0;
		/// <summary>
		/// Must stay within Childs' range while Childs is non-empty, since it indexes Childs
		/// directly.
		/// </summary>
		public int ChildIndex
		{
			get { return childIndex; }
			set { childIndex = value; }
		}

		[SerializeField]
		Color activeColor = new Color32(73, 112, 169, 155);
		[SerializeField]
		Color inactiveColor = Color.clear;
		[SerializeField, Tooltip("Graphic objects with custom material, for selection color override")]
		List<Graphic> images = new List<Graphic>();
		/// <summary>
		/// Set after the first copy so re-enabling does not copy the materials again.
		/// </summary>
		bool materialsCloned;

		[SerializeField, Tooltip("Enable/Disable objects by selection")]
		List<GameObject> stateCheckmarks = new List<GameObject>();

		[SerializeField]
		List<SelectionTarget> childs = new List<SelectionTarget>();
		public List<SelectionTarget> Childs
		{ 
			get { return childs; }
			set { childs = value; }
		}

		public SelectionTarget CurrentChild
		{
			get
			{
				// Null when there are no children.
				if (Childs.Count < 1)
					return null;

				return Childs[ChildIndex];
			}
		}

		[SerializeField]
		bool hideSelectionByMouse = false;

		DDelayedSelection beforeChangeChildAction = null;
		Action<int> onChangeChildAction = null;

		public List<Graphic> Images
		{
			get { return images; }
			set { images = value; }
		}

		public List<GameObject> Checkmarks
		{
			get { return stateCheckmarks; }
			set { stateCheckmarks = value; }
		}

		protected override void Awake()
		{
			base.Awake();
			// Starts unselected, which also deselects every child.
			ChangeState(false);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (materialsCloned)
				return;
			materialsCloned = true;

			foreach (var img in images)
			{
				// The first enable clones the material so the colour override touches only this
				// object and not every graphic sharing the asset.
				img.material = new Material(img.material);
			}
		}

		protected override void Start()
		{
			base.Start();
		}

		/// <summary>
		/// Must be called again after Childs changes. Each closure captures its own index copy, so
		/// clicking child 2 selects index 2 rather than the loop's final value.
		/// </summary>
		public void ReBindChildsClickEvents()
		{
			for (int i = 0; i < childs.Count; i++)
			{
				int index = i;
				childs[index].OnClickEventBack = new DClick((PointerEventData.InputButton btn) => {
					
					Action action = () => SelectionCalledFromChild(index, btn);

					if (beforeChangeChildAction != null)
						beforeChangeChildAction(action);
					else
						action();

				});
			}
		}

		/// <summary>
		/// Selects the clicked child, deselects the rest, notifies onChangeChildAction, then
		/// forwards the click to this node's own parent handler.
		/// </summary>
		void SelectionCalledFromChild(int childIndex, PointerEventData.InputButton btn)
		{
			ChildIndex = childIndex;
			for (int i = 0; i < childs.Count; i++)
			{
				childs[i].ChangeState(i == ChildIndex);
			}

			if (onChangeChildAction != null) onChangeChildAction(ChildIndex);
			if (OnClickEventBack != null) OnClickEventBack(btn);
		}

		public void ChangeState(bool state)
		{
			// Unselected uses inactiveColor, clear by default; selected uses activeColor.
			images.ForEach(o => o.material.SetColor("_Color_over", (!state) ? inactiveColor : activeColor));
			stateCheckmarks.ForEach(o => o.SetActive(state));
			if (OnChangeStateAction != null) OnChangeStateAction(state);

			if (childs != null && childs.Count > 0)
			{
				// Selecting cascades only down the current child's path; deselecting clears every
				// child.
				if (state)
				{
					childs[ChildIndex].ChangeState(true);
				}
				else
				{
					childs.ForEach(o => o.ChangeState(false));
				}
			}
		}

		/// <summary>
		/// Replaces OnDirectionAction. With canChange set, the move is handed to it and the
		/// direction counts as handled right away.
		/// </summary>
		public void SetChildSelection(OrientationEnum orient, Action<int> onChangeAction = null, DDelayedSelection canChange = null)
		{
			onChangeChildAction = onChangeAction;
			beforeChangeChildAction = canChange;

			OnDirectionAction = new DDirectionAction((DirectionButtonsEnum dir) => {

				if (beforeChangeChildAction != null)
				{
					beforeChangeChildAction(() => SelectItemInCollection(dir, orient));
					return true;
				}
				else
				{
					return SelectItemInCollection(dir, orient);
				}
			});
		}

		public bool CallDirectionAction(DirectionButtonsEnum dir)
		{
			// The deepest current child gets the first chance, e.g. Up in a vertical list inside a
			// horizontal one moves the inner list, while Left falls through to the outer list.
			if (childs.Count > 0 && childs[ChildIndex].CallDirectionAction(dir))
			{
				return true;
			}

			return OnDirectionAction != null && OnDirectionAction(dir);
		}

		public bool CallButtonAction(ActionButtonsEnum btn)
		{
			if (childs.Count > 0 && childs[ChildIndex].CallButtonAction(btn))
			{
				return true;
			}

			// Passes ChildIndex so the handler knows which child was current.
			return OnButtonAction != null && OnButtonAction(btn, ChildIndex);
		}

		bool SelectItemInCollection(DirectionButtonsEnum dir, OrientationEnum orient)
		{
			if (childs.Count == 0)
			{
				Debug.LogWarning("SelectItemInCollection in empty list!");
				return false;
			}

			int newSelection = ChildIndex;

			switch (orient)
			{
				case OrientationEnum.Vertical:
					// Directions across the orientation return false so a parent can handle them.
					switch (dir)
					{
						case DirectionButtonsEnum.Up:
							--newSelection;
							break;
						case DirectionButtonsEnum.Bottom:
							++newSelection;
							break;
						default:
							return false;
					}
					break;
				case OrientationEnum.Horizontal:
					switch (dir)
					{
						case DirectionButtonsEnum.Left:
							--newSelection;
							break;
						case DirectionButtonsEnum.Right:
							++newSelection;
							break;
						default:
							return false;
					}
					break;
			}

			var count = childs.Count;
			// Clamped, not wrapped: Up at index 0 stays at 0 yet still reports the direction as
			// handled.
			ChildIndex = Mathf.Clamp(newSelection, 0, count - 1);

			for (int i = 0; i < count; i++)
			{
				childs[i].ChangeState(i == ChildIndex);
			}

			if (onChangeChildAction != null) onChangeChildAction(ChildIndex);
			return true;
		}

		#region IPointerClickHandler
		public void OnPointerClick(PointerEventData eventData)
		{
			// The parent's handler runs before OnClickEventSelf, so the parent's selection is
			// updated first.
			if (OnClickEventBack != null) OnClickEventBack(eventData.button);
			if (OnClickEventSelf != null) OnClickEventSelf(eventData.button);
		}
		#endregion
	}
}
