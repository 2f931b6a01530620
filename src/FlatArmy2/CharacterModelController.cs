/*
 * Shows a posed character model on a pedestal for previewing gear. The model is built once, and
 * events on the shared model rebuild its gear. The gear is the player's equipped items, overridden
 * by any items in the preview list. The "is_weapon_and_armor_loaded" flag records whether that
 * build succeeded. The pedestal is only visible while the flag is true.
 */
using DalriVex.FSM;
using System.Linq;
using UnityEngine;
using DalriVex.FlatArmy2.Character.Inventory;
using System;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy2
{
    class CharacterModelController : BaseBindableBehaviour
    {
        [SerializeField]
        private bool isIngame;

        /// <summary>
        /// These are static, so the last controller to run Awake decides which pedestal other code
        /// sees.
        /// </summary>
        public static Transform pedestal;
        public static Transform pedestalBase;

        Customizator selectedSkin;
        WeaponSlotEnum weaponSlot;
        EquipmentInfo equip = new EquipmentInfo();

        void Awake()
        {
            // The pedestal must be the first child and must have a child called "base", or later
            // parenting fails.
            pedestal = transform.GetChild(0);
            pedestalBase = pedestal.transform.Find("base");
            pedestal.gameObject.SetActive(false);
        }

        void Start()
        {
            BindEvent("update_character_model", UpdateSkinItems);
            BindChangeField("current_selected_item", OnNewItemEquip);
            BindChangeField("is_weapon_and_armor_loaded", ChangeActive);
            BindChangeField("preview_items_list", UpdateSkinItems);

            // Bindings are made before the character is built, so the flag set by the build's
            // UpdateSkinItems reaches ChangeActive.
            BuildCharacter();
            ChangeActive();

            // In-game, the model stays hidden until the end-game stats list is closed.
            if (isIngame)
            {
                gameObject.SetActive(false);
                BindEvent("close_endgame_stats_list", OnShowPersonalScore);         
            }
        }

        void OnShowPersonalScore()
        {
            gameObject.SetActive(true);
        }

        void ChangeActive()
        {
            pedestal.gameObject.SetActive(Main.Instance.Data.GetBool("is_weapon_and_armor_loaded"));
        }

        /// <summary>
        /// Only weapons trigger a refresh here. The animation and shown gun follow the weaponSlot
        /// field, which this handler does not change.
        /// </summary>
        void OnNewItemEquip(ZEventArgs args)
        {
            var newItem = Main.Instance.Data.Get("current_selected_item");
            
            if(newItem is WeaponItem)
            {
                UpdateWeapon();
            }
        }

        void BuildCharacter()
        {
            selectedSkin = Customizator.CreateSkin();
            // The collider and rigidbody are removed so the shop model stays static and takes part
            // in no physics.
            Destroy(selectedSkin.GetComponent<Collider>());
            selectedSkin.transform.SetParentClear(pedestalBase);
            selectedSkin.transform.localPosition = Vector3.zero;
            selectedSkin.transform.localRotation = Quaternion.identity;

            // Both clips sit on layer 1 in blend mode, so a crossfade between them mixes smoothly.
            selectedSkin.Animator["idle_on_shop"].blendMode = AnimationBlendMode.Blend;
            selectedSkin.Animator["idle_on_shop"].layer = 1;

            selectedSkin.Animator["melee_on_shop"].blendMode = AnimationBlendMode.Blend;
            selectedSkin.Animator["melee_on_shop"].layer = 1;

            selectedSkin.Animator.Play("idle_on_shop");

            Destroy(selectedSkin.GetComponent<Rigidbody>());

            UpdateSkinItems();
        }

        /// <summary>
        /// Starts from the stored equipment for every slot, then lets items in the preview list
        /// replace their slots.
        /// </summary>
        void UpdateSkinItems()
        {
            try
            {
                foreach (var slot in Helper.GetActualWeaponSlots())
                {
                    equip.Weapons[slot] = CharacterData.Instance.ArmoryInfo.GetEquippedWeapon(slot);
                }

                foreach (var slot in Helper.GetEnumValues<ArmorSlotEnum>())
                {
                    equip.Armor[slot] = CharacterData.Instance.ArmoryInfo.GetEquippedArmor(slot);
                }

                var items = Model.Get("preview_items_list") as System.Collections.Generic.List<IArmoryItem>;
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        if (item is WeaponItem)
                        {
                            var weapon = item as WeaponItem;
                            equip.Weapons[weapon.StuffWeapon.Slot] = weapon;
                            // The last weapon in the preview list decides which slot is shown.
                            // Without any preview weapon, the previous value stays.
                            weaponSlot = weapon.StuffWeapon.Slot;
                        }
                        else if (item is ArmorItem)
                        {
                            var armor = item as ArmorItem;
                            equip.Armor[armor.StuffArmor.Slot] = armor;
                        }
                    }
                }

                // Gear is equipped before UpdateWeapon, so SwapGun finds the gun instances it
                // shows and hides.
                UpdateEquip();
                UpdateWeapon();

                // Fewer than three filled armor slots counts as a failure. The catch then logs it
                // and clears the loaded flag, which hides the pedestal.
                if (equip.Armor.Count(o => o.Value != null) < 3)
                {
                    throw new Exception("Missed armor piece in equip");
                }

                Main.Instance.Data.Set("is_weapon_and_armor_loaded", true);
            }
            catch (Exception exc)
            {
                Debug.LogException(exc);
                Main.Instance.Data.Set("is_weapon_and_armor_loaded", false);
            }
        }

        void UpdateWeapon()
        {
            if (weaponSlot == WeaponSlotEnum.Melee)
            {
                selectedSkin.Animator.CrossFade("melee_on_shop", 0.3f);
            }
            else
            {
                selectedSkin.Animator.CrossFade("idle_on_shop", 0.3f);
            }

            selectedSkin.SwapGun(weaponSlot);
        }

        void UpdateEquip()
        {
            foreach (var slot in Helper.GetEnumValues<ArmorSlotEnum>())
            {
                // Only slots whose item changed are re-equipped, which avoids rebuilding unchanged
                // meshes and guns.
                if (selectedSkin.GetEquippedArmor(slot) != equip.Armor[slot])
                {
                    selectedSkin.EquipNewArmor(equip.Armor[slot]);
                }
            }

            foreach (var slot in Helper.GetActualWeaponSlots())
            {
                if (selectedSkin.GetEquippedWeapon(slot) != equip.Weapons[slot])
                {
                    selectedSkin.EquipGun(equip.Weapons[slot]);
                }
            }
        }
    }
}
