/*
 * Shows and hides a panel by switching its Canvas, and optionally its GameObject, on when the base
 * panel starts opening and off once it finishes closing. Start binds a per-panel field so other
 * code can switch the GraphicRaycaster separately.
 */
using UnityEngine;
using DalriVex.FSM;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2{
	public class CanvasPanelControl : PanelControl {

		[SerializeField]
		private bool disableGameObject;
		private Canvas canvas;
		private GraphicRaycaster raycaster;

		/// <summary>
		/// Builds the field key from the panel value, giving "&lt;panel&gt;_panel_raycaster".
		/// </summary>
		public static string RaycasterState(PanelEnum panel){
			return string.Format("{0}_panel_raycaster", panel);
		}

		protected override void Awake ()
		{
			canvas = GetComponent<Canvas> ();
			raycaster = GetComponent<GraphicRaycaster> ();
			base.Awake ();
		}
		protected override void Start ()
		{
			base.Start ();

			// init
			BindChangeField(RaycasterState(Panel), OnRaycasterControl);

			if (disableGameObject) {
				// Matches the GameObject's active state to the panel's initial State.
				gameObject.SetActive (State);
			}
		}
		void OnRaycasterControl (ZEventArgs args)
		{
			// Reads the second event argument as the new enabled flag.
			raycaster.enabled = (bool)args.Args [1];
		}
		protected override void OnStartOpen ()
		{
			canvas.enabled = true;
			if (disableGameObject) {
				gameObject.SetActive (true);
			}
		}
		protected override void OnEndClose ()
		{
			canvas.enabled = false;
			if (disableGameObject) {
				gameObject.SetActive (false);
			}
		}
	
	}
}
