/*
 * Reads the active InControl device each frame and turns it into events. OnSelectionChanged
 * carries the DPad or left-stick vector. OnDirectionButtonPressed fires when an axis crosses 0.9
 * and repeats while a gamepad direction is held. OnActionButtonPressed fires when an action button
 * is released. The control type is taken from the device name and stored in the model under
 * controlTypeKey.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using InControl;
using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
	public class MainInputController : BaseBindableBehaviour
	{
		public const string controlTypeKey = "input_controller_input_type";

		public event Action<Vector2> OnSelectionChanged = delegate {};
		public event Action<ActionButtonsEnum> OnActionButtonPressed = delegate {};
		public event Action<DirectionButtonsEnum> OnDirectionButtonPressed = delegate {};

		Vector2 currentSelection;
		ControlTypeEnum currentControlType;

		public ControlTypeEnum ControlType
		{
			get { return currentControlType; }
		}

		public InputDevice ActiveDevice
		{
			get
			{
				return InputManager.ActiveDevice;
			}
		}

		public Vector2 SelectionVector
		{
			get { return currentSelection; }
		}

		/// <summary>
		/// The delegates run each frame, so buttons are read from whichever device is active at
		/// that moment.
		/// </summary>
		delegate InputControl ActiveDeviceAction();
		Dictionary<ActionButtonsEnum, ActiveDeviceAction> actButtons;

		Dictionary<DirectionButtonsEnum, ActiveDeviceAction> directionButtons;
		DirectionButtonsEnum currentDirection;

		/// <summary>
		/// A held direction first repeats after 0.7 s, then at most once every 0.2 s.
		/// </summary>
		const float repeatDirectionCooldown = 0.2f;
		const float repeatDirectionWaitTime = 0.7f;
		float lastChangeDirectionTime = 0f;
		float lastSendRepeatableDirection = 0f;

		/// <summary>
		/// Axis threshold for treating the selection vector as a direction press.
		/// </summary>
		float maximum = 0.9f;

		void Awake()
		{
			gameObject.AddComponent<InControlManager>();
			// Adds a keyboard-and-mouse device next to any controllers.
			InputManager.AttachDevice(new UnityInputDevice(new KeyboardAndMouseProfile()));

			actButtons = new Dictionary<ActionButtonsEnum, ActiveDeviceAction>();
			actButtons[ActionButtonsEnum.Confirm] = () => ActiveDevice.Action1;
			actButtons[ActionButtonsEnum.Cancel] = () => ActiveDevice.Action2;
			actButtons[ActionButtonsEnum.Secondary] = () => ActiveDevice.Action3;
			actButtons[ActionButtonsEnum.Advanced] = () => ActiveDevice.Action4;
		}

		void OnEnable()
		{
			// Bound in OnEnable and OnDisable, so back is sent only while this component is
			// enabled.
			OnActionButtonPressed += ActButtonPressed;
		}

		void OnDisable()
		{
			OnActionButtonPressed -= ActButtonPressed;
		}

		void ActButtonPressed(ActionButtonsEnum button)
		{
			// Cancel becomes a back event unless current_messagebox_id holds a message box id.
			if (button == ActionButtonsEnum.Cancel && string.IsNullOrEmpty(Model.Get<string>("current_messagebox_id")))
			{
				Main.Send("back", this);
			}
		}

		/// <summary>
		/// Restarts the hold timer whenever the raw direction changes, e.g. Right held from t=1.0
		/// first repeats on the first frame after t=1.7, then after each further 0.2 s. The first
		/// press itself comes from UpdateUiControls.
		/// </summary>
		void UpdateCurrentDirection()
		{
			var cur = GetCurrentDirectionRaw();
			if (currentDirection != cur)
			{
				lastChangeDirectionTime = Time.time;
				currentDirection = cur;
			}

			if (currentDirection != DirectionButtonsEnum.None && Time.time - lastChangeDirectionTime > repeatDirectionWaitTime && Time.time - lastSendRepeatableDirection > repeatDirectionCooldown)
			{
				SendDirection(currentDirection);
				lastSendRepeatableDirection = Time.time;
			}
		}

		/// <summary>
		/// x is checked before y, so a diagonal past the threshold on both axes counts as Left or
		/// Right.
		/// </summary>
		DirectionButtonsEnum GetCurrentDirectionRaw()
		{
			if (currentSelection.x < -maximum)
				return DirectionButtonsEnum.Left;
			if (currentSelection.x > maximum)
				return DirectionButtonsEnum.Right;
			if (currentSelection.y < -maximum)
				return DirectionButtonsEnum.Bottom;
			if (currentSelection.y > maximum)
				return DirectionButtonsEnum.Up;

			return DirectionButtonsEnum.None;
		}

		void Update()
		{
			// In the macOS editor the type is forced to Touch and no input is read at all.
			if (Application.platform == RuntimePlatform.OSXEditor)
			{
				UpdateControlType(ControlTypeEnum.Touch);
				return;
			}

			// A name of exactly Keyboard/Mouse means Keyboard. A name containing Controller means
			// XBox if it also contains XBox, else PlayStation gamepad. Any other name keeps the
			// previous type. Hold-repeat runs only for controllers.
			var isKeyboardMouseBased = InputManager.ActiveDevice.Name == "Keyboard/Mouse";
			var isControllerBased = InputManager.ActiveDevice.Name.Contains("Controller");

			if (isKeyboardMouseBased)
			{
				UpdateControlType(ControlTypeEnum.Keyboard);
			}
			else if (isControllerBased)
			{
				if (InputManager.ActiveDevice.Name.Contains("XBox"))
					UpdateControlType(ControlTypeEnum.XBox);
				else
					UpdateControlType(ControlTypeEnum.PlayStationGamepad);

				UpdateCurrentDirection();
			}

			UpdateUiControls();
		}

		void UpdateControlType(ControlTypeEnum type)
		{
			if (currentControlType != type)
			{
				currentControlType = type;
				Model.Set(controlTypeKey, type);

				Debug.Log($"[MainInputController] currentControlType: {currentControlType}");
			}
		}

		void SendDirection(DirectionButtonsEnum dir)
		{
			OnDirectionButtonPressed(dir);
		}

		void UpdateUiControls()
		{
			InputDevice device = this.ActiveDevice;

			// The DPad takes priority over the stick; with neither moved the vector stays zero.
			Vector2 vec = Vector2.zero;
			if (device.DPad.Vector != Vector2.zero)
			{
				vec = device.DPad.Vector;
			}
			else if (device.LeftStick.Vector != Vector2.zero)
			{
				vec = device.LeftStick;
			}

			// Directions fire on threshold crossings only, e.g. x moving from 0.5 to 0.95 sends
			// Right once, and holding 0.95 sends nothing more here.
			if (vec != currentSelection)
			{
				if (currentSelection.x < maximum && vec.x >= maximum)
					SendDirection(DirectionButtonsEnum.Right);
				if (currentSelection.x > -maximum && vec.x <= -maximum)
					SendDirection(DirectionButtonsEnum.Left);
				if (currentSelection.y < maximum && vec.y >= maximum)
					SendDirection(DirectionButtonsEnum.Up);
				if (currentSelection.y > -maximum && vec.y <= -maximum)
					SendDirection(DirectionButtonsEnum.Bottom);

				currentSelection = vec;
				OnSelectionChanged(currentSelection);
			}


			foreach (var pair in actButtons)
			{
				var btn = pair.Value();
				// Fires on release rather than on press.
				if (btn.WasReleased && !btn.IsPressed)
				{
					OnActionButtonPressed(pair.Key);
				}
			}
		}
	}
}
