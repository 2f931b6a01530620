/*
 * Holds the player's owned weapons and armor, the item equipped in each slot, and a short list of
 * recently used weapon ids. Equipped items are saved as lists of stuff ids that GetJsonData
 * rebuilds from the slot dictionaries. After loading, RestoreEquippedItems first fills each slot
 * with a default and then puts back the saved choices. RemoveItem takes an item out of the lists
 * and, if it was equipped, returns a suggested replacement that the caller must equip itself.
 * Stuff ids identify equipped items across saves, so two owned items with the same id match
 * equally.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DalriVex.Center.SimpleJSON;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2.Character.Inventory
{
    public class PlayerInventory : BaseSaveObject
    {
        [SaveValue]
        public List<ArmorItem> Armors;

        /// <summary>
        /// Most recent weapon id first, with no duplicates; see AddLastUsedWeapon.
        /// </summary>
        [SaveValue]
        public List<int> UsedWeaponIds;

        /// <summary>
        /// Saved form of equippedWeapons; between saves it can still hold ids of items that were
        /// later replaced.
        /// </summary>
        [SaveValue]
        public List<int> equippedWeaponsIds;

        [SaveValue]
        public List<int> equippedArmorsIds;

        [SaveValue]
        public List<WeaponItem> Weapons;

        [SaveValue]
        private Dictionary<WeaponSlotEnum, WeaponItem> equippedWeapons;

        [SaveValue]
        private Dictionary<ArmorSlotEnum, ArmorItem> equippedArmors;

        public PlayerInventory()
        {
            equippedWeapons = new Dictionary<WeaponSlotEnum, WeaponItem>();
            equippedArmors = new Dictionary<ArmorSlotEnum, ArmorItem>();
            UsedWeaponIds = new List<int>();
            Weapons = new List<WeaponItem>();
            Armors = new List<ArmorItem>();
            equippedWeaponsIds = new List<int>();
            equippedArmorsIds = new List<int>();
        }

        public override JSONObject GetJsonData()
        {
            try
            {
                // Null slots are skipped; any exception is logged and leaves an empty list, so
                // saving goes on.
                equippedWeaponsIds = equippedWeapons.Where(o => o.Value != null).Select(o => o.Value.StuffId).ToList();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                equippedWeaponsIds = new List<int>();
            }
        
            try
            {
                equippedArmorsIds = equippedArmors.Where(o => o.Value != null).Select(o => o.Value.StuffId).ToList();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                equippedArmorsIds = new List<int>();
            }
            return base.GetJsonData();
        }

        public override void LoadFromJson(JSONNode json)
        {
            base.LoadFromJson(json);

            // Iterates over a copy, because removing from a List during foreach over it would
            // throw.
            foreach (var item in Weapons.ToArray())
            {
                try
                {
                    // Reading StuffWeapon forces the catalog lookup; weapons whose lookup throws
                    // ItemNotFoundException are dropped. Armor is not checked here.
                    item.StuffWeapon.ToString();
                }
                catch (ItemNotFoundException)
                {
                    Weapons.Remove(item);
                }
            }
        }

        public void AddLastUsedWeapon(int stuffId)
        {
            // Moves an existing id to the front instead of adding it twice.
            if (UsedWeaponIds.Contains(stuffId))
            {
                UsedWeaponIds.Remove(stuffId);
            }

            // Trims only when there are more than five ids before the insert: with six ids, one is
            // removed and the new one makes six again.
            if (UsedWeaponIds.Count > 5)
            {
                UsedWeaponIds.Remove(UsedWeaponIds.Last());
            }

            UsedWeaponIds.Insert(0, stuffId);
        }

        public void Add(WeaponItem item)
        {
            Weapons.Add(item);
        }

        public void Add(ArmorItem item)
        {
            Armors.Add(item);
        }

        internal IArmoryItem RemoveItem(IArmoryItem item)
        {
            if (item is ArmorItem)
            {
                var armor = (item as ArmorItem);
                Armors.Remove(armor);

                // The slot dictionary still holds the removed item here, so this check sees
                // whether it was equipped before removal.
                if (IsEquipedItem(armor))
                {
                    // Returns a replacement for the freed slot, taking the lowest stuff id, or null
                    // if no armor of that slot remains.
                    return Armors.OrderBy(o => o.StuffId).FirstOrDefault(o => o.StuffArmor.Slot == armor.StuffArmor.Slot);
                }
            }

            if (item is WeaponItem)
            {
                var weapon = (item as WeaponItem);
                Weapons.Remove(weapon);

                if (IsEquipedItem(weapon))
                {
                    // Prefers a weapon with the same damage type and otherwise one for the same
                    // slot, or null if neither remains.
                    var equipment = Weapons.OrderBy(o => o.StuffId).FirstOrDefault(o => o.StuffWeapon.DamageType == weapon.StuffWeapon.DamageType);

                    if (equipment == null)
                    {
                        equipment = Weapons.FirstOrDefault(o => o.StuffWeapon.Slot == weapon.StuffWeapon.Slot);
                    }

                    return equipment;
                }
            }
            // Also returned for an item that was not equipped or is neither type.
            return null;
        }

        /// <summary>
        /// Writes every armor slot and every slot from GetActualWeaponSlots, using the first
        /// matching item or null, so each slot becomes a key and the GetEquipped indexers will not
        /// throw for it.
        /// </summary>
        public void EquipSomeItems()
        {
            foreach (var slot in Helper.GetEnumValues<ArmorSlotEnum>())
            {
                equippedArmors[slot] = Armors.Where(a => a.StuffArmor.Slot == slot).FirstOrDefault();
            }

            foreach (var slot in Helper.GetActualWeaponSlots())
            {
                equippedWeapons[slot] = Weapons.Where(g => g.StuffWeapon.Slot == slot).FirstOrDefault();
            }
        }

        public void RestoreEquippedItems()
        {
            // The defaults come first, so slots with no saved match keep an item instead of
            // staying empty or missing.
            EquipSomeItems();
            List<WeaponItem> loadWeapons = new List<WeaponItem>();
            List<ArmorItem> loadArmors = new List<ArmorItem>();

            if (equippedWeaponsIds != null)
            {
                // A null id list, for example from an older save, leaves no saved matches, so only
                // the defaults remain.
                loadWeapons = Weapons.Where(o => equippedWeaponsIds.Contains(o.StuffId)).ToList();
            }

            if (equippedArmorsIds != null)
            {
                loadArmors = Armors.Where(o => equippedArmorsIds.Contains(o.StuffId)).ToList();
            }

            foreach (var slot in Helper.GetEnumValues<ArmorSlotEnum>())
            {
                RestoreArmor(slot, loadArmors);
            }

            foreach (var slot in Helper.GetActualWeaponSlots())
            {
                RestoreWeapon(slot, loadWeapons);
            }
        }

        private void RestoreWeapon(WeaponSlotEnum slot, IEnumerable<WeaponItem> loaded)
        {
            // The first saved match for the slot wins; when none is found, the default from
            // EquipSomeItems stays.
            var fromLoaded = loaded.FirstOrDefault(o => o.StuffWeapon.Slot == slot);

            if (fromLoaded != null)
            {
                equippedWeapons[slot] = fromLoaded;
            }
        }

        private void RestoreArmor(ArmorSlotEnum slot, IEnumerable<ArmorItem> loaded)
        {
            var fromLoaded = loaded.FirstOrDefault(o => o.StuffArmor.Slot == slot);

            if (fromLoaded != null)
            {
                equippedArmors[slot] = fromLoaded;
            }
        }

        public WeaponItem GetEquippedWeapon(WeaponSlotEnum slot)
        {
            // Throws for a slot that was never set by EquipSomeItems, RestoreEquippedItems or
            // EquipWeapon.
            return this.equippedWeapons[slot];
        }

        public ArmorItem GetEquippedArmor(ArmorSlotEnum slot)
        {
            return this.equippedArmors[slot];
        }

        internal bool IsEquipedItem(IArmoryItem item)
        {
            if (item is WeaponItem)
            {
                return IsEquipedItem(item as WeaponItem);
            }

            if (item is ArmorItem)
            {
                return IsEquipedItem(item as ArmorItem);
            }
            throw new NotImplementedException("[Inventory] IsEquipedItem");
        }

        public bool IsEquipedItem(WeaponItem item)
        {
            // Checks whether any slot holds this item; an item only counts as equipped if it is in
            // the dictionary.
            return this.equippedWeapons.ContainsValue(item);
        }

        public bool IsEquipedItem(ArmorItem item)
        {
            return this.equippedArmors.ContainsValue(item);
        }

        public void EquipWeapon(WeaponItem item)
        {
            // Null is ignored, so a null replacement from RemoveItem can be passed on directly.
            if (item == null)
                return;

            this.equippedWeapons[item.StuffWeapon.Slot] = item;
            // The id of the item that held the slot before is not removed here; GetJsonData
            // rebuilds the list from the slots.
            equippedWeaponsIds.AddNewOnly(item.StuffId);
        }

        public void EquipArmor(ArmorItem item)
        {
            if (item == null)
                return;

            this.equippedArmors[item.StuffArmor.Slot] = item;
            equippedArmorsIds.AddNewOnly(item.StuffId);
        }
    }
}
