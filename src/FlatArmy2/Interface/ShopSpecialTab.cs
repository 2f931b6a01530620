/*
 * Orders its list items by each ShopItem's RotationGroup instead of the base comparer. OrderBy is
 * stable, so items in the same group keep their previous relative order.
 */
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2.Interface
{
    public class ShopSpecialTab : ShopTab
    {
        private List<PurchaseType> tabGroups;

        public ShopSpecialTab(ShopTabInfo tabPrefab, TabEnum type, SelectionTarget parent)
            : base(tabPrefab, type, parent)
        {
        }

        protected override void SortItems()
        {
            items = items.OrderBy(o => o.Content.RotationGroup).ToList();
        }
    }
}
