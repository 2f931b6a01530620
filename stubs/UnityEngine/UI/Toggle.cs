// Stand-in for Unity's UnityEngine.UI.Toggle: setting isOn to a new value fires onValueChanged.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool on;

        private ToggleGroup toggleGroup;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                if (toggleGroup != null)
                {
                    toggleGroup.UnregisterToggle(this);
                }
                toggleGroup = value;
                if (toggleGroup != null)
                {
                    toggleGroup.RegisterToggle(this);
                    if (on)
                    {
                        toggleGroup.NotifyToggleOn(this);
                    }
                }
            }
        }

        public bool isOn
        {
            get { return on; }
            set { Set(value); }
        }

        /// <summary>
        /// Unity's Toggle takes itself out of its group when disabled; this class does not, so a
        /// disabled toggle stays registered.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (toggleGroup != null)
            {
                toggleGroup.RegisterToggle(this);
            }
        }

        private void Set(bool value)
        {
            if (toggleGroup != null)
            {
                // A copy made by Instantiate is not in its group's list yet.
                toggleGroup.RegisterToggle(this);
            }
            // In a group that may not be empty, the last toggle that is on stays on.
            if (!value && on && toggleGroup != null && !toggleGroup.allowSwitchOff && !toggleGroup.AnyOtherOn(this))
            {
                // Unity instead keeps the toggle on and still fires onValueChanged with true; here
                // no event fires.
                return;
            }
            if (on == value)
            {
                return;
            }
            on = value;
            if (on && toggleGroup != null)
            {
                toggleGroup.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(on);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }
}
