/*
 * Tests the hangar's queue of pop-up windows by building a small scene in code: a window manager,
 * the rate prompt, a tutorial overlay assembled from bare game objects, tutorial components wired
 * to that overlay, and linker rects whose keys the tutorial steps point at. Each test starts in
 * the hangar and sets the character's level or tutorial stage. It then activates the pieces,
 * advances simulated time, and taps through the steps with Tap before checking the current panel,
 * model flags and character data. BuildTutorialPanel must run before Tutorial<T> and Tap, because
 * both read the panel and full-screen button fields it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace DalriVex.Tests
{
    /// <summary>
    /// The hangar pop-up queue: rate prompt, tutorials and the starter-pack offer.
    /// </summary>
    public class HangarTutorialTests : HangarUiTest
    {
        /// <summary>
        /// Filled by BuildTutorialPanel and read by Tutorial&lt;T&gt; and Tap; it stays null until
        /// the panel is built.
        /// </summary>
        TutorialUIPanel panel;
        /// <summary>
        /// The tap-anywhere target. Tap clicks it instead of the pointer whenever it is active in
        /// the hierarchy.
        /// </summary>
        Button fullscreen;

        /// <summary>
        /// The tutorial overlay: pointer, blackout, finger, click button and the two girls.
        /// </summary>
        TutorialUIPanel BuildTutorialPanel()
        {
            // Each child is made with Part and handed to the panel field named by the string
            // through Set, so these strings must match the panel's field names exactly.
            panel = Make<TutorialUIPanel>();
            // The pointer carries both an Image and a Button, so Tap can click it when no
            // full-screen step is showing.
            var pointer = Part<RectTransform>(panel).gameObject;
            pointer.AddComponent<Image>();
            pointer.AddComponent<Button>();
            pointer.AddComponent<OrientationFromLinkerKey>();
            Set(panel, "pointer", pointer.AddComponent<ReverseMaskPointer>());
            // This is the name-taking Parts overload, not the inventory-counting Parts(Rarity,
            // int) defined below.
            Parts(panel, "blackOut");
            // The finger gets an Image but no Button. The finger test relies on exactly that
            // combination to tell it apart from the pointer and the full-screen button.
            var finger = Part<RectTransform>(panel).gameObject;
            finger.AddComponent<Image>();
            Set(panel, "finger", finger.AddComponent<OrientationFromLinkerKey>());
            var button = Part<RectTransform>(panel).gameObject;
            fullscreen = button.AddComponent<Button>();
            // The field name "buttonOrentation" is kept as the panel spells it; a corrected
            // spelling would not match.
            Set(panel, "buttonOrentation", button.AddComponent<OrientationFromLinkerKey>());
            // Placed by a step when it needs a tap anywhere.
            button.SetActive(false);
            // Both girls are built the same way: a CanvasGroup, one Text, and two child objects in
            // the order box, then arrow.
            foreach (var side in new[] { "leftGirl", "rightGirl" })
            {
                var girl = Part<BaseUIElementInfo>(panel);
                girl.gameObject.AddComponent<CanvasGroup>();
                girl.Texts = new List<Text> { Part<Text>(girl) };
                girl.gameObj = new List<GameObject> { new GameObject("box"), new GameObject("arrow") };
                Set(panel, side, girl);
            }
            // Activate returns the same panel, so the caller gets the built overlay.
            return Activate(panel);
        }

        /// <summary>
        /// Scene objects the tutorial points at, found by their linker keys.
        /// </summary>
        static void Links(params string[] keys)
        {
            foreach (var key in keys)
            {
                // Each key gets its own object with a RectTransform. The finger test later finds
                // that transform in the model under LinkerRect.GetDataName(key).
                var link = Make<LinkerRect>();
                link.gameObject.AddComponent<RectTransform>();
                Set(link, "key", key);
                Activate(link);
            }
        }

        /// <summary>
        /// Creates a tutorial of type T, gives it the shared panel through its uiPanel field, and
        /// activates it. Without BuildTutorialPanel first, the field would be set to null.
        /// </summary>
        T Tutorial<T>() where T : Component
        {
            var tutorial = Make<T>();
            Set(tutorial, "uiPanel", panel);
            return Activate(tutorial);
        }

        /// <summary>
        /// The player taps the highlighted object or, for a full-screen step, anywhere.
        /// </summary>
        void Tap()
        {
            // The overlay's fades and moves come first.
            RunFor(1f);
            // With the full-screen button inactive, the Button on the first ReverseMaskPointer is
            // clicked instead. First throws if the panel has no pointer.
            var target = fullscreen.gameObject.activeInHierarchy ? fullscreen
                : panel.GetComponentsInChildren<ReverseMaskPointer>().First().GetComponent<Button>();
            // The left-button click goes straight to the button, with no event system or raycast
            // involved.
            target.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
        }

        /// <summary>
        /// Counts inventory items of one rarity and subtype. The first test uses it to check the
        /// craft tutorial's reward of one rare part of each subtype 0 to 3.
        /// </summary>
        static int Parts(Rarity rarity, int subtype)
        {
            return CharacterData.Instance.GetInventoryItemsAmount(new InventoryItem { Rarity = rarity, ItemSubtype = subtype });
        }

        /// <summary>
        /// Level 4 makes the rate prompt due and the Craft stage makes the craft tutorial due.
        /// After 0.2 s only the rate prompt is up, and the main screen is still current.
        /// </summary>
        [Fact]
        public void TheQueueOpensTheRatePromptThenTheCraftTutorialThenTheOffer()
        {
            StartInHangar();
            CharacterData.Instance.Info.Level = 4;
            CharacterData.Instance.TutorialStage = (int)TutorStatesEnum.Craft;
            Activate(Make<HangarWindowManager>());
            Activate(Make<RateUsWindow>());
            BuildTutorialPanel();
            Tutorial<TutorialCraft>();
            var offer = Make<SpecialOfferPanel>();
            // The offer's named child parts are created before it is activated.
            Parts(offer, "Header", "Description1", "Description2", "SaleContainer", "SalePercent");
            Activate(offer);
            Links("back", "craft", "do_craft");
            RunFor(0.2f);

            Assert.True(Model.GetBool(RateUsWindow.Fields.RateWindowState));
            // Every window was checked: the craft tutorial gave one rare part of each kind.
            Assert.Equal(new[] { 1, 1, 1, 1 }, Enumerable.Range(0, 4).Select(i => Parts(Rarity.Rare, i)));
            Assert.Equal(PanelEnum.MainScreen, Main.Instance.CurrentPanel);

            // Answering "later" closes the prompt, and the queue moves on to the craft tutorial,
            // which makes the back button glow.
            Main.Send(RateUsWindow.Events.ButtonResponseLater);
            Assert.False(Model.GetBool(RateUsWindow.Fields.RateWindowState));
            Assert.True(panel.gameObject.activeSelf);
            Assert.True(Model.GetBool(ButtonControl.GetGlowKey("back")));

            // The first two taps reach the craft panel, where do_craft glows; the third tap
            // completes the craft step.
            Tap();
            Tap();
            Assert.Equal(PanelEnum.Craft, Main.Instance.CurrentPanel);
            Assert.True(Model.GetBool(ButtonControl.GetGlowKey("do_craft")));
            Tap();

            // Finishing moves the stage on to Tokens and hides the overlay. The queue then opens
            // the special offer on the starter pack.
            Assert.Equal((int)TutorStatesEnum.Tokens, CharacterData.Instance.TutorialStage);
            Assert.False(panel.gameObject.activeSelf);
            Assert.Equal(PanelEnum.SpecialOffer, Main.Instance.CurrentPanel);
            Assert.Equal("starter_pack", offer.CurrentOffer.Key);
        }

        /// <summary>
        /// The missions tutorial runs from the glowing battle button through the mission modes to
        /// play, and ends outside the hangar.
        /// </summary>
        [Fact]
        public void TheMissionsTutorialEndsInAnOfflineBattleOnTheCityMap()
        {
            StartInHangar();
            CharacterData.Instance.TutorialStage = (int)TutorStatesEnum.MissionSelect;
            Activate(Make<HangarWindowManager>());
            BuildTutorialPanel();
            Tutorial<TutorialMissions>();
            Links("back", "battle", "Online", "Friends", "Offline", "play", "fullscreen");
            RunFor(0.2f);
            Assert.True(Model.GetBool(ButtonControl.GetGlowKey("battle")));

            Tap();
            Assert.Equal(PanelEnum.Missions, Main.Instance.CurrentPanel);
            // The missions panel opens with Online preselected under the model key
            // "selected_online_status"; the next tap switches it to Friends.
            Assert.Equal(CombatModeEnum.Online, Model.Get<CombatModeEnum>("selected_online_status"));
            Tap();
            Assert.Equal(CombatModeEnum.Friends, Model.Get<CombatModeEnum>("selected_online_status"));
            Tap();
            Tap();
            // After four taps the game is still in HangarState; only the fifth tap leaves it.
            Assert.Equal("HangarState", StateName);
            Tap();

            // The stage advances by exactly one. The asserts pin level 2 with one free skill
            // point, the "u4_city" map selected, and offline mode on.
            Assert.Equal((int)TutorStatesEnum.MissionSelect + 1, CharacterData.Instance.TutorialStage);
            Assert.Equal(2, (int)CharacterData.Instance.Info.Level);
            Assert.Equal(1, CharacterData.Instance.FreeSkillPoint);
            Assert.Equal("u4_city", Model.Get<Map>("current_selected_map").Key);
            Assert.NotEqual("HangarState", StateName);
            Assert.True(Main.Instance.IsOfflineMode);
        }

        [Fact]
        public void AFingerSentToAKeyNotYetLinkedFollowsItOnceLinked()
        {
            StartInHangar();
            BuildTutorialPanel();

            // The finger is sent to "back" before any linker rect has that key; the link is
            // created and moved only afterwards.
            panel.FingerMoveToObject("back", 0);
            Links("back");
            var target = Model.Get<RectTransform>(LinkerRect.GetDataName("back"));
            target.position = new Vector3(10, 20, 0);
            // 0.1 s of updates is enough for the finger to reach the link's new position.
            RunFor(0.1f);

            // The finger is the only OrientationFromLinkerKey with an Image and no Button; the
            // pointer has both, and the full-screen button has no Image.
            var finger = panel.GetComponentsInChildren<OrientationFromLinkerKey>().Single(o => o.GetComponent<Image>() != null && o.GetComponent<Button>() == null);
            Assert.Equal(target.position, finger.transform.position);
        }

        [Fact]
        public void TheRatePromptWaitsForLevelFourAndADayAfterLaterAndYesEndsIt()
        {
            StartInHangar();
            var manager = Activate(Make<HangarWindowManager>());
            var rate = Activate(Make<RateUsWindow>());
            RunFor(0.2f);
            // At the starting level the prompt is not needed.
            Assert.False(rate.IsNeedShow);

            CharacterData.Instance.Info.Level = 4;
            // UpdateWindowState re-runs the checks after the level change, without waiting for
            // time to pass.
            manager.UpdateWindowState();
            Assert.True(Model.GetBool(RateUsWindow.Fields.RateWindowState));
            // "Later" stores a time under RateGamelater; the lines below overwrite it to control
            // how long ago it was.
            Main.Send(RateUsWindow.Events.ButtonResponseLater);
            Assert.False(rate.IsNeedShow);

            // At 23 hours since "later" the prompt is still held back; at 25 hours it shows again,
            // so the wait lies between those two values.
            PlayerPrefs.SetString(RateUsWindow.Fields.RateGamelater, DateTime.UtcNow.AddHours(-23).ToString());
            manager.UpdateWindowState();
            Assert.False(rate.IsNeedShow);
            PlayerPrefs.SetString(RateUsWindow.Fields.RateGamelater, DateTime.UtcNow.AddHours(-25).ToString());
            manager.UpdateWindowState();
            Assert.True(Model.GetBool(RateUsWindow.Fields.RateWindowState));

            // "Yes" opens Main.MarketLink. After that, even a "later" time 25 hours old no longer
            // brings the prompt back.
            Main.Send(RateUsWindow.Events.ButtonResponseYes);
            Assert.Equal(Main.MarketLink, Application.LastOpenedUrl);
            PlayerPrefs.SetString(RateUsWindow.Fields.RateGamelater, DateTime.UtcNow.AddHours(-25).ToString());
            manager.UpdateWindowState();
            Assert.False(rate.IsNeedShow);
            Assert.False(Model.GetBool(RateUsWindow.Fields.RateWindowState));
        }

        [Fact]
        public void TheTokenTutorialShowsOnlyWithAFittingTokenAndIsSkippedWhenOneIsFitted()
        {
            StartInHangar();
            CharacterData.Instance.TutorialStage = (int)TutorStatesEnum.Tokens;
            var manager = Activate(Make<HangarWindowManager>());
            BuildTutorialPanel();
            var tutorial = (IHangarWindow)Tutorial<TutorialToken>();
            RunFor(0.2f);
            // With no fitting token in the inventory, the token tutorial is not needed.
            Assert.False(tutorial.IsNeedShow);

            // Uses the first weapon that accepts any token and puts one of its tokens into the
            // inventory; First throws if no weapon takes tokens.
            var weapon = CharacterData.Instance.ArmoryInfo.Weapons.First(o => o.AvailableToken.Any());
            var token = weapon.AvailableToken.First();
            CharacterData.Instance.ChangeInventoryTokenAmount(new TokenInventoryItem(token.Id, 1));
            // Check re-evaluates on demand; it makes the tutorial needed but leaves the stage at
            // Tokens.
            tutorial.Check();
            Assert.True(tutorial.IsNeedShow);
            Assert.Equal((int)TutorStatesEnum.Tokens, CharacterData.Instance.TutorialStage);

            // A player who has fitted a token already knows the feature.
            var other = Tutorial<TutorialToken>();
            // With the token fitted on the weapon, a fresh tutorial's Check moves the stage on by
            // one instead of showing.
            weapon.ActiveTokens.Add(token.Id);
            ((IHangarWindow)other).Check();
            Assert.Equal((int)TutorStatesEnum.Tokens + 1, CharacterData.Instance.TutorialStage);
        }

        /// <summary>
        /// With a token that the knife takes and the equipped gun does not, the tutorial leads to
        /// the knife's token window.
        /// </summary>
        [Fact]
        public void TheTokenTutorialLeadsToAWeaponThatTakesTheToken()
        {
            StartInHangar();
            CharacterData.Instance.TutorialStage = (int)TutorStatesEnum.Tokens;
            Activate(Make<HangarWindowManager>());
            BuildTutorialPanel();
            Links("back", "armory", "weapon_param_window_token", "armory_token_button_click");
            var armory = CharacterData.Instance.ArmoryInfo;
            // Picks a token that the equipped melee weapon accepts and the equipped primary does
            // not; First throws if there is none.
            var token = armory.GetEquippedWeapon(WeaponSlotEnum.Melee).AvailableToken.First(o => !armory.GetEquippedWeapon(WeaponSlotEnum.Primary).AvailableToken.Contains(o));
            CharacterData.Instance.ChangeInventoryTokenAmount(new TokenInventoryItem(token.Id, 1));
            var shown = new List<WeaponItem>();
            // Every weapon sent with "update_weapon_info" is recorded. After two taps exactly one
            // has been shown, and it must accept the token.
            Model.EventManager.AddEvent("update_weapon_info", o => shown.Add((WeaponItem)o.Args[0]));
            Tutorial<TutorialToken>();
            RunFor(0.2f);
            Tap();
            Tap();
            Assert.Contains(token, shown.Single().AvailableToken);
        }
    }
}
