/*
 * Armor catalogue row: DataName attributes map the Type, Set, Rarity and Health columns onto
 * properties. The getters load the prefab and the icon from Resources by Key on every read,
 * without caching.
 */
namespace DalriVex.FlatArmy2.Stuff
{
    using UnityEngine;

    public class StuffArmor : StuffEquip, IDisplayItem
    {
        // Properties for loading csv -> object
        [DataName("Type")]
        public ArmorSlotEnum Slot { get; set; }

        /// <summary>
        /// Pieces sharing this value form a set; ShopItem's special offers look for sets with
        /// exactly three pieces.
        /// </summary>
        [DataName("Set")]
        public string Set { get; set; }

        [DataName("Rarity")]
        public Rarity Rarity { get; set; }

        [DataName("Health")]
        public float MaxHealth { get; set; }

        #region Getters
        public GameObject Prefab
        {
            get
            {
                return Resources.Load<GameObject>("Armors/prefabs/" + Key);
            }
        }

        public Sprite Icon
        {
            get
            {
                return Resources.Load<Sprite>("Textures/ArmorIcons/" + Key);
            }
        }

        public Sprite SlotIcon
        {
            get
            {
                return Helper.GetArmorSlotIcon(Slot);
            }
        }
        #endregion
    }
}
