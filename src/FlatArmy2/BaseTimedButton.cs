/*
 * Drives a bound button from a remaining-time value. Subclasses supply ElapsedTime and the click
 * action, and the timed update writes the button's blink, enabled and text entries into the shared
 * Model under keys built from the button's data name. Awake wires the ButtonControl, the
 * TimersManager and the click binding, and FixedUpdate services that timer.
 */
namespace DalriVex.FlatArmy2
{
    using DalriVex.FlatArmy2;
    using DalriVex.FlatArmy2.Character;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(ButtonControl))]
    public abstract class BaseTimedButton : BaseBindableBehaviour
    {
        /// <summary>
        /// если true то кнопка будет активной пока идет таймер.
        /// если false наоборот
        /// </summary>
        protected bool activeInElapsedTime;

        protected ButtonControl button;
        protected TimersManager timer;

        public abstract TimeSpan ElapsedTime
        {
            get;
        }

        public string Dataname
        {
            get
            {
                return button.dataName;
            }
        }

        protected abstract void OnClick();

        private void Awake()
        {
            button = GetComponent<ButtonControl>();
            timer = new TimersManager(this);
            BindEvent(Dataname, OnClick);
        }

        [TimersManager.Timer(1.0f, false)]
        protected void UpdateButtonState()
        {
            // While time remains, blink and enabled both equal activeInElapsedTime and the text
            // shows the countdown; at zero both flip. Example: with activeInElapsedTime false and
            // 30 s left, the button is disabled and shows the countdown; at zero it is enabled,
            // blinks and shows "ready".
            if (ElapsedTime.TotalSeconds > 0)
            {
                Model.Set(ButtonControl.GetBlinkKey(Dataname), activeInElapsedTime);

                Model.Set(ButtonControl.GetEnabledKey(Dataname), activeInElapsedTime);
                Model.Set(ButtonControl.GetTextKey(Dataname), DalriVex.FlatArmy2.Helper.FormatTimeSpan(ElapsedTime));
            }
            else
            {
                Model.Set(ButtonControl.GetBlinkKey(Dataname), !activeInElapsedTime);

                Model.Set(ButtonControl.GetEnabledKey(Dataname), !activeInElapsedTime);
                Model.Set(ButtonControl.GetTextKey(Dataname), L._("ready"));
            }
        }

        protected virtual void FixedUpdate()
        {
            timer.Service();
        }
    }
}
