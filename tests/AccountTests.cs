using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalriVex.Center;
using DalriVex.Center.SimpleJSON;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FSM;
using Facebook.Unity;
using UnityEngine;
using Xunit;

namespace DalriVex.Tests
{
    public class AccountTests : GameTest
    {
        readonly string deviceId = SystemInfo.deviceUniqueIdentifier;

        public AccountTests()
        {
            StartBackend();
            FB.TestUserId = null;
            FB.LogOut();
        }

        public override void Dispose()
        {
            FB.TestUserId = null;
            FB.LogOut();
            SystemInfo.deviceUniqueIdentifier = deviceId;
            CharacterData.Instance = null;
            CharacterDataLayer.Manager = null;
            base.Dispose();
        }

        /// <summary>
        /// First run to the hangar: the tutorial left, a nickname registered in the window, the
        /// character uploaded.
        /// </summary>
        CharacterData RegisterToHangar(string nickname)
        {
            GameRun.StartToRegistration(RunUntil);
            GameRun.Register(GameRun.RegisterWindow(), nickname);
            Assert.True(RunUntil(() => GameRun.State == "HangarState"));
            Assert.True(RunUntil(() => CharacterData.Instance.IsSendedToServer));
            return CharacterData.Instance;
        }

        /// <summary>
        /// The next start of the game, on the same device or another one.
        /// </summary>
        void NextRun(string dataPath)
        {
            EngineLoop.Reset();
            Application.persistentDataPath = dataPath;
            CharacterData.Instance = null;
        }

        [Fact]
        public void ARegisteredNicknameLogsInWithTheSavedCredentialsOnTheNextRun()
        {
            var data = RegisterToHangar("Tester");
            var pair = data.Info.Credentials.Pair;

            // The local save gone, the credentials files fetch the account from the server.
            NextRun(DataPath);
            PlayerPrefs.DeleteAll();
            GameRun.Start();
            Assert.True(RunUntil(() => GameRun.State == "HangarState", 30));

            Assert.Equal(pair, File.ReadAllText(Path.Combine(DataPath, "creds.txt")));
            Assert.Equal(pair, File.ReadAllText(Path.Combine(DataPath, "creds.bkp")));
            Assert.Equal("Tester", Backend.FindAccount(data.Info.pid).Nickname);
            Assert.Equal("Tester", CharacterData.Instance.Info.Nickname);
            Assert.Equal(pair, CharacterData.Instance.Info.Credentials.Pair);
            Assert.Equal(data.ArmoryInfo.Weapons.Count, CharacterData.Instance.ArmoryInfo.Weapons.Count);
        }

        [Fact]
        public void AnUploadTheServerRefusesKeepsTheChangesLocalForTheNextLogin()
        {
            var data = RegisterToHangar("Tester");
            data.ChangeCurrency(CurrencyEnum.Gold, 123);
            var gold = data.GetCurrency(CurrencyEnum.Gold);
            Backend.FindAccount(data.Info.pid).Password = "changed";
            data.IsSendedToServer = true;

            CharacterDataLayer.Manager.Upload(true);
            Assert.True(RunUntil(() => !data.IsSendedToServer));

            NextRun(DataPath);
            GameRun.Start();
            Assert.True(RunUntil(() => GameRun.State == "HangarState", 30));
            Assert.Equal(gold, CharacterData.Instance.GetCurrency(CurrencyEnum.Gold));
            Assert.False(CharacterData.Instance.IsSendedToServer);
        }

        [Fact]
        public void TheServersCopyIsKeptAsTheLocalSaveAlreadySent()
        {
            var data = RegisterToHangar("Tester");
            // Another device's progress reached the server.
            var account = Backend.FindAccount(data.Info.pid);
            var other = CharacterData.Load(JSONNode.Parse(account.Save));
            other.ChangeCurrency(CurrencyEnum.Gold, 500);
            account.Save = other.GetFullStringJsonData();
            var gold = other.GetCurrency(CurrencyEnum.Gold);

            NextRun(DataPath);
            GameRun.Start();
            Assert.True(RunUntil(() => GameRun.State == "HangarState", 30));

            var saved = new AccountManager().TryToLoadData();
            Assert.Equal(gold, saved.GetCurrency(CurrencyEnum.Gold));
            Assert.True(saved.IsSendedToServer);
        }

