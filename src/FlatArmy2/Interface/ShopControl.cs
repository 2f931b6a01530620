/*
 * Drives the shop screen through the model and named events. Start builds one tab object per
 * TabEnum value except None, using a ShopSpecialTab for Special. It also binds the four Events
 * names and the "panel" field, fills the tabs and selects the first. Each time the panel becomes
 * Shop, every tab drops its old items and is refilled from ItemsOf. Opening a tile stores it as
 * currentItem, and OnBuy works only on that stored tile. Currency purchases are settled here,
 * while real-money ones are handed to IapManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FSM;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;

namespace DalriVex.FlatArmy2.Interface
{
    /// <summary>
    /// The shop screen: one tab per TabEnum filled from StuffHolder.Sales, the item window opened
    /// by a tile, and the purchase for gold, tags or real money.
    /// </summary>
    public class ShopControl : BaseBindableBehaviour
    {
        /// <summary>
        /// Names bound in Start. SelectShopTab expects a TabEnum as its first argument, and
        /// OpenShopItemWindow has its first argument read as a ShopListItem.
        /// </summary>
        public static class Events
        {
            public const string OpenShopItemWindow = "open_shop_item_window";
            public const string CloseShopItemWindow = "close_shop_item_window";
            public const string BuyShopItem = "buy_shop_item";
            public const string SelectShopTab = "select_shop_tab";
        }

        /// <summary>
        /// Model keys written here. UnfinishedPurchase holds the tile whose buy failed for lack of
        /// money, and every completed buy clears it.
        /// </summary>
        public static class Fields
        {
            public const string ItemWindowState = "shop_item_window_state";
            public const string CurrentItem = "shop_item_current";
            public const string UnfinishedPurchase = "unfinished_purchase";
        }

        [SerializeField]
        private ShopTabInfo tabPrefab;

        [SerializeField]
        private SelectionTarget tabsRoot;

        /// <summary>
        /// One entry per TabEnum value except None, in the order Helper.GetEnumValues gives them.
        /// </summary>
        private readonly List<ShopTab> tabs = new List<ShopTab>();

        /// <summary>
        /// Tile of the open item window, null while the window is closed; OnBuy reads only this.
        /// </summary>
        private ShopListItem currentItem;

        private void Start()
        {
            tabPrefab.gameObject.SetActive(false);
            tabPrefab.itemPrefab.gameObject.SetActive(false);
            foreach (var type in Helper.GetEnumValues<TabEnum>().Where(o => o != TabEnum.None))
            {
                var tab = type == TabEnum.Special
                    ? new ShopSpecialTab(tabPrefab, type, tabsRoot)
                    : new ShopTab(tabPrefab, type, tabsRoot);
                tabs.Add(tab);
            }

            BindEvent(Events.OpenShopItemWindow, OnOpenItem);
            BindEvent(Events.CloseShopItemWindow, OnCloseItem);
            BindEvent(Events.BuyShopItem, OnBuy);
            BindEvent(Events.SelectShopTab, OnSelectTab);
            BindChangeField("panel", OnPanelChanged);

            Refresh();
            // First() throws if TabEnum has no value besides None.
            SelectTab(tabs.First().Type);
        }

        /// <summary>
        /// What a tab lists now: offers shown in the shop, and the offers of rotation groups whose
        /// turn it is.
        /// </summary>
        public static IEnumerable<ShopItem> ItemsOf(TabEnum tab)
        {
            // One UtcNow is used for every offer, so all are judged at the same instant. The owned
            // weapon and armor ids are collected once and passed to each check.
            var now = DateTime.UtcNow;
            var weaponIds = CharacterData.Instance.ArmoryInfo.Weapons.Select(w => w.StuffId).ToList();
            var armorIds = CharacterData.Instance.ArmoryInfo.Armors.Select(a => a.StuffId).ToList();
            // An offer on this tab is listed when DisplayInShop allows it. Otherwise it is listed
            // only if all of these hold: its rotation group is above 0 and is not
            // ROTATIONSWEAPONGROUP, it is enabled, it is in its rotation turn now, and it can be
            // purchased. For example, an offer with RotationGroup 0 and DisplayInShop false is
            // never listed. The Where is lazy, but it uses the time and ids taken at the call.
            return StuffHolder.Sales.Where(o => o.Tab == tab && (o.DisplayInShop(now, weaponIds, armorIds) ||
                (o.RotationGroup > 0 && o.RotationGroup != StuffHolder.ROTATIONSWEAPONGROUP && o.Enabled &&
                 o.IsInRotationNow() && o.CanPurchase(now, weaponIds, armorIds))));
        }

        /// <summary>
        /// A real-money purchase: the callback gets true once it is paid and its content granted.
        /// </summary>
        public static void PurchaseIap(ShopItem item, Action<bool> callback)
        {
            IapManager.Buy(item, callback);
        }

        /// <summary>
        /// Refills on every switch to the Shop panel, so offers that depend on time or owned gear
        /// are current on each visit.
        /// </summary>
        private void OnPanelChanged()
        {
            if (Main.Instance.CurrentPanel == PanelEnum.Shop)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            foreach (var tab in tabs)
            {
                // ToList copies the contents before RemoveItems runs, so tab.Items is not read
                // while it is being changed.
                tab.RemoveItems(tab.Items.Select(o => o.Content).ToList());
                tab.AddItems(ItemsOf(tab.Type).ToList());
            }
        }

        private void OnSelectTab(ZEventArgs args)
        {
            SelectTab((TabEnum)args.Args[0]);
        }

        private void SelectTab(TabEnum type)
        {
            // Every tab is told whether it is the chosen one, so the previous selection is turned
            // off in the same pass. A type with no tab leaves all tabs unselected.
            tabs.ForEach(o => o.OnTabSelected(o.Type == type));
        }

        private void OnOpenItem(ZEventArgs args)
        {
            currentItem = args.Args[0] as ShopListItem;
            var item = currentItem.Content;
            Model.Set(Fields.CurrentItem, item);
            Model.Set(ButtonControl.GetTextKey(Events.BuyShopItem), item.DisplayPrice);
            // The buy button is enabled only when both the tile's CanPurchase and the offer's
            // CanPurchase() are true.
            Model.Set(ButtonControl.GetEnabledKey(Events.BuyShopItem), currentItem.CanPurchase && item.CanPurchase());
            // Set last, so the item, price and button fields are already in the model when the
            // window state turns true.
            Model.Set(Fields.ItemWindowState, true);
        }

        private void OnCloseItem()
        {
            // After this, a buy event does nothing until another tile is opened.
            currentItem = null;
            Model.Set(Fields.ItemWindowState, false);
            Model.Set(Fields.CurrentItem, null);
        }

        private void OnBuy()
        {
            // The offer's CanPurchase is checked again at buy time, since it may have changed
            // after the window opened.
            if (currentItem == null || !currentItem.Content.CanPurchase())
            {
                return;
            }

            var tile = currentItem;
            var item = tile.Content;
            if (item.Currency == CurrencyEnum.Real)
            {
                // Disabled until the store answers, so the purchase is not started twice.
                Model.Set(ButtonControl.GetEnabledKey(Events.BuyShopItem), false);
                // On failure the window stays open and the button is enabled again, so the buy can
                // be retried. On success the unfinished mark is cleared and the window closes.
                PurchaseIap(item, success =>
                {
                    Model.Set(ButtonControl.GetEnabledKey(Events.BuyShopItem), true);
                    if (success)
                    {
                        Model.Set(Fields.UnfinishedPurchase, null);
                        OnCloseItem();
                    }
                });
                return;
            }

            if (!item.IsEnoughMoney())
            {
                // Kept so that the item opens again once the reward window of a currency purchase
                // closes.
                Model.Set(Fields.UnfinishedPurchase, tile);
                // Gold offers get the not-enough-gold message; any other non-real currency that
                // reaches this line gets the tags one.
                var id = item.Currency == CurrencyEnum.Gold ? MessageBox.Ids.IsNotEnoughGold : MessageBox.Ids.IsNotEnoughTags;
                Main.Send("messagebox_show", this, MessageContent.GetWindow(id, L._(id), "ok"));
                return;
            }

            // The price is taken as a negative change, so a 300 gold offer calls
            // ChangeCurrency(Gold, -300).
            CharacterData.Instance.ChangeCurrency(item.Currency, -item.Price);
            // Each IRandomItem entry is replaced by its RandomItem, and the chest rewards are
            // appended. ToList evaluates this once, so the items granted are the same objects
            // passed to the reward window.
            var rewards = item.Content
                .Select(o => o is IRandomItem ? (o as IRandomItem).RandomItem : o)
                .Concat(item.CreateChestReward())
                .ToList();
            rewards.ForEach(CharacterDataLayer.AddRewardItem);

            Model.Set(Fields.UnfinishedPurchase, null);
            OnCloseItem();
            Main.Send("show_reward_window", this, rewards, true);
            CharacterDataLayer.Manager.NeedSave(true);
            CharacterDataLayer.UpdateInterface();
        }
    }
}
