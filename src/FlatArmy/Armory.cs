/*
 * Keeps a player's owned weapons and armor pieces in two lists, and the equipped ones in two
 * dictionaries keyed by slot. Equipped items are written and read back as positions in those
 * lists: the two index getters turn equipped items into list indexes, and RestoreEquippedItems
 * turns index arrays back into items and walks every slot. The lists must therefore hold the same
 * items in the same order when indexes are read back as when they were taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2;

namespace DalriVex.FlatArmy
{
	public class Armory
    {
        #region Fields

        private Dictionary<WeaponSlotEnum, WeaponItem> equippedWeapons;
        private Dictionary<ArmorSlotEnum, ArmorItem> equippedArmors;

        private List<WeaponItem> guns;
        private List<ArmorItem> armors;
        #endregion

        public Armory()
        {

            this.guns = new List<WeaponItem>();
            this.armors = new List<ArmorItem>();

            this.equippedWeapons = new Dictionary<WeaponSlotEnum, WeaponItem>();
            this.equippedArmors = new Dictionary<ArmorSlotEnum, ArmorItem>();

        }

        #region Properties

        /// <summary>
        /// Returns the live list, not a copy, so changes made through it shift the indexes used for
        /// equipped items.
        /// </summary>
        public List<WeaponItem> Weapons
        {
            get { return this.guns; }
        }

        public List<ArmorItem> Armors
        {
            get { return this.armors; }
        }

        #endregion

        #region Methods

        public List<WeaponItem> TopWeapons()
        {
            return null;
        }
        
        public void Add(WeaponItem item)
        {
            guns.Add(item);
        }

        public void Add(ArmorItem item)
        {
            this.armors.Add(item);
        }

        /// <summary>
        /// Replaces both lists by reference and leaves the equipped dictionaries untouched. An
        /// equipped item that is missing from the new list then yields -1 from the index getters.
        /// </summary>
        public void SetItems(List<WeaponItem> weapons, List<ArmorItem> armors)
        {
            this.guns = weapons;
            this.armors = armors;
        }

        public void EquipBestItems()
        {
        }

        public void RestoreEquippedItems(int[] equippedWeapons, int[] equippedArmors)
        {
            EquipBestItems();
            // ElementAtOrDefault gives null for any index outside the list, -1 included, and those
            // entries are dropped. Both queries are lazy, so they read the lists again each time
            // they are enumerated.
            var loadedWeapons = equippedWeapons.Select(o => this.guns.ElementAtOrDefault(o)).Where(o => o != null);
            var loadedArmors = equippedArmors.Select(o => this.armors.ElementAtOrDefault(o)).Where(o => o != null);
            // Armor slots come before weapons. Armor uses every ArmorSlotEnum value, and weapons
            // use only the slots from Helper.GetActualWeaponSlots.
            foreach (var slot in Helper.GetEnumValues<ArmorSlotEnum>())
            {
                RestoreArmor(slot, loadedArmors);
            }
            foreach (var slot in Helper.GetActualWeaponSlots())
            {
                RestoreWeapon(slot, loadedWeapons);
            }
        }

        void RestoreWeapon(WeaponSlotEnum slot, IEnumerable<WeaponItem> loaded)
        {
        }

        void RestoreArmor(ArmorSlotEnum slot, IEnumerable<ArmorItem> loaded)
        {
        }

        /// <summary>
        /// Gives one entry per equipped slot, in the dictionary's enumeration order. Example: with
        /// armors [A, B, C] and only B equipped, the result is [1].
        /// </summary>
        public int[] GetEquipedArmorIndexes()
        {
            return this.equippedArmors.Select(o => this.armors.IndexOf(o.Value)).ToArray();
        }

        public int[] GetEquipedWeaponsIndexes()
        {
            return this.equippedWeapons.Select(o => this.guns.IndexOf(o.Value)).ToArray();
        }

        /// <summary>
        /// Uses the indexer, so a slot with nothing equipped throws KeyNotFoundException instead of
        /// returning null.
        /// </summary>
        public WeaponItem GetEquippedWeapon(WeaponSlotEnum slot)
        {
            return this.equippedWeapons[slot];
        }

        public ArmorItem GetEquippedArmor(ArmorSlotEnum slot)
        {
            return this.equippedArmors[slot];
        }

        public float GetTotalDurability()
        {
            return 0;
        }

        public bool IsEquipedItem(WeaponItem item)
        {
            return this.equippedWeapons.ContainsValue(item);
        }

        public bool IsEquipedItem(ArmorItem item)
        {
            return this.equippedArmors.ContainsValue(item);
        }

        public void EquipWeapon(WeaponItem item)
        {
        }

        public void EquipArmor(ArmorItem item)
        {
        }

        #endregion
    }
}