        [Fact]
        public void AnAccountIsRestoredByItsFacebookIdOnAnotherDevice()
        {
            var data = RegisterToHangar("Tester");
            FB.TestUserId = "fb-42";
            FacebookManager.Login();
            Assert.True(RunUntil(() => Backend.FindAccount(data.Info.pid).Info["facebook_id"]?.GetValue<string>() == "fb-42"));
            data.ChangeCurrency(CurrencyEnum.Gold, 123);
            CharacterDataLayer.Manager.NeedSave(true);
            Assert.True(RunUntil(() => data.IsSendedToServer));
            var gold = data.GetCurrency(CurrencyEnum.Gold);

            // Another device: no save, the register window's Facebook button, the account chosen.
            NextRun(Path.Combine(DataPath, "other-device"));
            FB.LogOut();
            SystemInfo.deviceUniqueIdentifier = "other-device";
            GameRun.StartToRegistration(RunUntil);
            GameRun.RegisterWindow();
            List<AccountInfo> found = null;
            Main.Instance.Data.EventManager.AddEvent("show_account_selector_window", new DZEvent(e => found = (List<AccountInfo>)e.Args[0]));
            Main.Send("facebook_btn", null);
            Assert.True(RunUntil(() => found != null));
            Main.Send("select_account_btn", null, found[0]);
            Assert.True(RunUntil(() => GameRun.State == "HangarState"));

            Assert.Single(found);
            Assert.Equal("Tester", CharacterData.Instance.Info.Nickname);
            Assert.Equal(gold, CharacterData.Instance.GetCurrency(CurrencyEnum.Gold));
            Assert.Equal(data.Info.Credentials.Pair, File.ReadAllText(Path.Combine(DataPath, "other-device", "creds.txt")));
            Assert.Equal(BaseWebClient.GetDeviceId(), Backend.FindAccount(data.Info.pid).DeviceId);
        }

        [Fact]
        public void TheLadderListsTheOtherPlayersOfTheRatingStepBestFirst()
        {
            var data = RegisterToHangar("Tester");
            foreach (var other in new[] { "Alpha:160", "Bravo:290", "Charlie:400", "Delta:150" })
            {
                var account = new DalriVex.Backend.BackendAccount { Pid = other, Password = "x" };
                account.Info["nickname"] = other.Split(':')[0];
                account.Info["rating"] = int.Parse(other.Split(':')[1]);
                Backend.Accounts.Add(account);
            }
            data.Info.Rating.Elo = 200;
            JSONNode reply = null;

            WebClient.RequestLadder(data.Info, 10, true, node => reply = node);

            Assert.True(RunUntil(() => reply != null));
            var names = reply["data"]["result"].Children.Select(o => (string)o["nickname"]).ToList();
            Assert.Equal(new[] { "Bravo", "Alpha" }, names);
        }

        [Fact]
        public void AnAbuseReportAndACustomEventReachTheBackend()
        {
            var data = RegisterToHangar("Tester");

            WebClient.Abuse("Cheater", "room-1");
            Analytics.LogCustomEvent(new Analytics.CraftSchema { CraftResult = "rifle1", CraftType = "Weapon", Rarity = "Common" });

            Assert.True(RunUntil(() => Backend.AbuseReports.Count > 0 && Backend.CustomEvents.Count > 0));
            Assert.Equal("Cheater", (string)Backend.AbuseReports[0]["nickname"]);
            Assert.Equal("room-1", (string)Backend.AbuseReports[0]["room"]);
            Assert.Equal(data.Info.pid, (string)Backend.AbuseReports[0]["from"]);
            Assert.Contains("rifle1", Backend.CustomEvents[0]["fields"].ToJsonString());
        }
    }
}
