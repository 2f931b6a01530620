using System;
using System.Runtime.Serialization;
using UnityEngine;
using DalriVex.FlatArmy2;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// A stack of first-generation crafting parts: type (weapon or armour part), subtype and rarity.
    /// The amount is saved as a plain int, like AccountInfo's level, so the save does not depend on
    /// secretKey.
    /// </summary>
    [Serializable]
    public class InventoryItem : BaseSaveObject, IRewardItem
    {
        [SaveValue]
        public int ItemType;

        [SaveValue]
        public int ItemSubtype;

        [SaveValue]
        public Rarity Rarity;

        public ProtectedInt Amount;

        public InventoryItem()
        {
            Amount = new ProtectedInt();
        }

        public InventoryItem(Rarity rarity, int itemType, int itemSubtype)
            : this()
        {
            Rarity = rarity;
            ItemType = itemType;
            ItemSubtype = itemSubtype;
        }

        protected InventoryItem(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Amount = new ProtectedInt(GetValue<int>("amount", info, 0));
        }

        public Sprite Icon
        {
            get { return null; }
        }

        /// <summary>
        /// One part of the given rarity and a random subtype; weapon parts are type 0, armour parts
        /// type 1.
        /// </summary>
        public static IRewardItem Generate(Rarity rarity, bool isWeapon)
        {
            return new InventoryItem(rarity, isWeapon ? 0 : 1, UnityEngine.Random.Range(0, 4))
            {
                Amount = 1
            };
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("amount", Amount.Value);
        }
    }
}
