/*
 * Maps armor and weapon items by their slots, with both dictionaries created empty; it holds no
 * logic of its own.
 */
using System.Collections.Generic;

using DalriVex.FlatArmy2.Stuff;
using DalriVex.FlatArmy2.Character.Inventory;

namespace DalriVex.FlatArmy2.Character.Inventory
{
    public class EquipmentInfo
    {
        public EquipmentInfo()
        {
            Armor = new Dictionary<ArmorSlotEnum, ArmorItem>();
            Weapons = new Dictionary<WeaponSlotEnum, WeaponItem>();
        }

        public Dictionary<ArmorSlotEnum, ArmorItem> Armor { get; set; }

        public Dictionary<WeaponSlotEnum, WeaponItem> Weapons { get; set; }
    }
}
