/*
 * Drives the hangar's post-match reward screens through a headless engine loop. Helper builders
 * assemble the end-of-match window, chest window, free chest panel and pop-ups out of bare
 * components with named child parts. Each test then pushes state through Model keys and Main.Send
 * events, and checks currencies, chest counts, backend events and the local save.
 * BuildEndGameWindow must run before ShowMatchResult, so the window already exists when the model
 * keys change. Frames are advanced with EngineLoop.RunFrame, RunFor and RunUntil, so cards, chests
 * and save ticks have appeared before they are asserted; CharacterData.Instance is shared by every
 * step of a test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using DalriVex.Center;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.EndGameUI;
using DalriVex.FlatArmy2.Interface;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace DalriVex.Tests
{
    /// <summary>
    /// After the match (stats, chests, report), the free chest wheel, gold for a video and the
    /// reward and level-up pop-ups.
    /// </summary>
    public class HangarRewardTests : HangarUiTest
    {

        /// <summary>
        /// Creates a chest button with its named parts and gives its BaseUIElementInfo child
        /// exactly one image and one text. It serves as the chest prefab for both the chest window
        /// and the free chest panel.
        /// </summary>
        static ChestButton Chest(Transform parent)
        {
            var chest = Make<ChestButton>(parent);
            Parts(chest, "button", "openEffects", "animator", "currencyItem", "iconItem");
            // Passing true includes inactive children, so the info part is found before the chest
            // is ever activated.
            var info = (BaseUIElementInfo)chest.GetComponentInChildren<BaseUIElementInfo>(true);
            info.Images = new List<Image> { Part<Image>(info) };
            info.Texts = new List<Text> { Part<Text>(info) };
            return chest;
        }

        /// <summary>
        /// A player card with avatar, name, score, KDA and report button parts. It is the prefab of
        /// the players list and also the personal result card.
        /// </summary>
        static EndGamePlayerCard Card(Transform parent)
        {
            var card = Make<EndGamePlayerCard>(parent);
            Parts(card, "avatarImg", "nickname", "score", "kda", "reportButton");
            return card;
        }

        /// <summary>
        /// Set by BuildEndGameWindow and read by the Chests property and the assertions; they stay
        /// null in tests that never build the window.
        /// </summary>
        EndGameStatsWindow window;
        ChestWindow chests;

        /// <summary>
        /// The end-of-match screen: players list, personal result and the chest window.
        /// </summary>
        void BuildEndGameWindow()
        {
            // Every child is created under window.transform before the window is activated. Set
            // wires fields by name, so a renamed field in the UI class breaks the build step here.
            window = Make<EndGameStatsWindow>();
            Parts(window, "loading");
            chests = Make<ChestWindow>(window.transform);
            Set(chests, "chestPrefab", Chest(chests.transform));
            Parts(chests, "keyNormal", "keyPrem", "videoPanel");
            // The chest window and the players list are activated on their own before the parent
            // window. The whole tree is activated last, and one frame runs so start-up code has
            // finished before any match data arrives.
            Activate(chests);
            Set(window, "chestsWindow", chests);

            var players = Make<StatPlayersList>(window.transform);
            Set(players, "cardPrefab", Card(players.transform));
            Activate(players);
            Set(window, "statPlayers", players);

            var personal = Make<PersonalGameStat>(window.transform);
            Set(personal, "playerCard", Card(personal.transform));
            var level = Make<CharacterLevelBar>(personal.transform);
            Parts(level, "beforeProgress", "afterProgress", "level", "progressText", "premiumText");
            Set(personal, "levelBar", Activate(level));
            var division = Make<DivisionLevelBar>(personal.transform);
            // Only the division bar is given a CanvasGroup; the character level bar gets none.
            division.gameObject.AddComponent<CanvasGroup>();
            Parts(division, "beforeProgress", "afterProgress", "progressText", "iconDevision");
            Set(personal, "divisionBar", Activate(division));
            Activate(personal);
            Set(window, "personalStatsWindow", personal);
            Activate(window);
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// A match (a deathmatch unless given) that the local player ends at the given place, first
        /// unless given, against bots and another player; applied to the character and shown as
        /// RewardState does.
        /// </summary>
        static EndGameStat ShowMatchResult(string enemyNickname = "Enemy", int place = 1, GameTypeEnum gameType = GameTypeEnum.Deathmatch)
        {
            // The room name matches the "last_game_room" value set below, so the stats belong to
            // the room the model records as the last one.
            var stat = new EndGameStat { gameType = gameType, roomName = "room1" };
            stat.localPlayer = new EndGamePlayerStat { pid = CharacterData.Instance.Info.pid, nickname = CharacterData.Instance.Info.Nickname, kills = 5 };
            stat.players = new List<EndGamePlayerStat>
            {
                stat.localPlayer,
                new EndGamePlayerStat { pid = "bot", nickname = "Bot", isBot = true, kills = 3 },
                new EndGamePlayerStat { pid = "2000", nickname = enemyNickname, kills = 1 },
            };
            // Worked case: place 1 inserts nothing, so the local player stays first. Place 5
            // inserts four bots with 9 kills each ahead of the local player's 5 kills, leaving it
            // fifth in list order.
            for (var i = 1; i < place; i++)
                stat.players.Insert(0, new EndGamePlayerStat { pid = "bot" + i, nickname = "Bot" + i, isBot = true, kills = 9 });
            Model.Set("last_game_room", "room1");
            Model.Set("show_end_game_stats", true);
            Model.Set("combat_panel_value", CombatPanelEnum.Score);
            // ApplyCombatStats applies the rewards to the character. Its result is set last, after
            // the room, visibility and panel keys are already in place.
            Model.Set("update_end_game_stats", CharacterDataLayer.ApplyCombatStats(stat));
            // New cards and chests start on the next frame.
            EngineLoop.RunFrame();
            return stat;
        }

        /// <summary>
        /// Lists only chest buttons that are active, so the count covers just the chests dealt for
        /// the current match.
        /// </summary>
        List<ChestButton> Chests
        {
            get { return chests.GetComponentsInChildren<ChestButton>().Where(o => o.gameObject.activeSelf).ToList(); }
        }

        /// <summary>
        /// Calls OnPointerClick directly with a left-button event and no event system, so no input
        /// module or raycast is needed.
        /// </summary>
        static void Click(Button button)
        {
            button.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
        }

        /// <summary>
        /// Read fresh on each access; tests keep a local snapshot before an action and compare
        /// against it afterwards.
        /// </summary>
        static int Gold
        {
            get { return CharacterData.Instance.GetCurrency(CurrencyEnum.Gold); }
        }

        /// <summary>
        /// Walks a first-time player through the whole chest flow: keys, a refused chest without a
        /// key, a video-paid chest, the backend record, the save, and then a second match.
        /// </summary>
        [Fact]
        public void AfterAMatchTheKeysOpenChestsAndAVideoGivesOneMore()
        {
            StartInHangar();
            BuildEndGameWindow();
            var tags = CharacterData.Instance.GetCurrency(CurrencyEnum.Tags);
            var gold = Gold;
            ShowMatchResult();

            // Counts only active cards whose direct parent is the players list, so the personal
            // card is not counted. The 3 cards are the local player, the bot and the enemy.
            Assert.Equal(3, window.GetComponentsInChildren<EndGamePlayerCard>().Count(o => o.gameObject.activeSelf && o.transform.parent.GetComponent<StatPlayersList>() != null));
            // The list is closed and the chest window's intro step is closed, and a frame runs
            // before the chests are counted.
            Main.Send(RewardState.Events.CloseEndGameStatsList);
            Main.Send(RewardState.Events.CloseChestsWindow);
            EngineLoop.RunFrame();
            Assert.Equal(5, Chests.Count);

            // First place: four keys. The first chests of a player follow TutorBattleReward.csv.
            Chests.Take(4).ToList().ForEach(o => Click(o.Button));
            Assert.Equal(4, CharacterData.Instance.OpenChestCount);
            Assert.Equal(tags + 200, CharacterData.Instance.GetCurrency(CurrencyEnum.Tags));
            Assert.Equal(gold + 10, Gold);
            Assert.Equal(1, CharacterData.Instance.GetInventoryItemsAmount(new InventoryItem { Rarity = Rarity.Common, ItemSubtype = 0 }));
            Assert.Equal(1, CharacterData.Instance.GetInventoryTokenAmount(1));
            // With no key left, clicking the fifth chest leaves the count at 4, and both the exit
            // and next buttons become enabled.
            Click(Chests[4].Button);
            Assert.Equal(4, CharacterData.Instance.OpenChestCount);
            Assert.True(Model.GetBool(ButtonControl.GetEnabledKey("exit_button_state")));
            Assert.True(Model.GetBool(ButtonControl.GetEnabledKey("next_button_state")));

            // A Finished result makes the video count as watched, so the following VideoButton
            // event lets the fifth chest open.
            Advertisement.TestResult = ShowResult.Finished;
            Main.Send(RewardState.Events.VideoButton);
            Click(Chests[4].Button);
            Assert.Equal(5, CharacterData.Instance.OpenChestCount);
            Assert.Equal(1, CharacterData.Instance.GetInventoryItemsAmount(new InventoryItem { Rarity = Rarity.Uncommon, ItemSubtype = 1 }));

            Main.Send(RewardState.Events.NextGameButton);
            Assert.False(chests.gameObject.activeSelf);
            // RunUntil keeps running frames until a combat_rewards custom event reaches the
            // backend; Last takes the newest one in case there are several.
            Assert.True(RunUntil(() => Backend.CustomEvents.Any(o => (string)o["table"] == "combat_rewards")));
            var fields = Backend.CustomEvents.Last(o => (string)o["table"] == "combat_rewards")["fields"].AsArray();
            // Common, uncommon, rare parts; tokens; tags, gold; the video.
            Assert.Equal("[1,1,0,1,0,0,200,10,true]", fields.ToJsonString());
            // Saved by the next save tick.
            RunFor(1.5f);
            // A fresh AccountManager reads the stored save, not the in-memory character, so this
            // proves the count was written.
            Assert.Equal(5, new AccountManager().TryToLoadData().OpenChestCount);

            // The next match, at fifth place: five new chests, no key, the video offer and exit.
            ShowMatchResult(place: 5);
            Main.Send(RewardState.Events.CloseChestsWindow);
            EngineLoop.RunFrame();
            Assert.Equal(5, Chests.Count);
            Assert.True(Model.GetBool(ButtonControl.GetEnabledKey("exit_button_state")));
            // Reads ChestWindow's non-public videoPanel field by reflection; renaming that field
            // breaks this lookup.
            Assert.True(((GameObject)typeof(ChestWindow).GetField("videoPanel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(chests)).activeSelf);
        }

        [Fact]
        public void ARatedResultClosedAtOnceStillShowsTheRatingChange()
        {
            StartInHangar();
            BuildEndGameWindow();
            var stat = ShowMatchResult(gameType: GameTypeEnum.RatingDeathmatch);

            // Both close events are sent back to back with no frame in between, and the rating
            // delta must still be visible.
            Main.Send(RewardState.Events.CloseEndGameStatsList);
            Main.Send(RewardState.Events.CloseChestsWindow);

            var delta = window.GetComponentInChildren<DivisionLevelBar>(true).GetComponentsInChildren<Text>(true).Single(o => o.name == "progressText");
            Assert.True(delta.gameObject.activeSelf);
            // Format "+0;-#": 12 gives "+12", -7 gives "-7", and zero falls into the first
            // section, giving "+0".
            Assert.Equal(stat.eloStat.Value.ToString("+0;-#"), delta.text);
        }

        /// <summary>
        /// An online match against the bots, which a second device joins by the room's name; at
        /// its end the reward screen shows the rows the match gives.
        /// </summary>
        [Fact]
        public void AReportedPlayerReachesTheServerButABotDoesNot()
        {
            // Disposing CombatTests at the end of the using block ends the online session; the
            // report is read from that instance's backend.
            using (var match = new CombatTests())
            {
                match.StartInHangar();
                var room = match.Play(GameTypeEnum.Deathmatch, "u1_arena", offline: false);
                CombatTests.Respawn();
                Main.Instance.PhotonClient.LocalPlayer.Invulnerable = true;
                var other = new LoadBalancingClient();
                other.NickName = "Cheater";
                // A second LoadBalancingClient plays the other device. Its Service method is
                // pumped on every poll because it does not run on the engine loop.
                other.ConnectToRegionMaster(null);
                Assert.True(RunUntil(() => { other.Service(0); return other.State == ClientState.JoinedLobby; }));
                other.OpJoinRoom(room.Name);
                // Waits until the room is full and "Cheater" is among the game players; bots are
                // counted only after that.
                Assert.True(RunUntil(() => { other.Service(0); return room.Players.Count == room.MaxPlayers && room.GamePlayers.Any(o => o.NickName == "Cheater"); }));
                var bots = room.GamePlayers.Count(o => o.IsBot);
                BuildEndGameWindow();
                var boxes = MessageBoxes();

                // Moving the server clock 200 seconds ahead lets the match end; RunUntil then
                // waits for the reward state.
                ServerSettings.SetTime(ServerSettings.UtcNow.AddSeconds(200));
                Assert.True(RunUntil(() => StateName == "RewardState"));
                EngineLoop.RunFrame();
                // Keeps only active cards with a pid, leaving out any card that holds no player.
                var cards = window.GetComponentsInChildren<EndGamePlayerCard>().Where(o => o.gameObject.activeSelf && o.pid != null).ToList();
                Click(cards.Single(o => o.nickname.text == "Cheater").reportButton);
                Assert.Equal("ask_report", boxes.Single().Id);
                // Closing the ask_report box with button 0 confirms the report. The same answer is
                // then sent for every bot card.
                Main.Send("messagebox_closed", null, "ask_report", 0, null);
                foreach (var card in cards.Where(o => o.isBot))
                {
                    Click(card.reportButton);
                    Main.Send("messagebox_closed", null, "ask_report", 0, null);
                }

                Assert.True(bots > 0);
                Assert.Equal(bots, cards.Count(o => o.isBot));
                // After the first report arrives, half a second more passes, so a report sent for
                // a bot would also have arrived before Single checks that only one exists.
                Assert.True(RunUntil(() => match.Backend.AbuseReports.Count > 0));
                RunFor(0.5f);
                var report = match.Backend.AbuseReports.Single();
                Assert.Equal("Cheater", (string)report["nickname"]);
                Assert.Equal(room.GetHashedName(), (string)report["room"]);
                Assert.Equal(CharacterData.Instance.Info.pid, (string)report["from"]);
                // A reported player's button is left non-interactable, so the same player cannot
                // be reported twice.
                Assert.False(cards.Single(o => o.nickname.text == "Cheater").reportButton.interactable);
            }
        }

        [Fact]
        public void ChestsAfterTheTableDrawByCountdownAndThePremiumChestFromPremiumTypes()
        {
            StartInHangar();
            // Setting the open count to the tutorial table's length moves past those fixed
            // rewards, so the following chests come from the regular battle table.
            CharacterData.Instance.OpenChestCount = StuffHolder.TutorRewardFromBatle.Count;
            var reward = CharacterData.Instance.ChestCount;
            // Battle_rewards.csv level 1: tags 110 a chest, premium 220; parts and tokens of any
            // rarity, premium only uncommon or rare.
            for (var i = 0; i < 200; i++)
            {
                var plain = reward.GetReward(false);
                var premium = reward.GetReward(true);
                if (plain is CurrencyItem c && c.CurrencyType == CurrencyEnum.Tags)
                    Assert.Equal(110, c.Amount);
                if (premium is CurrencyItem p && p.CurrencyType == CurrencyEnum.Tags)
                    Assert.Equal(220, p.Amount);
                if (premium is InventoryItem part)
                    Assert.NotEqual(Rarity.Common, part.Rarity);
                if (premium is TokenInventoryItem token)
                    Assert.Equal(Rarity.Rare, token.Rarity);
            }

            // The countdown: common parts (2 per level-1 chest) are due on the second plain chest.
            var fresh = new BattleReward();
            var first = fresh.GetReward(false);
            var second = fresh.GetReward(false);
            Assert.Equal(CurrencyEnum.Tags, ((CurrencyItem)first).CurrencyType);
            Assert.Equal(Rarity.Common, ((InventoryItem)second).Rarity);
        }

        [Fact]
        public void APremiumPlayerHasAFifthKeyWithThePremiumRollAndNoVideoOffer()
        {
            StartInHangar();
            CharacterData.Instance.OpenChestCount = StuffHolder.TutorRewardFromBatle.Count;
            // One day of premium before the window is built gives the extra key. All five chests
            // then open with no video, and the video panel stays hidden.
            CharacterData.Instance.AddPremiumTime(TimeSpan.FromDays(1), false);
            BuildEndGameWindow();
            ShowMatchResult();
            Main.Send(RewardState.Events.CloseChestsWindow);
            EngineLoop.RunFrame();

            Chests.ForEach(o => Click(o.Button));
            Assert.Equal(StuffHolder.TutorRewardFromBatle.Count + 5, CharacterData.Instance.OpenChestCount);
            Assert.False(((GameObject)typeof(ChestWindow).GetField("videoPanel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(chests)).activeSelf);
        }

        /// <summary>
        /// A ButtonControl bound to the given model name, with a text part and the timed behaviour
        /// T attached. It runs for 0.1 seconds so the button's state and text are shown before the
        /// test clicks.
        /// </summary>
        ButtonControl TimedButton<T>(string dataName) where T : BaseTimedButton
        {
            var button = Make<ButtonControl>();
            button.dataName = dataName;
            button.TextContent = Part<Text>(button);
            button.gameObject.AddComponent<T>();
            Activate(button);
            RunFor(0.1f);
            return button;
        }

        [Fact]
        public void TheWheelGivesAChestRewardAndWaitsForItsInterval()
        {
            StartInHangar();
            var panel = Make<FreeChestPanel>();
            Set(panel, "chestPrefab", Chest(panel.transform));
            Parts(panel, "canvas");
            Activate(panel);
            var wheel = TimedButton<MarafonButton>("marafon_btn");
            Assert.True(wheel.GetComponent<Button>().interactable);
            // A snapshot of the full character JSON shows whether a click changed any data.
            var before = CharacterData.Instance.GetFullStringJsonData();

            Click(wheel.GetComponent<Button>());

            // Right after the spin, the time left lies between four hours less one minute and four
            // hours, which allows for time passing during the test.
            Assert.InRange(CharacterData.Instance.WheelElapsed, TimeSpan.FromHours(4) - TimeSpan.FromMinutes(1), TimeSpan.FromHours(4));
            Assert.NotEqual(before, CharacterData.Instance.GetFullStringJsonData());
            // After 1.5 seconds the panel shows a single opened chest, the wheel is disabled, and
            // its text is the time left in the helper's format.
            RunFor(1.5f);
            var shown = panel.GetComponentsInChildren<ChestButton>().Single(o => o.gameObject.activeSelf);
            Assert.True(shown.IsOpened);
            Assert.False(wheel.GetComponent<Button>().interactable);
            Assert.Equal(DalriVex.FlatArmy2.Helper.FormatTimeSpan(CharacterData.Instance.WheelElapsed), wheel.TextContent.text);

            var after = CharacterData.Instance.GetFullStringJsonData();
            // A click during the cooldown must leave the character data unchanged.
            Click(wheel.GetComponent<Button>());
            Assert.Equal(after, CharacterData.Instance.GetFullStringJsonData());
        }

        [Fact]
        public void TheWheelsRewardIsInTheLocalSaveASecondLater()
        {
            StartInHangar();
            var wheel = TimedButton<MarafonButton>("marafon_btn");

            Click(wheel.GetComponent<Button>());
            RunFor(1.5f);

            // Compares the in-memory tags with a save loaded from storage 1.5 seconds after the
            // spin.
            Assert.Equal(CharacterData.Instance.GetCurrency(CurrencyEnum.Tags), new AccountManager().TryToLoadData().GetCurrency(CurrencyEnum.Tags));
        }

        [Fact]
        public void AWatchedVideoGivesGoldOnceACooldownAndNoVideoGivesANotice()
        {
            StartInHangar();
            var video = TimedButton<VideoAdsButton>("video_ads_btn");
            var boxes = MessageBoxes();
            var rewards = new List<ZEventArgs>();
            Model.EventManager.AddEvent("show_reward_window", a => rewards.Add(a));
            var gold = Gold;

            // With no TestResult set, a click gives the not-available notice and no gold. A
            // Skipped result gives no gold either.
            Click(video.GetComponent<Button>());
            Assert.Equal(L._("ads_is_not_available_now"), boxes.Single().Text);
            Assert.Equal(gold, Gold);

            Advertisement.TestResult = ShowResult.Skipped;
            Click(video.GetComponent<Button>());
            Assert.Equal(gold, Gold);

            Advertisement.TestResult = ShowResult.Finished;
            Click(video.GetComponent<Button>());
            Assert.Equal(gold + StuffHolder.Stats.GoldForVideo, Gold);
            Assert.Equal(3f, rewards.Single().Args[1]);
            // After the reward, the cooldown disables the button, and a further click adds
            // nothing.
            RunFor(1.5f);
            Assert.False(video.GetComponent<Button>().interactable);
            Click(video.GetComponent<Button>());
            Assert.Equal(gold + StuffHolder.Stats.GoldForVideo, Gold);
        }

        [Fact]
        public void RewardsShowOneAtATimeAndTheWindowReportsItsClose()
        {
            StartInHangar();
            var text = BuildRewardWindow().GetComponentInChildren<RewardWindowInfo>(true).Text;
            var closed = new List<ZEventArgs>();
            Model.EventManager.AddEvent("on_closed_reward_window", a => closed.Add(a));
            var shown = new List<string>();
            // Each state change is recorded: when the window opens, the text it shows; when it
            // closes, "closed".
            Model.EventManager.AddEvent("change.reward_window_state", a => shown.Add((bool)a.Args[1] ? text.text : "closed"));

            // Two rewards are queued. After half a second only the first is showing, since the
            // second waits until the first has closed.
            Main.Send("show_reward_window", null, new List<IDisplayItem> { new CurrencyItem(CurrencyEnum.Gold, 5), new CurrencyItem(CurrencyEnum.Tags, 7) });
            RunFor(0.5f);
            Assert.Equal(new[] { "5" }, shown);

            // Allows up to 10 seconds for the queue to run through: gold 5, then tags 7, then the
            // close.
            Assert.True(RunUntil(() => closed.Count > 0, 10));
            Assert.Equal(new[] { "5", "7", "closed" }, shown);
        }

        [Fact]
        public void ARatedWinsNewLevelsAndEloStepShowInThePopUpBackInTheHangar()
        {
            StartInHangar();
            var popup = Make<LevelupPopupWindow>();
            Parts(popup, "header", "iconObject", "itemIcon", "particles", "rewardContainer", "rewardPrefab", "characterLevelup", "skillgroupLevelup", "weaponLevelup");
            Parts(popup.GetComponentInChildren<CharacterLevelup>(true), "progressBar", "flash", "level");
            Parts(popup.GetComponentInChildren<RewardInfo>(true), "imageObject", "imageTextObject", "textObject", "textFull", "iconFull", "icon", "label");
            Activate(popup);
            RunFor(0.1f);
            // The character starts at level 5 with Elo 140; the match's roomElo is also 140.
            CharacterData.Instance.Info.Level = 5;
            CharacterData.Instance.Info.Rating.Elo = 140;
            var stat = new EndGameStat { gameType = GameTypeEnum.RatingDeathmatch, roomElo = 140, actions = new ActionsTracker() };
            stat.localPlayer = new EndGamePlayerStat { nickname = "Tester" };
            stat.players = new List<EndGamePlayerStat> { stat.localPlayer, new EndGamePlayerStat { nickname = "Enemy" }, new EndGamePlayerStat { nickname = "Bot" } };
            // One action that gives a positive experience reward is recorded with a large value,
            // so the experience gained takes the character through more than one level (to 6 and
            // then 7 below).
            stat.actions.AddAction(StuffHolder.Stats.ExpRewardsPlayer.First(o => o.Value > 0).Key, -1, 100000);
            CharacterDataLayer.ApplyCombatStats(stat);

            // Entering the hangar state raises the pop-up as the blocking window.
            // CharacterLevelUpInfo is already cleared, so the pop-up has taken the level-up data.
            Main.Instance.StateMachine.ChangeState("HangarState");
            Assert.Same(popup, Model.Get("blocking_window"));
            Assert.Null(Model.Get(LevelupPopupWindow.Fields.CharacterLevelUpInfo));

            var header = popup.GetComponentsInChildren<Text>(true).First(o => o.name == "header");
            var level = popup.GetComponentInChildren<CharacterLevelup>(true).GetComponentsInChildren<Text>(true).Single();
            var shown = new List<string>();
            // Each pass records the header together with either the level text or the reward
            // labels, then closes the pop-up. The cap of 5 stops a pop-up that never closes from
            // looping forever.
            while (Model.GetBool(LevelupPopupWindow.Fields.LevelupPopupWindowState) && shown.Count < 5)
            {
                var rewards = popup.GetComponentsInChildren<RewardInfo>().Select(o => o.label.text);
                shown.Add(header.text + " " + (level.gameObject.activeInHierarchy ? level.text : string.Join(" ", rewards)));
                Main.Send(LevelupPopupWindow.Events.CloseLevelupPopupWindow);
                RunFor(0.5f);
            }
            var newLevel = L._("got_new_level");
            // Expects two level-up pop-ups followed by one rating pop-up, which shows
            // RatingInfo(150)'s rank name and +100. Afterwards no blocking window remains.
            Assert.Equal(new[] { newLevel + " 6", newLevel + " 7", new RatingInfo(150).RankName + " +100" }, shown);
            Assert.Null(Model.Get("blocking_window"));
        }
    }
}
