/*
 * Tests the hangar's social and interface pieces: the friends list, the squad lobby and its
 * invites, queued message boxes with gamepad confirmation, the main menu, sliding panel canvases,
 * the profile's ranking gate and the league rank. Each test starts in the hangar and builds only
 * the components it needs, filling their serialized fields through the HangarUiTest helpers. The
 * tests drive them by sending events through Main, by calling the chat's callbacks as if the
 * server had answered, by clicking buttons directly and by attaching simulated InControl gamepads.
 * Results are read from the Model, the current panel and the visible UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.Center;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Interface;
using DalriVex.FSM;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace DalriVex.Tests
{
    /// <summary>
    /// Friends and the squad lobby, message boxes, the main menu, panels and the league.
    /// </summary>
    public class HangarSocialTests : HangarUiTest
    {

        static void Click(Button button)
        {
            // Calls the click handler directly with a left-button pointer event, skipping the
            // event system.
            button.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
        }

        static FriendInfo FriendRow(Transform parent)
        {
            // A friend row used as a prefab, with an empty status sprite array and its button's
            // text wired as buttonText.
            var row = Make<FriendInfo>(parent);
            Parts(row, "BgImage", "status", "nickname", "button");
            Set(row, "buttonText", Part<Text>(row.GetComponentInChildren<Button>(true)));
            Set(row, "statuses", new Sprite[0]);
            return row;
        }

        static void Friends(params string[] online)
        {
            var all = new[] { "Anna", "Boris", "Cleo" };
            // Gives the chat three friends with level index + 2, so Anna is 2, Boris 3 and Cleo 4.
            Main.Instance.Chat.UpdateFacebookFriends(all.Select((o, i) => new PhotonAccountInfo { Nickname = o, Level = i + 2 }).ToList());
            // The chat server answers the new friends' statuses first.
            RunFor(0.2f);
            // The named friends are then reported online, after the statuses the chat server sent
            // back.
            foreach (var nick in online)
                Main.Instance.Chat.OnStatusUpdate(nick, (int)ChatUserStatusEnum.Online, false, null);
        }

        [Fact]
        public void TheFriendsPanelListsFriendsOrderedByStatusAndLevel()
        {
            StartInHangar();
            var friends = Make<FriendsControl>();
            Parts(friends, "Message");
            friends.rowPrefab = FriendRow(friends.transform);
            Activate(friends);
            Friends("Cleo");
            Main.Instance.PanelSelect(PanelEnum.Friends);
            RunFor(1.5f);

            // Each row goes to the top in turn: the offline ones by level above, the online one below.
            Assert.Equal(new[] { "[3] Boris", "[2] Anna", "[4] Cleo" }, Rows(friends));
            Assert.False(friends.Message.gameObject.activeSelf);

            // Once Cleo goes offline, all three are ordered by level only: Cleo 4, Boris 3, Anna
            // 2.
            Main.Instance.Chat.OnStatusUpdate("Cleo", (int)ChatUserStatusEnum.Offline, false, null);
            RunFor(1.5f);
            Assert.Equal(new[] { "[4] Cleo", "[3] Boris", "[2] Anna" }, Rows(friends));
        }

        static List<string> Rows(Component list)
        {
            // Takes the first Text of each active row, inactive texts included, in hierarchy
            // order, so the result follows the on-screen order.
            return list.GetComponentsInChildren<FriendInfo>().Select(o => o.GetComponentsInChildren<Text>(true)[0].text).ToList();
        }

        [Fact]
        public void TheSquadLobbyInvitesAnOnlineFriendAndAnInviteAsksTheQuestion()
        {
            // Starts with the nickname Master and waits until the chat is connected, because
            // invites go through it.
            StartInHangar("Master");
            Assert.True(RunUntil(() => Main.Instance.Chat.IsConnected));
            var squad = Make<SquadManager>();
            Parts(squad, "gameTypeText", "mapText", "teamOne", "teamTwo", "linePrefab", "lineEmptyPrefab", "loading", "message");
            Part<Text>(squad.transform.Find("teamOne"));
            Part<Text>(squad.transform.Find("teamTwo"));
            var line = squad.GetComponentInChildren<SquadPlayerLine>(true);
            Parts(line, "status", "nickname", "btnRemove");
            Set(line, "statuses", new[] { Sprite.Create(null, new Rect(), Vector2.zero) });
            var empty = squad.GetComponentInChildren<SquadEmptyLine>(true);
            Parts(empty, "btn");
            // The line templates are deactivated. The later lookups without includeInactive then
            // find only the copies made by the lobby.
            line.gameObject.SetActive(false);
            empty.gameObject.SetActive(false);
            Set(squad, "friendPrefab", FriendRow(squad.transform));
            Activate(squad);
            Friends("Boris");
            var boxes = MessageBoxes();

            // Friends mode plus play must move the state machine into squad setup, with only
            // Master listed as a player.
            Main.Send("set_mission_type_tab", null, CombatModeEnum.Friends);
            Main.Send("play");
            Assert.Equal("SquadSetupState", StateName);
            RunFor(1.5f);

            var lines = squad.GetComponentsInChildren<SquadPlayerLine>().Select(o => o.GetComponentsInChildren<Text>(true)[0].text).ToList();
            Assert.Equal(new[] { "[1] Master" }, lines);
            var boris = squad.GetComponentsInChildren<FriendInfo>().Single(o => o.GetComponentsInChildren<Text>(true)[0].text == "[3] Boris");
            // Clicking an empty slot opens the friend picker, and choosing Boris closes it and
            // adds him with Offline status.
            Click(squad.GetComponentsInChildren<SquadEmptyLine>().First().GetComponentInChildren<Button>());
            Assert.True(Model.GetBool("squad_setup_friends"));
            Click(boris.GetComponentInChildren<Button>());
            Assert.False(Model.GetBool("squad_setup_friends"));
            var info = Model.Get<SquadGameInfo>("squad_setup_game_info");
            Assert.Equal(SquadPlayerStatusEnum.Offline, info.Players.Single(o => o.Nickname == "Boris").Status);
            // The offline friends get no invite button.
            Assert.All(squad.GetComponentsInChildren<FriendInfo>().Where(o => o != boris), o => Assert.False(o.GetComponentInChildren<Button>(true).gameObject.activeSelf));

            var invite = new SquadGameInfo { Master = "Anna", GameType = GameTypeEnum.Deathmatch };
            // Anna's squad invite, received as a private message, must raise one invite question.
            // The box carries the same SquadGameInfo object and a localized text that names her.
            Main.Instance.Chat.OnPrivateMessage("Anna", new PrivateMessage { Type = PrivateMessage.TypeEnum.InviteToSquad, Message = invite }, "Master");
            Assert.Equal(MessageBox.Ids.InviteQuestion, boxes.Single().Id);
            Assert.Same(invite, boxes.Single().Content);
            Assert.Equal(L._("invite_question", "Anna"), boxes.Single().Text);
        }

        /// <summary>
        /// The squad lobby opened while the chat reconnects: its squad list, sent before the
        /// channel is joined, is published once the connection joins it.
        /// </summary>
        [Fact]
        public void TheSquadLobbysFirstMessageWaitsForTheChatToReconnect()
        {
            StartInHangar();
            Main.Instance.Chat.OnDisconnected();
            Main.Instance.Chat.Connect();
            Main.Send("set_mission_type_tab", null, CombatModeEnum.Friends);
            Main.Send("play");
            var info = Model.Get<SquadGameInfo>(SquadSetupState.GameInfo);
            var got = new List<object>();
            // Collects the object array that each message on the lobby's channel carries as its
            // second argument.
            Main.Instance.Chat.BindChannelAction(info.ChannelName, a => got.AddRange((object[])a.Args[1]));
            RunFor(0.2f);
            // The lobby's squad info must arrive exactly once after the reconnect, even though it
            // was sent before the channel was joined.
            Assert.Equal(new object[] { info }, got);
        }

        MessageInfo boxInfo;

        /// <summary>
        /// The first scene's resource holder, with the message box prefab and the gamepad icons.
        /// </summary>
        void BuildResourceHolder()
        {
            var holder = Make<ResourceHolder>();
            // A prefab asset: not part of the scene, its button template inactive.
            var prefab = new GameObject("message_box_prefab");
            // The message box's canvas, canvas group, layout, text, loading element and a linear
            // show animation are all added to the prefab.
            boxInfo = prefab.AddComponent<MessageInfo>();
            boxInfo.canvas = prefab.AddComponent<Canvas>();
            boxInfo.group = prefab.AddComponent<CanvasGroup>();
            boxInfo.Recttransform = prefab.AddComponent<RectTransform>();
            boxInfo.VerticalGroup = prefab.AddComponent<VerticalLayoutGroup>();
            boxInfo.Text = Part<Text>(boxInfo);
            boxInfo.Loading = Part<LayoutElement>(boxInfo).gameObject;
            boxInfo.Animation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            // The button template sits under a layout element, and its analog part has an icon
            // image used for the gamepad hint.
            var button = Make<ButtonControl>(Part<LayoutElement>(boxInfo).transform);
            button.TextContent = Part<Text>(button);
            var analog = button.gameObject.AddComponent<AnalogButtonControl>();
            Set(analog, "icon", Part<Image>(button));
            boxInfo.ButtonPrefab = button;
            holder.MessageBoxPrefab = prefab;
            var icon = Sprite.Create(null, new Rect(), Vector2.zero);
            // Only the confirm action gets an Xbox icon, and no PlayStation icons are set.
            Set(holder, "XBoxButtons", new List<ButtonIcon> { new ButtonIcon { Button = ActionButtonsEnum.Confirm, Icon = icon } });
            Set(holder, "PSButtons", new List<ButtonIcon>());
            Set(holder, "preloadedObjects", new GameObject[0]);
            holder.MainMenuIcons = Enumerable.Range(0, 19).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToArray();
            Activate(holder);
        }

        List<ButtonControl> BoxButtons
        {
            get { return Main.Instance.GetComponentsInChildren<ButtonControl>().Where(o => o.gameObject.activeSelf).ToList(); }
        }

        [Fact]
        public void MessageBoxesShowOneAtATimeAndTellWhichButtonClosedThem()
        {
            // A resource holder is built before entering the hangar and another one after, for the
            // hangar scene.
            BuildResourceHolder();
            StartInHangar();
            // The hangar scene holds its own.
            BuildResourceHolder();
            var closed = new List<object[]>();
            Model.EventManager.AddEvent(MessageBox.Events.MessageBoxClosed, a => closed.Add(a.Args));

            // Three boxes are queued. The last two share the id second, and only one box is shown
            // at a time, starting with the first, which has two buttons.
            Main.Send(MessageBox.Events.MessageBoxShow, null, MessageContent.GetWindowYesNo("first", "First?", 7));
            Main.Send(MessageBox.Events.MessageBoxShow, null, MessageContent.GetWindowYesNo("second", "Second?"));
            Main.Send(MessageBox.Events.MessageBoxShow, null, MessageContent.GetWindowYesNo("second", "Second, again?"));
            RunFor(1f);
            var shown = Main.Instance.GetComponentsInChildren<MessageInfo>().Single();
            Assert.Equal("first", Model.GetString(MessageBox.Fields.CurrentId));
            Assert.Equal("First?", shown.Text.text);
            Assert.Equal(2, BoxButtons.Count);

            Click(BoxButtons[1].GetComponent<Button>());
            RunFor(1f);
            // Closing with the second button reports the id, the button index 1 and the value 7
            // given when the box was made. The later second box then shows with the text of its
            // newest request.
            Assert.Equal(new object[] { "first", 1, 7 }, closed.Single());
            Assert.Equal("second", Model.GetString(MessageBox.Fields.CurrentId));
            Assert.Equal("Second, again?", shown.Text.text);

            // A gamepad's confirm presses the button shown with its icon.
            var pad = new InputDevice("XBox Controller");
            InputManager.AttachDevice(pad);
            RunFor(0.1f);
            // Each visible button's icon is the one Image that is not on the button itself. Only
            // the first button's icon shows, as the confirm icon.
            var icons = BoxButtons.Select(o => o.GetComponentsInChildren<Image>(true).Single(i => i.transform != o.transform)).ToList();
            Assert.True(icons[0].gameObject.activeSelf);
            Assert.False(icons[1].gameObject.activeSelf);
            pad.Action1.SetPressed(true);
            RunFor(0.05f);
            pad.Action1.SetPressed(false);
            RunFor(1f);
            // A press and release of Action1 closes the box through button 0 with no extra value.
            // The queue is then empty, so the current id is null and the canvas is off.
            Assert.Equal(new object[] { "second", 0, null }, closed[1]);
            Assert.Null(Model.Get(MessageBox.Fields.CurrentId));
            Assert.False(shown.canvas.enabled);
        }

        [Fact]
        public void TheMainMenuOpensPanelsAndATutorialCanLeaveOneButtonActive()
        {
            StartInHangar();
            BuildResourceHolder();
            var menu = Make<MainMenuBuilder>();
            var item = Make<MainMenuItem>(menu.transform);
            item.gameObject.AddComponent<Image>();
            item.gameObject.AddComponent<LinkerRect>();
            Parts(item, "Icon", "Text", "Notification");
            Set(menu, "prefab", item);
            Activate(menu);
            RunFor(0.1f);

            // The prefab item is excluded, and the built items are keyed by their object names, in
            // the order the menu builds them.
            var buttons = menu.GetComponentsInChildren<MainMenuItem>(true).Where(o => o != item).ToDictionary(o => o.name);
            Assert.Equal(new[] { "profile", "armory", "skills", "craft", "friends", "connect", "achievements", "leaderboard", "options" }, buttons.Keys);
            // Before sign-in, connect is shown and leaderboard is hidden, and the craft label is
            // its localized text in capitals.
            Assert.True(buttons["connect"].gameObject.activeSelf);
            Assert.False(buttons["leaderboard"].gameObject.activeSelf);
            Assert.Equal(L._("craft").ToUpper(), buttons["craft"].Text.text);

            Click(buttons["craft"].GetComponent<Button>());
            Assert.Equal(PanelEnum.Craft, Main.Instance.CurrentPanel);

            // A modal button leaves only friends interactable, so clicking profile does not change
            // the panel. Clicking friends opens its panel and makes every button interactable
            // again.
            Main.Send(MainMenuBuilder.ShowModalButton, null, "friends");
            Assert.All(buttons.Values.Where(o => o.name != "friends"), o => Assert.False(o.GetComponent<Button>().interactable));
            Click(buttons["profile"].GetComponent<Button>());
            Assert.Equal(PanelEnum.Craft, Main.Instance.CurrentPanel);
            Click(buttons["friends"].GetComponent<Button>());
            Assert.Equal(PanelEnum.Friends, Main.Instance.CurrentPanel);
            Assert.All(buttons.Values, o => Assert.True(o.GetComponent<Button>().interactable));

            // After a sign-in, connect is hidden and leaderboard is shown.
            Social.TestSignIn = true;
            Click(buttons["connect"].GetComponent<Button>());
            Assert.False(buttons["connect"].gameObject.activeSelf);
            Assert.True(buttons["leaderboard"].gameObject.activeSelf);
        }

        [Fact]
        public void APanelCanvasShowsWhileItsPanelIsCurrentAndHidesAfterSlidingOut()
        {
            StartInHangar();
            var panel = Make<CanvasPanelControl>();
            var canvas = panel.gameObject.AddComponent<Canvas>();
            var raycaster = panel.gameObject.AddComponent<GraphicRaycaster>();
            Set(panel, "panel", PanelEnum.Shop);
            // The position at activation is the open position the panel slides back to.
            var open = panel.transform.localPosition;
            Activate(panel);
            RunFor(0.5f);
            Assert.False(canvas.enabled);

            // Selecting the panel enables its canvas at once, and it slides back to the open
            // position. Its raycaster follows the model key for this panel.
            Main.Instance.PanelSelect(PanelEnum.Shop);
            Assert.True(canvas.enabled);
            RunFor(0.5f);
            Assert.Equal(open, panel.transform.localPosition);
            Model.Set(CanvasPanelControl.RaycasterState(PanelEnum.Shop), false);
            Assert.False(raycaster.enabled);

            // When another panel is selected, the canvas stays on while it slides out, then turns
            // off and ends away from the open position.
            Main.Instance.PanelSelect(PanelEnum.Craft);
            Assert.True(canvas.enabled);
            RunFor(0.5f);
            Assert.False(canvas.enabled);
            Assert.NotEqual(open, panel.transform.localPosition);
        }

        [Fact]
        public void TheProfileTellsWhenRankingsNeedAHigherLevel()
        {
            StartInHangar();
            var profile = Make<ProfileTabsControl>();
            var toggles = new List<Toggle> { Part<Toggle>(profile), Part<Toggle>(profile) };
            var group = profile.gameObject.AddComponent<ToggleGroup>();
            toggles.ForEach(o => o.group = group);
            Set(profile, "toggles", toggles);
            Set(profile, "scrolls", new List<ScrollRect>());
            Parts(profile, "dummy", "dummyText");
            var ratings = new[] { new GameObject("rating0"), new GameObject("rating1") };
            Set(profile, "ratingObjects", ratings);
            toggles[0].isOn = true;
            Activate(profile);
            // Rankings start disabled, so their tab should show the placeholder instead of the
            // rating object.
            Model.Set("rating_enabled", false);
            Main.Instance.PanelSelect(PanelEnum.Profile);
            RunFor(0.1f);

            // The gamepad's right switches to the rankings tab.
            var pad = new InputDevice("XBox Controller");
            InputManager.AttachDevice(pad);
            // A short right press on the pad's D-pad moves the toggle group to the second tab.
            pad.DPad.SetVector(Vector2.right);
            RunFor(0.05f);
            pad.DPad.SetVector(Vector2.zero);
            RunFor(0.05f);
            Assert.True(toggles[1].isOn);
            var dummy = profile.GetComponentsInChildren<Transform>(true).Single(o => o.name == "dummy").gameObject;
            Assert.True(dummy.activeSelf);
            Assert.False(ratings[1].activeSelf);
            // The placeholder shows the localized level requirement. Enabling rankings through the
            // model key hides it and shows the rating object at once.
            Assert.Equal(L._("rating_require_level", 5), profile.GetComponentsInChildren<Text>(true).Single().text);
            Model.Set("rating_enabled", true);
            Assert.False(dummy.activeSelf);
            Assert.True(ratings[1].activeSelf);
        }

        [Fact]
        public void TheLeagueShowsTheRankOfTheRating()
        {
            StartInHangar();
            // A fractional rating is shown rounded, so 1523.6 reads 1524. The title is the
            // rating's rank name, and an icon sprite is set.
            CharacterData.Instance.Info.Rating.Elo = 1523.6f;
            var league = Make<LeagueControl>();
            Parts(league, "icon", "title", "elo");
            Activate(league);
            RunFor(0.1f);

            Assert.Equal("1524", league.elo.text);
            Assert.Equal(CharacterData.Instance.Info.Rating.RankName, league.title.text);
            Assert.NotNull(league.icon.sprite);
        }
    }
}
