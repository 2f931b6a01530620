/*
 * Tests the hangar shop and the starter-pack offer against a running hangar, using helpers from
 * HangarUiTest. Each shop test starts in the hangar, builds the shop screen from one tab prefab
 * and one tile prefab, picks a tile by clicking it, and buys by sending BuyShopItem through Main.
 * Results are read back from CharacterData, the Model, event listeners registered beforehand and a
 * freshly loaded save. BuildShop must run before Tiles or Tile, because both read the shared shop
 * field. The offer tests build the special-offer panel and the hangar's offer button instead, and
 * the last test builds the shop as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Interface;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DalriVex.Tests
{
    /// <summary>
    /// The shop, its purchases and the starter-pack offer.
    /// </summary>
    public class HangarShopTests : HangarUiTest
    {
        /// <summary>
        /// Set by BuildShop and read by Tiles, so each test gets the shop it built last.
        /// </summary>
        ShopControl shop;

        /// <summary>
        /// The shop screen with its tab prefab and the tile prefab inside it.
        /// </summary>
        void BuildShop()
        {
            shop = Make<ShopControl>();
            var tab = Make<ShopTabInfo>(shop.transform);
            // The tab gets its named parts, and its scroll rect gets a content and a viewport,
            // before the tile prefab is placed under it.
            Parts(tab, "label", "secondaryCheckmark", "noItems", "scrollRect");
            tab.scrollRect.content = Part<RectTransform>(tab);
            tab.scrollRect.viewport = Part<RectTransform>(tab);
            var tile = Make<ShopListItem>(tab.transform);
            Parts(tile, "outerContainer", "titleContainer", "titleText", "topValueContainer", "topValueText", "topValueBonus",
                "topValueCurrency", "glowe", "mainImage", "saleContainer", "saleText", "botText", "botPrice",
                "botCurrencyContainer", "botCurrencyIcon", "favoriteButton");
            // The shop copies this tile for every item, so the prefab itself stays in the
            // hierarchy with no Content.
            tab.itemPrefab = tile;
            Set(shop, "tabPrefab", tab);
            Set(shop, "tabsRoot", Part<SelectionTarget>(shop));
            // One frame is run after activation so the tabs and tiles exist before a test reads
            // Tiles.
            Activate(shop);
            EngineLoop.RunFrame();
        }

        List<ShopListItem> Tiles
        {
            // Inactive children are included so tiles on tabs that are not shown are found too.
            // The Content filter drops the prefab tile, which never gets an item.
            get { return shop.GetComponentsInChildren<ShopListItem>(true).Where(o => o.Content != null).ToList(); }
        }

        ShopListItem Tile(string key)
        {
            // Single throws if no tile or more than one tile has the key, which fails the test.
            return Tiles.Single(o => o.Content.Key == key);
        }

        /// <summary>
        /// Sets a currency to an exact amount through ChangeCurrency by passing the difference. For
        /// example, with 100 gold a target of 30 changes it by -70.
        /// </summary>
        static void SetCurrency(CurrencyEnum type, int value)
        {
            CharacterData.Instance.ChangeCurrency(type, value - CharacterData.Instance.GetCurrency(type));
        }

        /// <summary>
        /// The listener stays registered for the rest of the test, so it must be added before the
        /// action whose events it should catch.
        /// </summary>
        List<ZEventArgs> Events(string name)
        {
            var sent = new List<ZEventArgs>();
            Model.EventManager.AddEvent(name, a => sent.Add(a));
            return sent;
        }

        /// <summary>
        /// Loads the account from storage rather than using CharacterData.Instance, so the asserts
        /// check what was saved and not only what is in memory.
        /// </summary>
        static CharacterData Saved()
        {
            return new AccountManager().TryToLoadData();
        }

        [Fact]
        public void AnItemBoughtForGoldCostsItsPriceAndGrantsItsContent()
        {
            StartInHangar();
            BuildShop();
            SetCurrency(CurrencyEnum.Gold, 100);
            var tags = CharacterData.Instance.GetCurrency(CurrencyEnum.Tags);
            var rewards = Events("show_reward_window");

            Tile("tags_1000").Click();
            Assert.Equal("tags_1000", Model.Get<ShopItem>(ShopControl.Fields.CurrentItem).Key);
            // The buy button must be enabled for the selected item before the buy event is sent.
            Assert.True(Model.GetBool(ButtonControl.GetEnabledKey(ShopControl.Events.BuyShopItem)));
            Main.Send(ShopControl.Events.BuyShopItem);

            Assert.Equal(90, CharacterData.Instance.GetCurrency(CurrencyEnum.Gold));
            Assert.Equal(tags + 1000, CharacterData.Instance.GetCurrency(CurrencyEnum.Tags));
            var shown = Assert.IsAssignableFrom<IEnumerable<IDisplayItem>>(rewards.Single().Args[0]);
            Assert.Equal(1000, ((CurrencyItem)shown.Single()).Amount);
            Assert.False(Model.GetBool(ShopControl.Fields.ItemWindowState));
            Assert.Equal(tags + 1000, Saved().GetCurrency(CurrencyEnum.Tags));
        }

        [Fact]
        public void PremiumBoughtForGoldStartsItsDays()
        {
            StartInHangar();
            BuildShop();
            SetCurrency(CurrencyEnum.Gold, 64);

            Tile("premium_7").Click();
            Main.Send(ShopControl.Events.BuyShopItem);

            Assert.Equal(14, CharacterData.Instance.GetCurrency(CurrencyEnum.Gold));
            Assert.InRange(Saved().PremiumElapsed, TimeSpan.FromDays(7) - TimeSpan.FromMinutes(1), TimeSpan.FromDays(7));
        }

        [Fact]
        public void WithoutEnoughMoneyNothingIsTakenAndTheItemWaitsForTheNextReward()
        {
            StartInHangar();
            BuildShop();
            SetCurrency(CurrencyEnum.Gold, 5);
            var boxes = MessageBoxes();
            var opened = Events(ShopControl.Events.OpenShopItemWindow);

            var tile = Tile("tags_1000");
            tile.Click();
            Main.Send(ShopControl.Events.BuyShopItem);

            Assert.Equal(5, CharacterData.Instance.GetCurrency(CurrencyEnum.Gold));
            Assert.Equal(MessageBox.Ids.IsNotEnoughGold, boxes.Single().Id);
            Assert.Same(tile, Model.Get(ShopControl.Fields.UnfinishedPurchase));

            // Gold bought elsewhere: the reward window's close opens the item again.
            BuildRewardWindow();
            SetCurrency(CurrencyEnum.Gold, 50);
            // Gold is set to 50 before the reward window is sent. When that window closes, the
            // item window opens a second time, counting the first click. The new buy then takes
            // 10, leaving 40, and clears the unfinished purchase.
            Main.Send("show_reward_window", null, new CurrencyItem(CurrencyEnum.Gold, 45));
            Assert.True(RunUntil(() => opened.Count == 2, 10));
            Main.Send(ShopControl.Events.BuyShopItem);
            Assert.Equal(40, CharacterData.Instance.GetCurrency(CurrencyEnum.Gold));
            Assert.Null(Model.Get(ShopControl.Fields.UnfinishedPurchase));
        }

        [Fact]
        public void ARandomWeaponChestRollsAWeaponOfItsTypeAndRarity()
        {
            StartInHangar();
            BuildShop();
            var tile = Tiles.Single(o => o.Content.TypeItem == RewardItemTypeEnum.Weapon);
            var item = tile.Content;
            SetCurrency(item.Currency, item.Price);
            var weapons = CharacterData.Instance.ArmoryInfo.Weapons.Count;

            tile.Click();
            Main.Send(ShopControl.Events.BuyShopItem);

            Assert.Equal(0, CharacterData.Instance.GetCurrency(item.Currency));
            Assert.Equal(weapons + 1, CharacterData.Instance.ArmoryInfo.Weapons.Count);
            var got = CharacterData.Instance.ArmoryInfo.Weapons.Last().StuffWeapon;
            Assert.Equal(item.Rarity, got.Rarity);
            // The weapon added last must have the chest's rarity, and its damage type must equal
            // the chest's WeaponSubtype.
            Assert.Equal(item.WeaponSubtype, got.DamageType);
        }

        [Fact]
        public void APartsBoxDrawsFourPartsByTheRarityChancesOfEachBox()
        {
            StartInHangar();
            BuildShop();
            var seen = new HashSet<string>();
            for (var i = 0; i < 40; i++)
            {
                SetCurrency(CurrencyEnum.Gold, 30);
                // A new list is made each round. Lists from earlier rounds keep receiving events,
                // but this round's list only gets this round's reward, so Single holds.
                var rewards = Events("show_reward_window");
                Tile("parts_box").Click();
                Main.Send(ShopControl.Events.BuyShopItem);
                var parts = ((IEnumerable<IDisplayItem>)rewards.Single().Args[0]).Cast<InventoryItem>().ToList();
                Assert.Equal(4, parts.Count);
                // BoxGacha.csv: box 1 Common or Uncommon, 2 the same, 3 Uncommon or Rare, 4 the same.
                Assert.NotEqual(Rarity.Rare, parts[0].Rarity);
                Assert.NotEqual(Rarity.Rare, parts[1].Rarity);
                Assert.NotEqual(Rarity.Common, parts[2].Rarity);
                Assert.NotEqual(Rarity.Common, parts[3].Rarity);
                parts.ForEach(p => seen.Add(p.Rarity.ToString()));
            }
            // Across all draws every one of the three rarities must have appeared at least once,
            // so the draws are not fixed to a single rarity.
            Assert.Equal(3, seen.Count);
            Assert.Equal(0, CharacterData.Instance.GetCurrency(CurrencyEnum.Gold));
        }

        [Fact]
        public void ARealMoneyPurchaseThatIsNotPaidGrantsNothingAndFreesTheButton()
        {
            StartInHangar();
            BuildShop();
            var gold = CharacterData.Instance.GetCurrency(CurrencyEnum.Gold);
            var rewards = Events("show_reward_window");

            Tile("gold_100").Click();
            Main.Send(ShopControl.Events.BuyShopItem);
            RunFor(1f);

            Assert.True(Model.GetBool(ButtonControl.GetEnabledKey(ShopControl.Events.BuyShopItem)));
            Assert.Equal(gold, CharacterData.Instance.GetCurrency(CurrencyEnum.Gold));
            Assert.Empty(rewards);
            Assert.True(Model.GetBool(ShopControl.Fields.ItemWindowState));
        }

        [Fact]
        public void EachTabListsItsOffersAndOneItemOfEachRotationGroupAtATime()
        {
            StartInHangar();
            BuildShop();
            var now = DateTime.UtcNow;
            // Whole days since 1 January UTC, used as the rotation slot. For example, 100.5 days
            // gives slot 100, so the weapon tab must show the offer at index 100 % 3 = 1,
            // chest_shotgun_uncommon, and the special tab the chest at 100 % 2 = 0.
            var slot = (int)((now - new DateTime(now.Year, 1, 1)).TotalSeconds / TimeSpan.FromHours(24).TotalSeconds);

            var weapon = Tiles.Where(o => o.Content.Tab == TabEnum.Weapon).Select(o => o.Content.Key).ToList();
            Assert.Equal(new[] { "chest_rifle_common", "chest_shotgun_uncommon", "chest_sniper_rare" }[slot % 3], weapon.Single());
            var special = Tiles.Where(o => o.Content.Tab == TabEnum.Special).Select(o => o.Content.Key).ToList();
            // Level 1: no level-3 offer, no disabled or expired one, no countdown offer not yet opened.
            var expected = new List<string> { "gold_100", "gold_550", "tags_1000", "tags_6000", "premium_7", "parts_box", "tokens_box" };
            expected.Add(new[] { "chest_headgear_common", "chest_body_rare" }[slot % 2]);
            // Both lists are ordered before comparing because only the set of keys matters, not
            // the tile order.
            Assert.Equal(expected.OrderBy(o => o), special.OrderBy(o => o));
            var rotation = StuffHolder.Sales.Single(o => o.Key == special.Single(k => k.StartsWith("chest_")));
            // The special tab's rotating chest must be inside its current 24-hour rotation.
            Assert.InRange(rotation.ElapsedRotationTime, TimeSpan.Zero, TimeSpan.FromHours(24));
        }

        SpecialOfferPanel BuildOffer()
        {
            // The window manager is activated before the offer panel, which is then activated with
            // its header, description and sale parts.
            Activate(Make<HangarWindowManager>());
            var offer = Make<SpecialOfferPanel>();
            Parts(offer, "Header", "Description1", "Description2", "SaleContainer", "SalePercent");
            Activate(offer);
            return offer;
        }

        /// <summary>
        /// The hangar's offer button with its countdown, shown by the timed panel while an offer runs.
        /// </summary>
        static ButtonControl OfferButton()
        {
            var button = Make<ButtonControl>();
            // The button is identified by this data name, and its label text is shared with the
            // SpecialOfferButton added next.
            button.dataName = "special_offer_button";
            button.TextContent = Part<Text>(button);
            var offer = button.gameObject.AddComponent<SpecialOfferButton>();
            Set(offer, "label", Part<Text>(button));
            Activate(button);
            // The timed panel holds the offer button and decides whether it is shown while an
            // offer runs.
            var panel = Make<TimedPanel>();
            Set(panel, "buttonSpecialOffer", offer);
            Activate(panel);
            return button;
        }

        [Fact]
        public void TheStarterPackOpensOnceAndAnUnpaidPurchaseGrantsNothing()
        {
            StartInHangar();
            var offer = BuildOffer();
            var button = OfferButton();
            var gold = CharacterData.Instance.GetCurrency(CurrencyEnum.Gold);
            RunFor(0.2f);

            Assert.Equal("starter_pack", offer.CurrentOffer.Key);
            Assert.Equal(PanelEnum.SpecialOffer, Main.Instance.CurrentPanel);
            Assert.True(CharacterData.Instance.IapsShowTime.ContainsKey("starter_pack"));
            Assert.InRange(offer.CurrentOffer.ElapsedDuration, TimeSpan.FromHours(23.9), TimeSpan.FromHours(24));
            Assert.Equal(offer.CurrentOffer.DisplayPrice, Model.GetString(ButtonControl.GetTextKey(SpecialOfferPanel.ButtonPurchase)));

            // Closed, it is not pushed again; the hangar's button counts down and opens it.
            Main.Instance.PanelSelect(PanelEnum.MainScreen);
            Assert.Equal(PanelEnum.MainScreen, Main.Instance.CurrentPanel);
            RunFor(1.5f);
            Assert.True(button.gameObject.activeSelf);
            // After 1.5 s on the main screen the countdown has started just below 24 hours, so it
            // reads 23:59 and onwards.
            Assert.StartsWith("23:59", button.TextContent.text);
            Click(button.GetComponent<Button>());
            Assert.Equal(PanelEnum.SpecialOffer, Main.Instance.CurrentPanel);

            // The unpaid purchase leaves gold unchanged, enables the purchase button again and
            // keeps the offer panel open.
            Main.Send(SpecialOfferPanel.ButtonPurchase);
            RunFor(1f);

            Assert.True(Model.GetBool(ButtonControl.GetEnabledKey(SpecialOfferPanel.ButtonPurchase)));
            Assert.Equal(gold, CharacterData.Instance.GetCurrency(CurrencyEnum.Gold));
            Assert.Equal(PanelEnum.SpecialOffer, Main.Instance.CurrentPanel);
        }

        [Fact]
        public void TheStarterPackPreviewsAThreePieceSetAndAWeaponKeptForTheCharacter()
        {
            StartInHangar();
            BuildOffer();
            RunFor(1.5f);

            var preview = Model.Get<List<IArmoryItem>>("preview_items_list");
            var sets = preview.OfType<ArmorItem>().Select(o => o.StuffArmor.Set).ToList();
            Assert.Equal(3, sets.Count);
            Assert.Single(preview.OfType<WeaponItem>());
            Assert.Equal(new[] { Saved().SpecialOfferInfo[StuffHolder.Sales.Single(o => o.Key == "starter_pack").Id].ArmoreGroup }, sets.Distinct());
        }

        static void Click(Button button)
        {
            // Calls the button's click handler directly with a left-button pointer event, with no
            // event system or raycast involved.
            button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left });
        }

        [Fact]
        public void AnOfferShowsItsCountdownInTheShopAndIsGoneWhenItRunsOut()
        {
            StartInHangar();
            var offer = BuildOffer();
            var button = OfferButton();
            RunFor(0.2f);
            Main.Instance.PanelSelect(PanelEnum.Shop);
            BuildShop();
            Assert.Contains(Tiles, o => o.Content.Key == "starter_pack");

            // Shown 25 hours ago: its 24 hours are over.
            CharacterData.Instance.IapsShowTime["starter_pack"] = DateTime.UtcNow.AddHours(-25).Ticks;
            RunFor(0.1f);
            Assert.Null(offer.CurrentOffer);
            // Leaving the shop and coming back rebuilds its tiles without the expired offer.
            Main.Instance.PanelSelect(PanelEnum.MainScreen);
            Main.Instance.PanelSelect(PanelEnum.Shop);
            // The old tiles go at the end of the frame.
            EngineLoop.RunFrame();
            Assert.DoesNotContain(Tiles, o => o.Content.Key == "starter_pack");
            // Once the window state is refreshed, the offer no longer asks to be shown and the
            // hangar's offer button is hidden.
            HangarWindowManager.Instance.UpdateWindowState();
            Assert.False(offer.IsNeedShow);
            Assert.False(button.gameObject.activeSelf);
        }
    }
}
