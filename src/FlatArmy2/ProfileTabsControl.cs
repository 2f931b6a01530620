/*
 * Drives a profile panel with a row of tabs. Toggles pick a tab, and the left and right direction
 * buttons step between tabs. While this panel is current, each frame scrolls the second or third
 * tab's scroll view by the input selection vector. Whenever a tab turns on, or the rating_enabled
 * field changes, the selected tab's rating object follows that flag. On every tab but the first, a
 * placeholder with a level-requirement message covers the tab while rating is off.
 */
using System.Collections.Generic;
using UnityEngine;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine.UI;
namespace DalriVex.FlatArmy2
{
    public class ProfileTabsControl : BaseHangarPanel
    {
        [SerializeField] List<Toggle> toggles;
        [SerializeField] List<ScrollRect> scrolls;
        [Space(10f), SerializeField] GameObject dummy;
        [SerializeField] Text dummyText;


        [SerializeField] GameObject[] ratingObjects;

        public override PanelEnum Panel
        {
            get { return PanelEnum.Profile; }
        }

        protected override void Start()
        {
            base.Start();
            foreach (var toggle in toggles)
                toggle.onValueChanged.AddListener(OnToggleChanged);

            BindChangeField("rating_enabled", OnRatingEnabled);
            OnRatingEnabled();
        }

        protected void LateUpdate()
        {
            if (Panel == Main.Instance.CurrentPanel)
                UpdateScroll(Main.Instance.InputManager.SelectionVector);
        }

        /// <summary>
        /// Uses the selected toggle's index directly into ratingObjects, so there must be one
        /// rating object per toggle and one toggle on.
        /// </summary>
        void OnRatingEnabled()
        {
            var enabled = Main.Instance.Data.GetBool("rating_enabled");
            var selectedIndex = toggles.FindIndex(o => o.isOn);
            ratingObjects[selectedIndex].SetActive(enabled);
            // The first tab never shows the placeholder, whatever the flag.
            if (selectedIndex == 0)
            {
                dummy.SetActive(false);
                return;
            }
            dummy.SetActive(!enabled);
            dummyText.text = L._("rating_require_level", StuffHolder.RankedLevel());
        }

        void OnToggleChanged(bool enabled)
        {
            // When a switch turns another toggle off, that toggle's false event stops here, so the
            // sound and refresh run once per switch.
            if (!enabled)
                return;

            SoundManager.PlayUISoundByName("button_press");
            OnRatingEnabled();
        }


        void UpdateScroll(Vector2 dir)
        {
            var selectedIndex = toggles.FindIndex((o) => o.isOn);
            // Tab 0 has no scroll view; tabs 1 and 2 map to scrolls 0 and 1.
            if (selectedIndex == 1)
                SlideScroll(scrolls[0], dir);
            if (selectedIndex == 2)
                SlideScroll(scrolls[1], dir);
        }

        protected override void OnDirectionButton(DirectionButtonsEnum dir)
        {
            // Direction buttons are ignored while any blocking window is set in the data.
            if (Main.Instance.Data.Get("blocking_window") != null)
                return;
            
            var selectedIndex = toggles.FindIndex((o) => o.isOn);
            var itemIndex = selectedIndex;
            switch (dir)
            {
                case DirectionButtonsEnum.Right:
                    itemIndex += 1;
                    break;
                case DirectionButtonsEnum.Left:
                    itemIndex -= 1;
                    break;
                default:
                    return;
            }

            
            // Clamping stops at the ends instead of wrapping: with three tabs, Right on tab 2
            // gives 3, which clamps back to 2, so nothing changes.
            itemIndex = Mathf.Clamp(itemIndex, 0, toggles.Count - 1);
            if (itemIndex != selectedIndex)
                toggles[itemIndex].isOn = true;

        }

        protected override void OnActionButton(ActionButtonsEnum btn)
        {

        }
    }
}
