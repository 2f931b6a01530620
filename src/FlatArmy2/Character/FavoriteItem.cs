/*
 * Saves a favorite shop entry by id only; the ShopItem comes from the constructor or is looked up
 * in StuffHolder.Sales on first access and then cached.
 */
using System.Linq;

using DalriVex.Center.SimpleJSON;
using DalriVex.FlatArmy2.Stuff;

using UnityEngine.SocialPlatforms;

namespace DalriVex.FlatArmy2.Character
{
    public class FavoriteItem : BaseSaveObject
    {
        [SaveValue]
        public int Id;

        private ShopItem item;

        public FavoriteItem()
        {
        }

        public FavoriteItem(int id)
        {
            this.Id = id;
        }

        public FavoriteItem(ShopItem shopItem)
        {
            Id = shopItem.Id;
            item = shopItem;
        }

        public ShopItem Item
        {
            get
            {
                // A failed lookup logs an error and returns null, and it is tried again on the
                // next access because nothing was cached.
                if (item == null)
                {
                    item = StuffHolder.Sales.FirstOrDefault(o => o.Id == Id);
                    if (item == null)
                    {
                        UnityEngine.Debug.LogErrorFormat("Shop item {0:d} not found", Id);
                    }
                }
                return item;
            }
        }
    }
}
