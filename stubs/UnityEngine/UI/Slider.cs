// Stand-in for Unity's UnityEngine.UI.Slider: value is clamped and fires onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float current;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>
        /// Changing minValue or maxValue does not re-clamp value here, unlike Unity, which applies
        /// the new limits at once.
        /// </summary>
        public float minValue { get; set; } = 0f;

        public float maxValue { get; set; } = 1f;

        public bool wholeNumbers { get; set; }

        public float value
        {
            get { return current; }
            set
            {
                var next = Math.Clamp(value, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
                if (wholeNumbers)
                {
                    next = (float)Math.Round(next);
                }
                if (next == current)
                {
                    return;
                }
                current = next;
                onValueChanged.Invoke(current);
            }
        }
    }
}
