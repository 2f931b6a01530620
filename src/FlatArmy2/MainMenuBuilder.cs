/*
 * Builds the main-screen menu by cloning a prefab item, with one button set for Android and
 * another for Standalone, and keys each button by its localization key in allButtons. Direction
 * buttons move currentIndex through the active buttons, and a selection frame slides toward the
 * chosen one each frame; Enter clicks the current button. A tutorial event sets a modal state in
 * which only one button is interactable and glows, and clicking that button restores all the
 * others. On Android, the game-services connection state decides which of the connect,
 * achievements and leaderboard buttons are shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
	public class MainMenuBuilder : BaseHangarPanel 
	{
		[SerializeField] private MainMenuItem prefab;
		[SerializeField] private Text support;
		[SerializeField] private RectTransform selection;

		public const string ShowModalButton = "tutorial_show_modal_button";

		int currentIndex;
		Dictionary<string, MainMenuItem> allButtons = new Dictionary<string, MainMenuItem>();
		Sprite[] icons;
		Vector2 selectionPos;

		/// <summary>
		/// The base panel counts as enabled only while the main screen is current and the platform
		/// is Standalone.
		/// </summary>
		protected override bool GetEnabled {
			get {
				return Main.Instance.CurrentPanel == Panel && Main.Platform == PlatformTypeEnum.Standalone;
			}
		}

		public override PanelEnum Panel {
			get { return PanelEnum.MainScreen; }
		}

		void Awake()
		{
			if (selection != null) {
				selection.gameObject.SetActive (false);
			}

			icons = ResourceHolder.Instance.MainMenuIcons;

			if (Main.Platform == PlatformTypeEnum.Android) {
				// Buttons are added in display order. UpdateGPG looks up the connect, achievements
				// and leaderboard buttons by key, so it must run after they are added.
				AddButton ("profile", icons [7], () => 
					Main.Instance.PanelSelect (PanelEnum.Profile));
				AddButton ("armory", icons [15], () =>
					Main.Instance.PanelSelect (PanelEnum.Armory));
				// Armory and skills get their notification object switched on, with a view
				// component attached to it.
				allButtons ["armory"].Notification.gameObject.SetActive (true);
				allButtons ["armory"].Notification.AddComponent<ArmoryNotificationView> ();
				AddButton ("skills", icons [11], () =>
					Main.Instance.PanelSelect (PanelEnum.Skills));
				allButtons ["skills"].Notification.gameObject.SetActive (true);
				allButtons ["skills"].Notification.AddComponent<SkillTreeNotificationView> ();
				AddButton ("craft", icons [12], () =>
					Main.Instance.PanelSelect (PanelEnum.Craft));
				AddButton ("friends", icons [1], () =>
					Main.Instance.PanelSelect (PanelEnum.Friends));
				AddButton ("connect", icons [13], () =>
					DalriVex.Center.SGStoreGameServices.Connect ());
				AddButton ("achievements", icons [0], () =>
					DalriVex.Center.SGStoreGameServices.ShowAchievements ());
				AddButton ("leaderboard", icons [6], () =>
					DalriVex.Center.SGStoreGameServices.ShowLeaderboards ());
				UpdateGPG ();
				AddButton ("options", icons [18], () =>
					Main.Instance.PanelSelect (PanelEnum.Options));
				// Moving the support text's parent to last sibling places it after the buttons
				// that were just added.
				if (support != null) {
					support.transform.parent.SetAsLastSibling ();
				}
			}

			if (Main.Platform == PlatformTypeEnum.Standalone) {
				AddButton ("battle", icons [4], () => 
					SelectPanel (PanelEnum.Missions));
				AddButton ("armory", icons [15], () => 
					SelectPanel (PanelEnum.Armory));
				AddButton ("shop", icons [17], () => 
					SelectPanel (PanelEnum.Shop));
				AddButton ("skills", icons [11], () =>
					Main.Instance.PanelSelect (PanelEnum.Skills));
				AddButton ("Craft", icons [12], () =>
					Main.Instance.PanelSelect (PanelEnum.Craft));
				AddButton ("profile", icons [7], () => 
					SelectPanel (PanelEnum.Profile));
				AddButton ("options", icons [18], () => 
					SelectPanel (PanelEnum.Options));
				// The exit button is added with an empty action.
				AddButton ("exit", icons [10], () => { }, true);
			}
		}

		void SelectPanel(PanelEnum panel)
		{
			// The coroutine delays the panel change by one frame. On Standalone most buttons use
			// this path, while skills and Craft switch panels at once.
			StartCoroutine (PanelCoroutine (panel));
		}

		IEnumerator PanelCoroutine(PanelEnum panel)
		{
			yield return null;
			Main.Instance.PanelSelect (panel);
		}

		void OnEnable()
		{
			// Subscribing and refreshing on each enable makes the game-services buttons reflect
			// any connection change that happened while the menu was disabled.
			if (Main.Platform == PlatformTypeEnum.Android) {
				DalriVex.Center.SGStoreGameServices.OnConnectResult += SGStoreGameServicesOnConnectResult;
				UpdateGPG ();
			}
		}

		void OnDisable()
		{
			if (Main.Platform == PlatformTypeEnum.Android) {
				DalriVex.Center.SGStoreGameServices.OnConnectResult -= SGStoreGameServicesOnConnectResult;
			}
		}

		protected override void OnActionButton (ActionButtonsEnum btn)
		{
			// Input is ignored while a "blocking_window" entry is stored in the shared data.
			if (Main.Instance.Data.Get ("blocking_window", null) != null) {
				return;
			}
			switch (btn) {
			case ActionButtonsEnum.Enter:
				// Only active buttons count, in dictionary enumeration order, and the index is
				// clamped to them; for example, index 5 with 3 active buttons clicks the third.
				var list = allButtons.Where (o => o.Value.gameObject.activeSelf).ToArray ();
				currentIndex = Mathf.Clamp (currentIndex, 0, list.Length - 1);
				list [currentIndex].Value.Click ();
				break;
			}
		}

		protected override void OnDirectionButton (DirectionButtonsEnum dir)
		{
			if (Main.Instance.CurrentPanel != PanelEnum.MainScreen) {
				return;
			}
			if (Main.Instance.Data.Get ("blocking_window", null) != null)
				return;
			// Up lowers the index and Bottom raises it; at index 0, Up clamps back to 0, so
			// nothing changes.
			var index = currentIndex;

			switch (dir) {
			case DirectionButtonsEnum.Up:
				index--;
				break;
			case DirectionButtonsEnum.Bottom:
				index++;
				break;
			}
			var list = allButtons.Where (o => o.Value.gameObject.activeSelf).ToArray ();
			index = Mathf.Clamp (index, 0, list.Length - 1);
			// The selection frame is shown on the first real move and snaps straight to its
			// target; after that, Update animates it toward selectionPos.
			if (currentIndex != index) {
				currentIndex = index;
				selectionPos = list[currentIndex].Value.RectTrnsfrm.anchoredPosition;
				if (!selection.gameObject.activeSelf) {
					selection.anchoredPosition = selectionPos;
					selection.gameObject.SetActive (true);
				}
			}
		}

		protected override void Update ()
		{
			base.Update ();
			if (selection != null) {
				// Moves at most 800 units per second toward selectionPos, so a frame of 0.016 s
				// moves it about 12.8 units.
				selection.anchoredPosition = Vector2.MoveTowards (selection.anchoredPosition, selectionPos, Time.deltaTime * 800f);
			}
		}

		void SGStoreGameServicesOnConnectResult (bool result)
		{
			UpdateGPG ();
		}

		protected override void Start ()
		{
			base.Start ();
			// Subscribes to the tutorial modal event, whose first argument is the key of the
			// button to single out.
			BindEvent (ShowModalButton, OnShowModalButton);
			if (selection != null) {
				selection.transform.SetAsLastSibling ();
			}
		}

		void OnShowModalButton (DalriVex.FSM.ZEventArgs args)
		{
			string key = (string)args.Args [0];
			foreach (var item in allButtons) {
				bool equals = item.Key == key;
				item.Value.SetInteractable (equals);
				item.Value.Glow = equals;
				if (equals) {
					// The material is copied before it is edited, so the shared material used by
					// other buttons stays unchanged.
					item.Value.Bg.material = new Material (item.Value.Bg.material);
					item.Value.Bg.material.SetFloat ("_ModeTwo", 0f);
					item.Value.Bg.material.SetFloat ("_effect_enabled", 0.5f);
				}
			}
		}

		/// <summary>
		/// Turning blink on copies the material and sets _ModeTwo to 1. Turning it off clears the
		/// effect only when _ModeTwo shows that blink set it, so a glow set by OnShowModalButton,
		/// which uses _ModeTwo 0, is left alone.
		/// </summary>
		void ChangeBlink (Image image, bool state)
		{
			if (state) {
				image.material = new Material (image.material);
				image.material.SetFloat ("_ModeTwo", 1f);
				image.material.SetFloat ("_effect_enabled", 0.65f);

			}
			else if (image.material.GetFloat ("_ModeTwo") > 0.5f) {
				image.material = new Material (image.material);
				image.material.SetFloat ("_effect_enabled", 0f);
			}
		}

		void ChangeBlink(string key, bool state)
		{
			foreach (var item in allButtons) {
				bool equals = item.Key == key;
				if (equals && item.Value.Bg != null) {
					ChangeBlink (item.Value.Bg, state);
				}
			}
		}

		/// <summary>
		/// Ends the modal state: every button becomes interactable again, and each glowing button
		/// has the effect cleared on its rendered material.
		/// </summary>
		void DisableModal()
		{
			foreach (var item in allButtons) {
				item.Value.SetInteractable (true);
				if (item.Value.Glow)
				{
					item.Value.Bg.materialForRendering.SetFloat ("_effect_enabled", 0f);
				}
				item.Value.Glow = false;
			}
		}
			
		/// <summary>
		/// Clones the prefab under the key, sets its layout through LinkerRect, then its icon and
		/// upper-cased localized label, and wraps the action so that a glowing button ends the
		/// modal state after running. Keys must be unique, because Dictionary.Add throws on a
		/// duplicate.
		/// </summary>
		void AddButton (string localizationKey, Sprite icon, UnityEngine.Events.UnityAction action, bool active = true)
		{
			var button = prefab.Clone (localizationKey) as MainMenuItem;
			var linkerRect = button.gameObject.GetComponent<LinkerRect> ();
			// A failed layout lookup is logged, and the button is still built.
			try
			{
				linkerRect.SetRect (localizationKey);
			}
			catch (Exception e)
			{
				Debug.LogException (e);
			}
			button.Icon.sprite = icon;
			button.Text.text = L.__ (localizationKey, this).ToUpper ();
			button.AddAction(() =>
				{ 
					action.Invoke ();
					if (button.Glow) {
						DisableModal ();
					}
				});
			button.SetInteractable(active);
			allButtons.Add (localizationKey, button);
		}

		private void UpdateGPG()
		{
			var isConnected = DalriVex.Center.SGStoreGameServices.IsConnected;
			// Connect is shown only while disconnected, and achievements and leaderboard only
			// while connected; only the Android branch adds these keys.
			allButtons ["connect"].gameObject.SetActive (!isConnected);
			allButtons ["achievements"].gameObject.SetActive (isConnected);
			allButtons ["leaderboard"].gameObject.SetActive (isConnected);
		}
	}
}
