// Stand-in for Unity's UnityEngine.UI.ToggleGroup: at most one member toggle is on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle))
            {
                toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            toggles.Remove(toggle);
        }

        // Turns the other members off (each fires its own onValueChanged).
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var other in toggles.ToArray())
            {
                if (other && other != toggle)
                {
                    other.isOn = false;
                }
            }
        }

        internal bool AnyOtherOn(Toggle toggle)
        {
            return toggles.Exists(o => o && o != toggle && o.isOn);
        }
    }
}
