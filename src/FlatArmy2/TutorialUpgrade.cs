/*
 * Runs the weapon-upgrade tutorial as a fixed list of steps: from the main screen, through the
 * armory's upgrade popup, to choosing inventory parts and confirming. It registers with the hangar
 * window manager. Check decides whether the tutorial is needed, and Open advances one step on
 * every call, with no once-only guard. When the upgrade popup is already open at check time, the
 * step index jumps ahead and OpenUpgradeWindow does not reopen the popup.
 */
using System.Linq;
using UnityEngine;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;

namespace DalriVex.FlatArmy2
{
    class TutorialUpgrade : TutorialBaseWindow, IHangarWindow
    {
        public const string groupOpened = "tutorial_skills_group_opened";

        protected override TutorStatesEnum CurrentState { get { return TutorStatesEnum.Upgrade; } }

        protected override void CreateTutorialList()
        {
            
            stepActionList = new System.Collections.Generic.List<System.Action>()
            {
            OpenMenu,
            SelectButtonWeapon,
            SelectUpgradeButton,
            OpenUpgradeWindow,
            SelectItemList,
            SelectWeapon,
            SelectButton,
            PressButton
            };
        }

        void Start()
        {
            HangarWindowManager.Instance.Register(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            HangarWindowManager.Instance.Remove(this);
        }

        void IHangarWindow.Open()
        {
            NextStepTutorial();
        }

        void IHangarWindow.Check()
        {
            // Applies only while the Upgrade stage is current and the inventory holds at least one
            // item, since SelectItemList needs parts to offer.
            if (CharacterData.Instance.TutorOnStage(CurrentState) && CharacterData.Instance.GetInventoryItemsAmount() > 0)
            {
                needShow = true;

                if(Main.Instance.Data.GetBool("armory_upgrade_popup_window_state"))
                {
                    // Sets the step index to 2, so the walk-through resumes later in the list
                    // rather than from the main menu.
                    SetTutorialStep(2);
                }
            }
        }

        void OpenMenu()
        {
            Model.Set("panel", PanelEnum.MainScreen);
            Model.Set("main_menu", false);
            uiPanel.FingerMoveToObject("back", 0);
            ShowMessage(GirlSide.Right, 10, 0, true);
            SlectButton("back");
        }

        void SelectButtonWeapon()
        {
            Model.Set("main_menu", true);
            ShowMessage(GirlSide.Right, 10, 0, true);
            SlectObject("armory");
        }


        void SelectUpgradeButton()
        {
            Model.Set("panel", PanelEnum.Armory);
            Model.Set("main_menu", false);
            var weapon = CharacterData.Instance.ArmoryInfo.GetEquippedWeapon(WeaponSlotEnum.Primary);
            // Takes the first rare weapon of any slot and equips it. If there is none, the
            // equipped primary stays selected.
            WeaponItem rareWeapon = CharacterData.Instance.ArmoryInfo.Weapons.FirstOrDefault(o => o.Rarity == Rarity.Rare);
            if (rareWeapon != null)
            {
                weapon = rareWeapon;
                CharacterData.Instance.ArmoryInfo.EquipWeapon(weapon);
            }

            Main.Send("selected_group_armory", weapon);
            Main.Send("equip_item_info", this);
            ShowMessage(GirlSide.Left, 20);
             
            SlectButton("armory_upgrade_button_click");
        }

        void OpenUpgradeWindow()
        {
            // Sends the click only when the popup is not already open, which is the case Check
            // jumps ahead for, so the popup is not triggered twice.
            if(!Main.Instance.Data.GetBool("armory_upgrade_popup_window_state"))
            {
                Main.Send("armory_upgrade_button_click", this);                
            }

            ShowMessage(GirlSide.Left, 30);
            // HidePointer shows the blackout and queues hiding the highlight pointers before this
            // step waits for a click anywhere.
            uiPanel.HidePointer();
            GoNextAtClickToObject("fullscreen");         
        }

        void SelectItemList()
        {
            ShowMessage(GirlSide.Right, 40, 50);
            foreach (var item in CharacterData.Instance.InventoryItems)
            {
                // Each inventory item is highlighted by a key built from its rarity and subtype,
                // so a Rare item of subtype S gives "Rare_S". Clicking one adds it as upgrade
                // parts and advances. Items that share rarity and subtype share a key.
                SlectObject(item.Rarity.ToString() + "_" + item.ItemSubtype, () =>
                {
                    Main.Send("upgrade_add_parts", null, item);
                    NextStepTutorial();
                });
            }
        }

        void SelectWeapon()
        {
            ShowMessage(GirlSide.Left, 50, -200, false);
            SlectObject("top_panel_upgrade");
            GoNextAtClickToObject("fullscreen");
        }

        void SelectButton()
        {
            ShowMessage(GirlSide.Left, 60);
            SlectObject("upgrade_popup_action");
        }

        void PressButton()
        {
            // The tutorial presses the upgrade action itself, then ends the stage with
            // SkipTutorial.
            Main.Send("upgrade_popup_action", this);
            SkipTutorial();
        }
    }
}
