/*
 * Guides the player through fitting a token to a weapon: it decides whether the tutorial is
 * needed, then runs a fixed list of steps from the main screen into the armory and the weapon's
 * token window. Start registers it with the hangar window manager and watches the "panel" model
 * field. Each return to the main screen re-checks the start conditions and opens the tutorial at
 * most once. Each step highlights an object, shows a guide message and queues what follows. The
 * last step clicks the first available token itself before advancing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Token-fitting tutorial: walks the player from the main screen into the armory and the token
    /// window of a weapon that takes a token in stock, a primary where one does.
    /// </summary>
    class TutorialToken : TutorialBaseWindow, IHangarWindow
    {
        public const string groupOpened = "tutorial_skills_group_opened";

        protected override TutorStatesEnum CurrentState { get { return TutorStatesEnum.Tokens; } }
        /// <summary>
        /// Set by the first Open, so later Open calls from panel changes or the manager don't
        /// advance the step again.
        /// </summary>
        bool isOpened = false;
        /// <summary>
        /// The weapon chosen in SelectWeaponToken, reused by SelectTokenWeapon to open its token
        /// window.
        /// </summary>
        WeaponItem weapon;

        protected override void CreateTutorialList()
        {
            // The order matters because each step assumes the screen the one before it opened. For
            // example, SelectTokenWeapon needs the armory panel and the weapon set by
            // SelectWeaponToken.
            stepActionList = new System.Collections.Generic.List<System.Action>()
            {
            OpenMenu,
            SelectButtonWeapon,
            SelectWeaponToken,
            SelectTokenWeapon,
            SelectCurrentToken,
            SelectToken,
            CloseTutor

            };
        }

        void Start()
        {
            HangarWindowManager.Instance.Register(this);
            // Any change to the "panel" field runs OnPanelChange, which is how returning to the
            // main screen can start this tutorial.
            BindChangeField("panel", OnPanelChange);
        }

        void OnPanelChange()
        {
            PanelEnum panel = Model.Get<PanelEnum>("panel", PanelEnum.MainScreen);
            if (panel == PanelEnum.MainScreen)
            {
                CheckStartTutor();
                // CheckStartTutor may set needShow. The isOpened test stops a later panel change
                // from reopening a tutorial that is already running.
                if (needShow && !isOpened)
                    (this as IHangarWindow).Open();
            }
            
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            HangarWindowManager.Instance.Remove(this);
       
        }

        void IHangarWindow.Open()
        {
            // Only the first call advances, so the opening step runs once.
            if (!isOpened)
                NextStepTutorial();
            isOpened = true;
            
        }

        void IHangarWindow.Check()
        {
            CheckStartTutor();
        }

        bool WeaponIsHaveFreeToken(WeaponItem weapon)
        {
            // True when any token the weapon accepts is held in inventory with a count above zero.
            // A weapon whose available tokens are all at zero counts as having none.
            return weapon.AvailableToken.FirstOrDefault(t => CharacterData.Instance.GetInventoryTokenAmount(t.Id) > 0) != null;
        }
        public void CheckStartTutor()
        {
            // Runs only while the Tokens stage is current, needShow is not yet set, and the main
            // screen is shown.
            if (CharacterData.Instance.TutorOnStage(CurrentState) && !needShow && Model.Get<PanelEnum>("panel") == PanelEnum.MainScreen)
            {
                // If a weapon already has an active token, the stage is logged as skipped and
                // closed instead of shown.
                WeaponItem weaponWithTokens = CharacterData.Instance.ArmoryInfo.Weapons.FirstOrDefault(o => o.ActiveTokens.Count() > 0);

                if (weaponWithTokens == null)
                {
                    // needShow is set only if the player owns tokens and at least one weapon
                    // accepts one of them. Otherwise nothing changes, and a later check can try
                    // again.
                    if (CharacterData.Instance.GetTokenItems.Count > 0)
                    {                       
                        WeaponItem weaponForToken = CharacterData.Instance.ArmoryInfo.Weapons.FirstOrDefault(o => WeaponIsHaveFreeToken(o));
                        if (weaponForToken != null)
                        {
                            
                            needShow = true;
                        }
                    }
                }
                else
                {
                    Analytics.LogTutorial(TutorStatesEnum.Tokens.ToString(), "skip");
                    SkipTutorial();
                }
            }
        }

        void OpenMenu()
        {
            // Forces the main screen with the menu closed, so the guide can point at the back
            // button whatever screen was open.
            Model.Set("panel", PanelEnum.MainScreen);
            Model.Set("main_menu", false);
            ShowMessage(GirlSide.Right, 10, 0, true);
            uiPanel.FingerMoveToObject("back", 0);
            SlectButton("back");
        }

        void SelectButtonWeapon()
        {
            Model.Set("main_menu", true);
            ShowMessage(GirlSide.Right, 10, 0, true);
            SlectObject("armory");
        }



        void SelectWeaponToken()
        {
            Model.Set("main_menu", false);
            Model.Set("panel", PanelEnum.Armory);
            weapon = CharacterData.Instance.ArmoryInfo.GetEquippedWeapon(WeaponSlotEnum.Primary);
            // Prefers a rare primary weapon with a usable token, equipping it so the token window
            // has something to fit; otherwise the equipped primary is kept if it takes an owned
            // token, else the first weapon that does (as CheckStartTutor found) is equipped.
            WeaponItem newWeapon = CharacterData.Instance.ArmoryInfo.Weapons.FirstOrDefault(o => o.Rarity == Rarity.Rare && o.StuffWeapon.Slot == WeaponSlotEnum.Primary && WeaponIsHaveFreeToken(o));
            if (newWeapon == null && !WeaponIsHaveFreeToken(weapon))
            {
                newWeapon = CharacterData.Instance.ArmoryInfo.Weapons.FirstOrDefault(o => WeaponIsHaveFreeToken(o));
            }

            if (newWeapon != null)
            {
                weapon = newWeapon;
                CharacterData.Instance.ArmoryInfo.EquipWeapon(weapon);
            }
            // The armory is told which weapon to show and its info panel is switched on, so the
            // token button highlighted below belongs to the chosen weapon.
            Main.Send("selected_group_armory", weapon);
            Main.Instance.Data.Set("equip_item_info_state", true);
            Main.Send("update_weapon_info", null, weapon);           

            ShowMessage(GirlSide.Left, 20, 220, false);
            SlectObject("weapon_param_window_token");
            GoNextAtClickToObject("armory_token_button_click");
            // This queued step waits while DeltaF is below 0.6. It then moves the finger to the
            // token button with rotation 2 and lets the path continue.
            path.Add(p => {
                if (0.6f > p.DeltaF) return Statuses.Wait;
                uiPanel.FingerMoveToObject("armory_token_button_click", 2);
                return Statuses.Next;
            });
        }

        void SelectTokenWeapon()
        {
            ShowMessage(GirlSide.Right, 30, -270, false);
            // Opens the token window for the weapon picked in the previous step; the next click
            // anywhere moves on.
            Main.Send("open_armory_token_window", this, weapon);
            SlectObject("token_window_left");
            GoNextAtClickToObject("fullscreen");
        }

        void SelectCurrentToken()
        {
            ShowMessage(GirlSide.Left, 40, 0, true);
            SlectObject("token_window_right");
            GoNextAtClickToObject("fullscreen");
        }

        void SelectToken()
        {
            ShowMessage(GirlSide.Left, 50, -200, false);
            // Highlights the first entry in the available-token list, the same entry CloseTutor
            // later clicks.
            SlectObject("token_avaliable_0");
            uiPanel.FingerMoveToObject("token_avaliable_0", 3);
        }

        void CloseTutor()
        {
            // Looks up the RectTransform stored in shared data under the linker name of the first
            // available token, and takes its SelectionTarget.
            SelectionTarget select = Main.Instance.Data.Get<RectTransform>(LinkerRect.GetDataName("token_avaliable_0")).gameObject.GetComponent<SelectionTarget>();
            PointerEventData click = new PointerEventData(null)
            {
                button = PointerEventData.InputButton.Left
            };
            // A synthetic left click selects that token as if the player had tapped it, after
            // which the tutorial is advanced.
            select.OnPointerClick(click);
            NextStepTutorial();
        }
    }
}
