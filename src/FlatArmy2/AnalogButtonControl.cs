/*
 * Keeps a UI icon in step with the active controller. It reads the control type from the bound
 * model whenever MainInputController's control-type field changes, then looks up the sprite for
 * this button in ResourceHolder's dictionary for that pad. The icon is hidden whenever no sprite
 * matches.
 */
using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Shows the gamepad button that stands for this button's action: the XBox or PlayStation
    /// icon of ButtonType, and nothing with touch or keyboard.
    /// </summary>
    public class AnalogButtonControl : BaseBindableBehaviour
    {
        [SerializeField]
        private Image icon;

        [SerializeField]
        private ActionButtonsEnum buttonType;

        public ActionButtonsEnum ButtonType
        {
            get { return buttonType; }
            set
            {
                buttonType = value;
                // Setting the type redraws the icon at once, instead of waiting for the next
                // control-type change.
                UpdateIcon();
            }
        }

        private void Start()
        {
            // The binding covers later changes, and the direct call draws the initial state.
            BindChangeField(MainInputController.controlTypeKey, UpdateIcon);
            UpdateIcon();
        }

        private void UpdateIcon()
        {
            if (icon == null || ResourceHolder.Instance == null)
            {
                return;
            }

            Dictionary<ActionButtonsEnum, Sprite> icons = null;
            var controlType = Model.Get<ControlTypeEnum>(MainInputController.controlTypeKey);
            if (controlType == ControlTypeEnum.XBox)
            {
                icons = ResourceHolder.Instance.XBoxButtonsDict;
            }
            else if (controlType == ControlTypeEnum.PlayStationGamepad)
            {
                icons = ResourceHolder.Instance.PSButtonsDict;
            }

            Sprite sprite = null;
            // For touch, keyboard, or a button with no entry in the dictionary, sprite stays null
            // and the icon is deactivated.
            var shown = icons != null && icons.TryGetValue(buttonType, out sprite);
            icon.gameObject.SetActive(shown);
            icon.sprite = sprite;
        }
    }
}
