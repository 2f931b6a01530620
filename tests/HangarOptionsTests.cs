/*
 * Builds the options, selector, slider and report panels by hand in the hangar and drives them
 * through Main events, button clicks and a virtual gamepad. Results are read from the shared
 * Model, the Options statics, SGPlayerPrefs, the active scene and the events the backend records.
 * The mission test also plays offline matches to check that the game type and map chosen on the
 * selectors reach the room.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.Center;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Interface;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using Facebook.Unity;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace DalriVex.Tests
{
    /// <summary>
    /// Options, the bug report, the policy texts and the legacy account notice.
    /// </summary>
    public class HangarOptionsTests : HangarUiTest
    {

        /// <summary>
        /// Filled by BuildOptions and checked at the end of the language test, where the scene
        /// reload has destroyed it.
        /// </summary>
        OptionsControl options;

        /// <summary>
        /// The options panel: the language button prefab, one tab toggle, and the selection tree of
        /// the main tab (six rows: header, stickers, music, effects, blood, links) and the
        /// interface tab.
        /// </summary>
        void BuildOptions()
        {
            options = Make<OptionsControl>();
            // The language button prefab needs an icon child with an Image, a text part and a
            // SelectionTarget so the gamepad can reach it.
            var locale = Make<ButtonControl>(options.transform);
            var icon = new GameObject("icon");
            icon.transform.SetParent(locale.transform);
            icon.AddComponent<Image>();
            locale.TextContent = Part<Text>(locale);
            locale.gameObject.AddComponent<SelectionTarget>();
            Set(options, "localePrefab", locale);
            // Two languages give two locale buttons keyed by language name, as the key
            // locale_Russian read in the language test shows.
            Set(options, "LocalItems", new List<OptionsControl.LocaleItem>
            {
                new OptionsControl.LocaleItem { Language = Options.LanguageEnum.English },
                new OptionsControl.LocaleItem { Language = Options.LanguageEnum.Russian },
            });
            Set(options, "tabs", new List<Toggle> { Part<Toggle>(options) });
            var root = Part<SelectionTarget>(options);
            // The first tab gets six rows and the second none. Each tab is a SelectionTarget with
            // a TabInfo under the root, so the gamepad steps down through the main tab's rows.
            foreach (var rows in new[] { 6, 0 })
            {
                var tab = Part<SelectionTarget>(root);
                tab.gameObject.AddComponent<TabInfo>();
                root.Childs.Add(tab);
                for (var i = 0; i < rows; i++)
                    tab.Childs.Add(Part<SelectionTarget>(tab));
            }
            Set(options, "selectionRoot", root);
            Activate(options);
            EngineLoop.RunFrame();
        }

        static ListItemSelector Selector(string dataName)
        {
            var selector = Make<ListItemSelector>();
            selector.dataName = dataName;
            // Each selector needs its value text and arrow buttons; its dataName picks the Model
            // list of values it shows.
            Parts(selector, "valueText", "leftButton", "rightButton");
            Activate(selector);
            EngineLoop.RunFrame();
            return selector;
        }

        static void Press(InputDevice pad, Vector2 direction)
        {
            // Holding the direction for 0.05 s and then releasing it for 0.05 s makes one press,
            // so each call moves one step.
            pad.DPad.SetVector(direction);
            RunFor(0.05f);
            pad.DPad.SetVector(Vector2.zero);
            RunFor(0.05f);
        }

        [Fact]
        public void TheLanguageChangesAfterTheQuestionAndTheHangarReloads()
        {
            StartInHangar();
            BuildOptions();
            var boxes = MessageBoxes();
            // PanelSelect opens the options directly rather than through a button event.
            Main.Instance.PanelSelect(PanelEnum.Options);

            Assert.Equal("Russian", Model.GetString(ButtonControl.GetTextKey("locale_Russian")));
            Main.Send("locale_Russian");
            Assert.Equal(MessageBox.Ids.ChangeLanguage, boxes.Single().Id);
            // Button 1 declines, so the strings stay in English.
            Main.Send("messagebox_closed", null, MessageBox.Ids.ChangeLanguage, 1, null);
            Assert.Equal("LOADING", L._("loading"));

            // Button 0 accepts: the Russian strings load, the choice is stored as the enum's int,
            // and the hangar scene reloads on the next frame.
            Main.Send("messagebox_closed", null, MessageBox.Ids.ChangeLanguage, 0, null);
            Assert.Equal("ЗАГРУЗКА", L._("loading"));
            Assert.Equal((int)Options.LanguageEnum.Russian, SGPlayerPrefs.GetInt("Language", 0));
            Assert.Equal(PanelEnum.MainScreen, Main.Instance.CurrentPanel);
            EngineLoop.RunFrame();
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            // Unity's Object converts to false once destroyed, so this shows the options panel
            // went with the old scene.
            Assert.False(options);
        }

        [Fact]
        public void StickersSoundAndBloodAreSetFromTheSelectorAndTheGamepad()
        {
            StartInHangar();
            var selector = Selector("sticks_type_selector");
            BuildOptions();
            Main.Instance.PanelSelect(PanelEnum.Options);
            // Dynamic floating is the starting choice.
            Assert.Equal(StickerTypeEnum.DynamicFloating, Options.StickersType);

            selector.leftButton.onClick.Invoke();
            Assert.Equal(StickerTypeEnum.Static, Options.StickersType);
            Assert.Equal((int)StickerTypeEnum.Static, SGPlayerPrefs.GetInt("options_StickersType", -1));
            // Static is at the start of the list, so the left arrow turns off.
            Assert.False(selector.leftButton.interactable);

            var pad = new InputDevice("XBox Controller");
            InputManager.AttachDevice(pad);
            // Each down press moves one row: stickers, then music, effects and blood. Left or
            // right on a row changes only that row's option, as the left press turning effects off
            // shows.
            Press(pad, Vector2.down);
            Press(pad, Vector2.right);
            Assert.Equal(StickerTypeEnum.DynamicFloating, Options.StickersType);
            Press(pad, Vector2.down);
            Press(pad, Vector2.right);
            Assert.False(Options.SoundMusic);
            Press(pad, Vector2.down);
            Press(pad, Vector2.left);
            Assert.False(Options.SoundEffects);
            Press(pad, Vector2.down);
            Press(pad, Vector2.right);
            Assert.False(Options.IsBloodEnabled);
            // Each row flipped only its own option.
            Assert.False(Options.SoundMusic);
            Assert.Equal(StickerTypeEnum.DynamicFloating, Options.StickersType);
            Assert.False(SGPlayerPrefs.GetBool("options_IsBloodEnabled", true));

            // An empty list leaves the choice as it was.
            Model.Set(ListItemSelector.ValuesDataname("sticks_type_selector"), new List<ISelectorItem>());
            Assert.Equal(StickerTypeEnum.DynamicFloating, Options.StickersType);
        }

        [Fact]
        public void TheServerSliderSwitchesTheServerOnceAtEachDragPastItsEnd()
        {
            StartInHangar();
            var slider = Make<Slider>();
            slider.gameObject.AddComponent<ServerSelect>();
            Activate(slider);
            EngineLoop.RunFrame();
            // The server setting at the start, compared after each drag.
            var test = Options.IsServerTest;

            // Passing 0.85 and then 0.9 counts as one drag past the end: the server flips and the
            // data loads a second time.
            slider.value = 0.85f;
            slider.value = 0.9f;
            Assert.NotEqual(test, Options.IsServerTest);
            Assert.Equal(2, Log.Count(l => l.Contains("--------- LoadDataState")));
            // Returning to the middle rearms the slider, so the next drag past the end switches
            // the server back.
            slider.value = 0.5f;
            slider.value = 0.9f;
            Assert.Equal(test, Options.IsServerTest);
        }

        static IEnumerable<string> Offered(string dataName)
        {
            // Reads the SelectorKey of each item on the Model list that a selector with this
            // dataName shows.
            return Model.Get<List<ISelectorItem>>(ListItemSelector.ValuesDataname(dataName)).Select(o => o.SelectorKey);
        }

        /// <summary>
        /// The mission selectors offer the enabled game types and the maps open at the player's
        /// level, and "play" starts the match chosen with them, also after a new level opens more.
        /// </summary>
        [Fact]
        public void TheMissionSelectorsOfferWhatTheLevelOpensAndPlayStartsTheChoice()
        {
            StartInHangar();
            // At the starting level only deathmatch is offered, and two maps besides random.
            Assert.Equal(new[] { "deathmatch" }, Offered("mission_gametype"));
            Assert.Equal(new[] { "random", "u4_city", "u1_arena" }, Offered("current_selected_map"));

            // Back from a match at level 3.
            CharacterData.Instance.Info.Level = 3;
            // A level set by hand only takes effect when the hangar is rebuilt after a match.
            Main.Send("set_mission_type_tab", null, CombatModeEnum.Offline);
            Main.Send("play");
            Assert.True(RunUntil(() => StateName == "CombatState"));
            Main.Send("messagebox_closed", null, "leave", 0);
            Assert.True(RunUntil(() => StateName == "HangarState" && SceneManager.GetActiveScene().buildIndex == 2));
            // Level 3 adds team deathmatch, collect and the u2_base map.
            Assert.Equal(new[] { "deathmatch", "team_deathmatch", "collect" }, Offered("mission_gametype"));
            Assert.Equal(new[] { "random", "u4_city", "u1_arena", "u2_base" }, Offered("current_selected_map"));

            var types = Selector("mission_gametype");
            var maps = Selector("current_selected_map");
            // One right step from deathmatch picks team_deathmatch, and three steps from random
            // pick u2_base.
            types.rightButton.onClick.Invoke();
            for (var i = 0; i < 3; i++)
                maps.rightButton.onClick.Invoke();
            Main.Send("play");
            Assert.True(RunUntil(() => StateName == "CombatState"));
            var room = Main.Instance.PhotonClient.CurrentRoom;
            Assert.Equal(GameTypeEnum.TeamDeathmatch, room.GameType);
            Assert.Equal("u2_base", room.GetCustomProperty<string>("MapKey"));

            // At level 5 Rating Deathmatch opens before it in the list: the choice stays.
            CharacterData.Instance.Info.Level = 5;
            Main.Send("messagebox_closed", null, "leave", 0);
            Assert.True(RunUntil(() => StateName == "HangarState" && SceneManager.GetActiveScene().buildIndex == 2));
            // A new selector on the reloaded hangar must keep team deathmatch chosen, although the
            // list has shifted.
            Selector("mission_gametype");
            Main.Send("play");
            Assert.True(RunUntil(() => StateName == "CombatState"));
            room = Main.Instance.PhotonClient.CurrentRoom;
            Assert.Equal(GameTypeEnum.TeamDeathmatch, room.GameType);
            Assert.Equal("u2_base", room.GetCustomProperty<string>("MapKey"));
        }

        [Fact]
        public void GooglePlayAndFacebookConnectOnlyWhenSignedIn()
        {
            StartInHangar();
            BuildOptions();
            Main.Instance.PanelSelect(PanelEnum.Options);

            Main.Send(OptionsControl.Events.Gpgs);
            // Without a sign-in the services stay disconnected, and the button stays enabled for
            // another try.
            Assert.False(SGStoreGameServices.IsConnected);
            Assert.True(Model.GetBool(ButtonControl.GetEnabledKey(OptionsControl.Events.Gpgs)));
            Social.TestSignIn = true;
            Main.Send(OptionsControl.Events.Gpgs);
            Assert.True(SGStoreGameServices.IsConnected);
            // Once connected, the button is disabled and its label reads "connected".
            Assert.False(Model.GetBool(ButtonControl.GetEnabledKey(OptionsControl.Events.Gpgs)));
            Assert.Equal(L._("connected"), Model.GetString(ButtonControl.GetTextKey(OptionsControl.Events.Gpgs)));

            Main.Send(OptionsControl.Events.Facebook);
            // With no test user set, the Facebook login fails and the label stays "connect".
            Assert.Equal(L._("connect"), Model.GetString(ButtonControl.GetTextKey(OptionsControl.Events.Facebook)));
            FB.TestUserId = "fb7";
            Main.Send(OptionsControl.Events.Facebook);
            Assert.True(RunUntil(() => Model.GetString(ButtonControl.GetTextKey(OptionsControl.Events.Facebook)) == L._("logout")));
            // A third press while logged in logs out and resets the label.
            Main.Send(OptionsControl.Events.Facebook);
            Assert.False(FacebookManager.IsLoggedIn);
            Assert.Equal(L._("connect"), Model.GetString(ButtonControl.GetTextKey(OptionsControl.Events.Facebook)));
        }

        [Fact]
        public void ThePolicyAndTermsLinksOpenTheirPanelsWithTheTexts()
        {
            StartInHangar();
            BuildOptions();

            Main.Send("policy");
            Assert.Equal(PanelEnum.PrivacyPolicy, Main.Instance.CurrentPanel);
            // The policy text is a list of lines, and the first of them is the title.
            Assert.Equal("Privacy policy", StuffHolder.PrivacyPolicy[0]);
            Main.Send("terms_of_use");
            Assert.Equal(PanelEnum.TermsOfUse, Main.Instance.CurrentPanel);
            Assert.NotEmpty(StuffHolder.TermsOfUse);
            Main.Send("report_bug");
            Assert.Equal(PanelEnum.ReportBug, Main.Instance.CurrentPanel);
        }

        InputFieldControl Field(string dataName)
        {
            var field = Make<InputFieldControl>();
            field.dataName = dataName;
            return Activate(field);
        }

        [Fact]
        public void ABugReportGoesToTheServerWithTheLog()
        {
            StartInHangar();
            Activate(Make<ReportBugPanel>());
            var message = Field("report_bug_message");
            var email = Field("report_bug_email");
            EngineLoop.RunFrame();
            Main.Instance.PanelSelect(PanelEnum.ReportBug);

            message.InputFieldConponent.text = "The shop froze";
            email.InputFieldConponent.text = "me@example.com";
            // The message and the address are read from the Model, which the two fields fill from
            // their input components.
            Main.Send("send_report_btn");

            // The report is sent asynchronously, so the loop runs until the backend records an
            // event of that category.
            Assert.True(RunUntil(() => Backend.Events.Any(o => (string)o["category"] == "BugReport")));
            var report = Backend.Events.Single(o => (string)o["category"] == "BugReport");
            Assert.Equal("The shop froze", (string)report["string_values"][0]);
            Assert.Equal("me@example.com", (string)report["string_values"][1]);
            // The third string value carries the log, which holds the transition lines, so the
            // current state name appears in it.
            Assert.Contains("HangarState", (string)report["string_values"][2]);
            Assert.Equal(PanelEnum.MainScreen, Main.Instance.CurrentPanel);
            // A sent report clears the message and returns to the main screen.
            Assert.Equal(string.Empty, Model.GetString("report_bug_message"));
        }

        [Fact]
        public void AReportNeedsAMessageAndAnAddressAndThePhraseResetsTheAccount()
        {
            StartInHangar();
            Activate(Make<ReportBugPanel>());
            EngineLoop.RunFrame();
            var boxes = MessageBoxes();

            // A message of spaces only counts as empty.
            Model.Set("report_bug_message", "   ");
            Model.Set("report_bug_email", "me@example.com");
            Main.Send("send_report_btn");
            Model.Set("report_bug_message", "Broken");
            // Each of these four addresses is refused, and each refusal shows its own message box.
            foreach (var address in new[] { "me.example.com", "me@example", "@example.com", ".me@example" })
            {
                Model.Set("report_bug_email", address);
                Main.Send("send_report_btn");
            }
            // In order, the boxes are one empty-message warning and then four invalid-address
            // warnings.
            Assert.Equal(new[] { L._("report_bug_message_is_empty") }.Concat(Enumerable.Repeat(L._("report_bug_email_is_invalid"), 4)), boxes.Select(o => o.Text));

            // Despite the surrounding spaces the phrase is recognised, and no bug report is sent.
            Model.Set("report_bug_message", " It's a good day to DIE ");
            Main.Send("send_report_btn");
            RunFor(0.5f);
            Assert.DoesNotContain(Backend.Events, o => (string)o["category"] == "BugReport");
            // The hangar drops the saved account and loads again.
            Assert.Equal(2, Log.Count(l => l.Contains("--------- LoadDataState ---------")));
        }

        [Fact]
        public void TheLegacyNoticeGivesTheRewardRifleAndMovesAFreshTutorialOn()
        {
            StartInHangar();
            BuildRewardWindow();
            Activate(Make<HangarWindowManager>());
            // CreateInstance with true permits a non-public constructor. The resulting
            // CharacterData from the other namespace is placed in the Model, which makes the
            // notice show.
            Model.Set(ConvertAccountInfoWindow.dataname, Activator.CreateInstance(typeof(DalriVex.FlatArmy.CharacterData), true));
            var notice = Make<ConvertAccountInfoWindow>();
            Parts(notice, "content", "message");
            Activate(notice);
            EngineLoop.RunFrame();
            var content = notice.GetComponentsInChildren<Transform>(true).Single(o => o.name == "content").gameObject;
            Assert.True(content.activeSelf);
            // The window clears this Model key once it has read it.
            Assert.Null(Model.Get(ConvertAccountInfoWindow.dataname));
            // The tutorial is set to its combat stage so that the check below can see closing the
            // notice move it on.
            CharacterData.Instance.TutorialStage = (int)TutorStatesEnum.Combat;
            var rewards = new List<ZEventArgs>();
            Model.EventManager.AddEvent("show_reward_window", a => rewards.Add(a));

            Main.Send(ConvertAccountInfoWindow.buttonClose);

            Assert.False(content.activeSelf);
            Assert.Contains(CharacterData.Instance.ArmoryInfo.Weapons, o => o.StuffWeapon.Key == "rifle12");
            var shown = ((IEnumerable<IDisplayItem>)rewards.Single().Args[0]).ToList();
            Assert.Equal("rifle12", shown[0].Key);
            // The second shown item is gold, and its amount equals the character's whole gold
            // balance afterwards.
            Assert.Equal(CharacterData.Instance.GetCurrency(CurrencyEnum.Gold), ((CurrencyItem)shown[1]).Amount);
            Assert.True(RunUntil(() => CharacterData.Instance.TutorialStage != (int)TutorStatesEnum.Combat, 10));
            // The tutorial is moved on to the stage just after Tokens.
            Assert.Equal((int)TutorStatesEnum.Tokens + 1, CharacterData.Instance.TutorialStage);
        }
    }
}
