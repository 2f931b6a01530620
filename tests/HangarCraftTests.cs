/*
 * Gives the character parts and tags directly through CharacterData, builds a CraftControl with
 * its card prefabs, and sends the tab and craft events through Main. The assertions read the craft
 * button's enabled flag and price text, the remaining tags and parts, the new armory entry and the
 * reward event. One test also reloads the saved account to confirm that the spend was stored.
 */
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DalriVex.Tests
{
    /// <summary>
    /// Crafting a weapon or an armour piece from parts and tags.
    /// </summary>
    public class HangarCraftTests : HangarUiTest
    {
        CraftControl craft;

        /// <summary>
        /// CraftControl needs both card prefabs, three icon slots for each kind and its named parts
        /// before activation. One frame then lets it start as it would in a scene.
        /// </summary>
        void BuildCraft()
        {
            craft = Make<CraftControl>();
            var card = Part<CraftListCard>(craft);
            Parts(card, "background", "checkmarkBackground", "tintBackground", "iconImage", "text", "toggle");
            craft.cardPrefab = card.gameObject;
            var part = Part<CraftPartCard>(craft);
            Parts(part, "icon", "text");
            craft.partCardPrefab = part.gameObject;
            craft.weaponIcons = new Sprite[3];
            craft.armorIcons = new Sprite[3];
            Parts(craft, "blueprintImage", "craftButtonText", "Fader");
            Activate(craft);
            EngineLoop.RunFrame();
        }

        static void GiveParts(Rarity rarity, params int[] amounts)
        {
            // Subtype i receives amounts[i], so the arguments list the part counts by subtype from
            // 0 upward.
            for (var i = 0; i < amounts.Length; i++)
                CharacterData.Instance.ChangeInventoryItemsAmount(new InventoryItem { Rarity = rarity, ItemSubtype = i, Amount = amounts[i] });
        }

        static int Parts(Rarity rarity, int subtype)
        {
            // The rarity and subtype identify the item; the result is the amount the character
            // holds.
            return CharacterData.Instance.GetInventoryItemsAmount(new InventoryItem { Rarity = rarity, ItemSubtype = subtype });
        }

        static void SetTags(int value)
        {
            // ChangeCurrency takes a change rather than a total, so the difference sets the tags
            // to exactly value; with 100 held, SetTags(600) adds 500.
            CharacterData.Instance.ChangeCurrency(CurrencyEnum.Tags, value - CharacterData.Instance.GetCurrency(CurrencyEnum.Tags));
        }

        bool CraftEnabled
        {
            get { return Model.GetBool(ButtonControl.GetEnabledKey(CraftControl.CraftButton)); }
        }

        [Fact]
        public void AWeaponIsCraftedFromFourKindsOfPartsAndTags()
        {
            StartInHangar();
            // Subtypes 0 to 2 get 5 each and subtype 3 gets 6, so one craft leaves exactly one
            // part, of the last kind.
            GiveParts(Rarity.Common, 5, 5, 5, 6);
            SetTags(600);
            BuildCraft();
            var weapons = CharacterData.Instance.ArmoryInfo.Weapons.Count;
            var rewards = new List<ZEventArgs>();
            Model.EventManager.AddEvent("show_reward_window", a => rewards.Add(a));

            // True selects the weapon list for this rarity; false selects armour, as the price
            // test shows.
            Main.Send(CraftControl.SelectItemTab, null, Rarity.Common, true);
            Assert.True(CraftEnabled);
            Assert.Equal("500", craft.craftButtonText.text);
            Main.Send(CraftControl.CraftButton);

            // 600 tags minus the 500 price leaves 100, and 5 of each part are used up.
            Assert.Equal(100, CharacterData.Instance.GetCurrency(CurrencyEnum.Tags));
            Assert.Equal(new[] { 0, 0, 0, 1 }, Enumerable.Range(0, 4).Select(i => Parts(Rarity.Common, i)));
            Assert.Equal(weapons + 1, CharacterData.Instance.ArmoryInfo.Weapons.Count);
            var made = CharacterData.Instance.ArmoryInfo.Weapons.Last();
            Assert.Equal(Rarity.Common, made.Rarity);
            Assert.Same(made, rewards.Single().Args[0]);
            // With three kinds of part used up, the button turns off after crafting.
            Assert.False(CraftEnabled);
            // A fresh AccountManager reads the stored account, which shows the spend was saved and
            // not only held in memory.
            Assert.Equal(100, new AccountManager().TryToLoadData().GetCurrency(CurrencyEnum.Tags));
        }

        [Fact]
        public void PriceAndPartCountFollowTheLevelTableAndArmourTakesItsPriceFromTheStats()
        {
            StartInHangar();
            CharacterData.Instance.Info.Level = 3;
            GiveParts(Rarity.Uncommon, 10, 10, 10, 9);
            SetTags(5000);
            BuildCraft();

            // Craft.csv level 3: uncommon costs 2100 tags and 10 of each part.
            Main.Send(CraftControl.SelectItemTab, null, Rarity.Uncommon, true);
            Assert.Equal("2100", craft.craftButtonText.text);
            // Nine of the fourth kind is below the 10 needed, so the button is off and pressing it
            // spends nothing.
            Assert.False(CraftEnabled);
            Main.Send(CraftControl.CraftButton);
            Assert.Equal(5000, CharacterData.Instance.GetCurrency(CurrencyEnum.Tags));

            GiveParts(Rarity.Uncommon, 0, 0, 0, 1);
            // Parts given after the tab was chosen are only counted once the craft list is
            // rebuilt.
            Main.Send("rebuild_craft");
            Assert.True(CraftEnabled);
            // Base_stats Craft/armor_uncommon_cost.
            Main.Send(CraftControl.SelectItemTab, null, Rarity.Uncommon, false);
            Assert.Equal("1500", craft.craftButtonText.text);
            var armors = CharacterData.Instance.ArmoryInfo.Armors.Count;
            Main.Send(CraftControl.CraftButton);
            // 5000 tags minus the 1500 armour price leaves 3500.
            Assert.Equal(3500, CharacterData.Instance.GetCurrency(CurrencyEnum.Tags));
            Assert.Equal(armors + 1, CharacterData.Instance.ArmoryInfo.Armors.Count);
            Assert.Equal(Rarity.Uncommon, CharacterData.Instance.ArmoryInfo.Armors.Last().Rarity);
        }

        [Fact]
        public void WithoutTheTagsNothingIsSpentAndThePlayerIsTold()
        {
            StartInHangar();
            GiveParts(Rarity.Rare, 15, 15, 15, 15);
            // The parts are enough but the tags fall short of the rare price, so the button is on
            // and only the tags check can refuse.
            SetTags(3799);
            BuildCraft();
            var boxes = MessageBoxes();

            Main.Send(CraftControl.SelectItemTab, null, Rarity.Rare, true);
            Assert.True(CraftEnabled);
            Main.Send(CraftControl.CraftButton);

            Assert.Equal("isnt_enough_tags", boxes.Single().Id);
            // Neither tags nor parts are taken when the craft is refused.
            Assert.Equal(3799, CharacterData.Instance.GetCurrency(CurrencyEnum.Tags));
            Assert.Equal(15, Parts(Rarity.Rare, 0));
            // The craft menu button blinks while something can be crafted.
            Assert.True(Model.GetBool(ButtonControl.GetBlinkKey("craft")));
        }
    }
}
