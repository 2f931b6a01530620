/*
 * Tests the game's links to outside services through test doubles: store purchases, backend custom
 * events, gamepad input, rewarded ads, analytics, push, the promotion server, local notifications,
 * price formatting and sharing. The constructor clears GameAnalytics' recorded events. Dispose
 * resets the ad result, the purchase approval flag and GAME_PROMO_URL, and stops any promo server,
 * so each test starts from the defaults. StartPromo starts a PromoServer and points GAME_PROMO_URL
 * at it before AddPromo creates SGPromo. One test changes that variable mid-run to send later
 * requests elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DalriVex.Center;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.Promo;
using GameAnalyticsSDK;
using InControl;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

namespace DalriVex.Tests
{
    public class ServicesTests : GameTest
    {
        /// <summary>
        /// Kept so that Dispose can stop the server.
        /// </summary>
        PromoServer promo;

        public ServicesTests()
        {
            GameAnalytics.SentEvents.Clear();
        }

        public override void Dispose()
        {
            // These are shared static test switches; leaving them set would change later tests.
            Advertisement.TestResult = null;
            UnityPurchasing.TestApprovePurchases = false;
            Environment.SetEnvironmentVariable("GAME_PROMO_URL", null);
            if (promo != null)
                promo.Stop();
            base.Dispose();
        }

        /// <summary>
        /// The scene's SGCenter object with analytics started, as the first scene holds it.
        /// </summary>
        static GameObject StartAnalytics()
        {
            var center = new GameObject("SGCenter");
            center.AddComponent<SGAnalytics>();
            // Nothing reaches GameAnalytics before this runs, as
            // DesignEventsAndLoggedErrorsGoToGameAnalyticsOnce checks.
            SGAnalytics.Init();
            return center;
        }

        PromoServer StartPromo()
        {
            promo = PromoServer.Start(0);
            Environment.SetEnvironmentVariable("GAME_PROMO_URL", promo.Url);
            return promo;
        }

        static SGPromo AddPromo()
        {
            // appSgCenterKey is set while the component is added; it is sent to the promotion
            // server as "application".
            return new GameObject("SGCenter").AddComponentWithInit<SGPromo>(p => p.appSgCenterKey = "flatarmy");
        }

        /// <summary>
        /// As the host does; the first run loads the shop from the backend and stops in the tutorial.
        /// </summary>
        static Main StartGame()
        {
            var main = new GameObject("Main").AddComponent<Main>();
            // The first run waits up to 30 for the tutorial combat state, by which point the shop
            // is loaded.
            Assert.True(RunUntil(() => main.StateMachine.StateName == "TutorialCombatState", 30));
            return main;
        }

        [Fact]
        public void TheShopsRealMoneyOffersShowTheSheetsPricesAndAPurchaseIsDeclined()
        {
            StartBackend();
            StartGame();
            var item = StuffHolder.Sales.First(o => o.Key == "gold_550");
            var results = new List<bool>();

            // The price comes from the sheet. The declined purchase calls back once with false and
            // logs PaymentDeclined.
            Assert.Equal("$4.99", item.DisplayPrice);
            IapManager.Buy(item, results.Add);

            Assert.Equal(new[] { false }, results);
            Assert.Contains(Log, l => l.Contains("PaymentDeclined"));
        }

        [Fact]
        public void AnApprovedPurchaseWithAReceiptThatFailsTheLocalCheckIsNotGranted()
        {
            StartBackend();
            StartGame();
            var item = StuffHolder.Sales.First(o => o.Key == "gold_550");
            var gold = CharacterData.Instance.GetCurrency(CurrencyEnum.Gold);
            var results = new List<bool>();
            // Purchases are approved, but the receipt fails the local check: the callback still
            // gets false and the gold stays unchanged.
            UnityPurchasing.TestApprovePurchases = true;

            IapManager.Buy(item, results.Add);

            Assert.Equal(new[] { false }, results);
            Assert.Contains(Log, l => l.Contains("Invalid receipt"));
            Assert.Equal(gold, CharacterData.Instance.GetCurrency(CurrencyEnum.Gold));
            // SGBackend.IAP logs the receipt before sending it to /api/iap2: nothing was sent.
            Assert.DoesNotContain(Log, l => l.Contains("orderReceipt"));
        }

        [Fact]
        public void ACustomEventArrivesAtTheBackendAsItsTableRow()
        {
            StartBackend();
            WebClient.Init();

            // The schema becomes the "craft" table row, with its fields in declared order.
            Analytics.LogCustomEvent(new Analytics.CraftSchema { CraftResult = "ak_47", CraftType = "Weapon", Rarity = "Rare" });

            Assert.True(RunUntil(() => Backend.CustomEvents.Count == 1));
            Assert.Equal("craft", (string)Backend.CustomEvents[0]["table"]);
            Assert.Equal("[\"ak_47\",\"Weapon\",\"Rare\"]", Backend.CustomEvents[0]["fields"].ToJsonString());
        }

        [Fact]
        public void AGamepadCancelSendsBackUnlessAMessageBoxIsOpen()
        {
            var main = new GameObject("Main").AddComponent<Main>();
            // A device named "Wireless Controller" is detected as a PlayStation gamepad.
            var pad = new UnityInputDevice(new UnityUnknownDeviceProfile("Wireless Controller"));
            InputManager.AttachDevice(pad);
            var backs = 0;
            main.Data.EventManager.AddEvent("back", e => backs++);
            main.Data.Set(MessageBox.Fields.CurrentId, null);

            // Action1 sends no back event; Action2 sends exactly one while no message box id is
            // set.
            Press(pad.Action1);
            Press(pad.Action2);
            Assert.Equal(1, backs);
            Assert.Equal(ControlTypeEnum.PlayStationGamepad, main.Data.Get<ControlTypeEnum>(MainInputController.controlTypeKey));

            // With a message box id set, Action2 sends no back event.
            main.Data.Set(MessageBox.Fields.CurrentId, "exit");
            Press(pad.Action2);
            Assert.Equal(1, backs);
        }

        /// <summary>
        /// The button is held for 0.1 s and released for 0.1 s, so both the press and the release
        /// fall in separate frames.
        /// </summary>
        static void Press(InputControl button)
        {
            button.SetPressed(true);
            RunFor(0.1f);
            button.SetPressed(false);
            RunFor(0.1f);
        }

        [Fact]
        public void AFinishedRewardedVideoReachesTheCallbackAndIsLogged()
        {
            StartAnalytics();
            Advertisement.TestResult = ShowResult.Finished;
            ShowResultEnum? result = null;

            // With TestResult set, the video is ready and the callback runs before ShowVideo
            // returns, as the next assert shows.
            Assert.True(SGAds.IsVideoReady(true));
            SGAds.ShowVideo(true, r => result = r, "end_combat");

            Assert.Equal(ShowResultEnum.Finished, result);
            Assert.Contains("design:SGAds:RewardedVideo:end_combat:2", GameAnalytics.SentEvents);
        }

        [Fact]
        public void DesignEventsAndLoggedErrorsGoToGameAnalyticsOnce()
        {
            // Before StartAnalytics nothing is sent.
            Analytics.LogScreen("Reward");
            Assert.Empty(GameAnalytics.SentEvents);

            StartAnalytics();
            Analytics.LogTutorial("Combat", "completed");
            // An empty second part adds no segment, giving "design:Social:FBConnect".
            Analytics.LogSocial("FBConnect", string.Empty);
            Analytics.LogNetwork("Endgame", "HumansInRoom", 3);
            // The repeated error is sent once and the warning not at all.
            Debug.LogError("socket lost");
            Debug.LogError("socket lost");
            Debug.LogWarning("slow frame");

            Assert.Equal(new[] { "design:Tutorial:Combat:completed", "design:Social:FBConnect", "design:Network:Endgame:HumansInRoom:3" },
                GameAnalytics.SentEvents.Where(e => e.StartsWith("design:")));
            var errors = GameAnalytics.SentEvents.Where(e => e.StartsWith("error:")).ToList();
            Assert.Single(errors);
            Assert.StartsWith("error:Error:socket lost", errors[0]);
        }

        [Fact]
        public void PushStartsOnlyWithAnAppIdAndHandsOnReceivedNotifications()
        {
            var center = new GameObject("SGCenter");
            // Without an app id, adding SGNotification leaves OneSignal.Builder unchanged.
            var before = OneSignal.Builder;
            center.AddComponent<SGNotification>();
            Assert.Same(before, OneSignal.Builder);

            // With an app id, the builder takes it, and a received notification is handed on to
            // OnNotificationReceived.
            center.AddComponentWithInit<SGNotification>(n => n.oneSignalAppId = "app-1");
            var received = new List<OSNotification>();
            OneSignal.NotificationReceived handler = received.Add;
            SGNotification.OnNotificationReceived += handler;
            try
            {
                var notification = new OSNotification();
                OneSignal.Builder.notificationReceivedDelegate(notification);

                Assert.Equal("app-1", OneSignal.Builder.appID);
                Assert.Equal(new[] { notification }, received);
            }
            finally
            {
                // The static handler is removed even if an assert fails, so later tests do not
                // collect into this list.
                SGNotification.OnNotificationReceived -= handler;
            }
        }

        [Fact]
        public void APromoOfferIsFetchedFromThePromotionServerWithItsReward()
        {
            var server = StartPromo();
            server.Offers.Add(new PromoOffer { Id = 7 });
            server.Rewards.Add(new PromoReward { CampaignId = 3, Amount = 50 });
            var rewards = new List<int>();
            // Collects each rewardAmount from every batch of received rewards.
            SGPromo.DRewardReceived handler = r => rewards.AddRange(r.Select(o => o.rewardAmount));
            SGPromo.OnRewardReceived += handler;
            try
            {
                AddPromo();

                Assert.True(RunUntil(() => SGPromo.IsPromoReady));
                Assert.Equal(new[] { 50 }, rewards);
                // The start request carries the user id as uuid and the app key as application.
                var start = server.Requests.First(r => r.Key == "/api/start").Value;
                Assert.Equal(SGCenter.GetUserId(), start.Element("uuid").Value);
                Assert.Equal("flatarmy", start.Element("application").Value);
            }
            finally
            {
                SGPromo.OnRewardReceived -= handler;
            }
        }

        [Fact]
        public void AFailedRewardIconDownloadStillLetsThePromoCheckTheServer()
        {
            var server = StartPromo();
            server.MyRewardAmount = 50;
            AddPromo();
            RunFrame();
            // The start request is out; the icon is asked where the server has none.
            Environment.SetEnvironmentVariable("GAME_PROMO_URL", server.Url + "/none");
            Assert.True(RunUntil(() => Log.Contains("Warning: Could not load reward icon")));
            Environment.SetEnvironmentVariable("GAME_PROMO_URL", server.Url);

            // After the failed icon download the promo still sends /api/check within 30.
            Assert.True(RunUntil(() => server.Requests.Any(r => r.Key == "/api/check"), 30));
        }

        [Fact]
        public void ATapOnTheCloseButtonOrOnTheOfferIsReportedToThePromotionServer()
        {
            var server = StartPromo();
            server.Offers.Add(new PromoOffer { Id = 7 });
            server.Offers.Add(new PromoOffer { Id = 8 });
            AddPromo();
            // Both offers must be loaded before either is shown.
            Assert.True(RunUntil(() => Log.Contains("Log: Offer 7 loaded") && Log.Contains("Log: Offer 8 loaded")));
            var results = new List<SGPromo.PromoStatusEnum>();

            // The close button covers the whole 1x1 banner, centred on the 1280x720 screen; a tap beside it takes the offer.
            SGPromo.ShowPromo(results.Add);
            // The first show ends with a tap on the close button and reports Showed; the second
            // ends with a tap beside it, reports Clicked and opens the offer's store link.
            Tap(640, 360);
            SGPromo.ShowPromo(results.Add);
            Tap(5, 5);

            Assert.Equal(new[] { SGPromo.PromoStatusEnum.Showed, SGPromo.PromoStatusEnum.Clicked }, results);
            Assert.Equal("market://details?id=net.example.promoted", Application.LastOpenedUrl);
            Assert.True(RunUntil(() => server.Requests.Count(r => r.Key == "/api/offer") == 2));
            var offers = server.Requests.Where(r => r.Key == "/api/offer").Select(r => r.Value).ToList();
            // The two reports are in flight together, so they may arrive in either order.
            Assert.Equal(new[] { "0", "1" }, offers.Select(o => o.Element("result").Value).OrderBy(r => r));
            Assert.Equal(new[] { "7", "8" }, offers.Select(o => o.Element("campaign").Value).OrderBy(c => c));
            // Both loaded offers have been used, so none is ready.
            Assert.False(SGPromo.IsPromoReady);
        }

        // One ended touch after the banner has faded in, then time for it to fade out.
        static void Tap(float x, float y)
        {
            // 0.5 s lets the banner fade in; the touch lasts exactly one frame and is then
            // cleared.
            RunFor(0.5f);
            Input.TestTouches = new[] { new Touch { position = new Vector2(x, y), phase = TouchPhase.Ended } };
            EngineLoop.RunFrame();
            Input.TestTouches = null;
            RunFor(0.5f);
        }

        [Fact]
        public void APromoServerErrorLeavesNoOfferToShow()
        {
            var server = StartPromo();
            server.Offers.Add(new PromoOffer());
            // The server fails. ShowPromo then reports Skipped at once, and no banner is shown.
            server.Failing = true;
            AddPromo();

            Assert.True(RunUntil(() => Log.Any(l => l.Contains("SGPromo failed"))));
            SGPromo.PromoStatusEnum? status = null;
            SGPromo.ShowPromo(s => status = s);

            Assert.Equal(SGPromo.PromoStatusEnum.Skipped, status);
            Assert.False(SGPromo.IsShowingBanner);
        }

        [Fact]
        public void ANotificationIsScheduledWithThePluginAndCancelledByItsId()
        {
            // SetNotification and CancelNotification are recorded in order as static calls on the
            // notification plugin class, both for id 42.
            Main.UpdateNotification(42, "Your chest is ready", 5);
            SGNotification.CancelNotification(42);

            var calls = AndroidJavaObject.StaticCalls;
            Assert.Equal(new[] { "SetNotification", "CancelNotification" }, calls.Select(c => c.method));
            Assert.All(calls, c => Assert.Equal("net.agasper.unitynotification.UnityNotificationManager", c.className));
            Assert.Equal(new object[] { 42, 301000L, "Flat Army", "Your chest is ready", "Your chest is ready", 1, 1, 1, string.Empty,
                "notify_icon_small", 0xFFFFFF, "net.dalrivex.flatarmy" }, calls[0].args);
            Assert.Equal(new object[] { 42 }, calls[1].args);

            SGNotification.SendRepeatingNotification(TimeSpan.FromSeconds(90), TimeSpan.FromHours(1), "Flat Army", "Daily", Color.white);
            // Seconds become milliseconds: 90 s gives 90000 and one hour gives 3600000.
            Assert.Equal(new object[] { 90000L, 3600000L }, new[] { calls[2].args[1], calls[2].args[5] });
        }

        [Fact]
        public void PricesAreFormattedInTheCurrencysCultureAndUnknownCodesPlainly()
        {
            var formatter = new CurrencyFormatter();

            Assert.Equal("$1,234.56", formatter.FormatCurrency("USD", 1234.56));
            Assert.Equal("£1,234.56", formatter.FormatCurrency("GBP", 1234.56));
            Assert.Equal("$1.235", formatter.FormatCurrency("CLP", 1234.56)); // "es - CL": no decimals in Chile
            // An unknown code falls back to the plain amount followed by the code.
            Assert.Equal("1234.56 XYZ", formatter.FormatCurrency("XYZ", 1234.56));
        }

        [Fact]
        public void SharingOpensTheShareUrlWithEscapedText()
        {
            // The text and the url are query-escaped: spaces become +, & becomes %26, and the
            // url's own : / ? = are escaped too.
            SGSocial.SimpleShareTwitter("Top 1 & more", "http://game.example/p?id=5");

            Assert.Equal("https://twitter.com/intent/tweet?text=Top+1+%26+more&url=http%3A%2F%2Fgame.example%2Fp%3Fid%3D5", Application.LastOpenedUrl);
        }
    }
}
