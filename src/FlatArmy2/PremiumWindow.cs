/*
 * Shows the premium bonus as a percentage label when the window starts; the three constants hold
 * the window's state, close and show key names.
 */
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FlatArmy2.Character;
using DalriVex.Center;
using DalriVex.FlatArmy2.Interface;

namespace DalriVex.FlatArmy2
{
    public class PremiumWindow : MonoBehaviour
    {
        public const string WindowState = "premium_window_state";
        public const string WindowClose = "premium_window_close";
        public const string WindowShow = "premium_window_show";

        [SerializeField]
        private Text valueTags;

        private void Start()
        {            
            // Treats the stat as a multiplier: 1.25 gives 0.25 × 100 = 25 and the label "+25%",
            // and the int cast drops any fraction.
            int percents = (int)((StuffHolder.Stats.GetFloat("Premium", "Premium  Bonus") - 1) * 100);
            valueTags.text = $"+{percents}%";
        }
    }
}
