/*
 * Saved state of one rotating shop offer; setting Item also writes its Id into the saved SaleId,
 * while the ShopItem object itself is not saved.
 */
using DalriVex.FlatArmy2.Stuff;
using System;
namespace DalriVex.FlatArmy2.Character
{
    public class ShopRotationInfo : BaseSaveObject
    {
        [SaveValue]
        public DateTime EndTime;
        [SaveValue]
        public int SaleId;

        [SaveValue]
        public bool Puchased;

        ShopItem item;
        public ShopItem Item
        {
            get
            {
                return this.item;
            }

            set
            {
                this.item = value;
                this.SaleId = value.Id;
            }
        }
    }
}
