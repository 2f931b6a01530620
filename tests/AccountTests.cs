/*
 * Exercises account handling end to end on top of HangarUiTest. Each test first registers a
 * nickname and reaches the hangar. It then changes the local save, the prefs or the accounts
 * Backend holds, and restarts with NextRun or calls the client directly. RunUntil waits on uploads
 * and replies that complete later, so every assert follows a wait on the state it checks. Dispose
 * clears the CharacterData singleton and the data layer manager before the base cleanup, so one
 * test's character and manager never carry into the next.
 */
using System.IO;
using System.Linq;
using DalriVex.Center;
using DalriVex.Center.SimpleJSON;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using Xunit;

namespace DalriVex.Tests
{
    public class AccountTests : HangarUiTest
    {
        public override void Dispose()
        {
            CharacterData.Instance = null;
            CharacterDataLayer.Manager = null;
            base.Dispose();
        }

        /// <summary>
        /// First run to the hangar: the tutorial left, a nickname registered, the character
        /// uploaded.
        /// </summary>
        CharacterData RegisterToHangar(string nickname)
        {
            StartInHangar(nickname);
            // The character counts as registered only once its first upload is marked done. If
            // RunUntil gives up first, the Assert fails the test here rather than later.
            Assert.True(RunUntil(() => CharacterData.Instance.IsSendedToServer));
            return CharacterData.Instance;
        }

        [Fact]
        public void ARegisteredNicknameLogsInWithTheSavedCredentialsOnTheNextRun()
        {
            var data = RegisterToHangar("Tester");
            // This is the credential pair as the client holds it after registration. It is
            // compared below with both files on disk and with the reloaded character.
            var pair = data.Info.Credentials.Pair;

            // The local save gone, the credentials files fetch the account from the server.
            PlayerPrefs.DeleteAll();
            NextRun();

            // Both files under DataPath must hold exactly the pair the first run used.
            Assert.Equal(pair, File.ReadAllText(Path.Combine(DataPath, "creds.txt")));
            Assert.Equal(pair, File.ReadAllText(Path.Combine(DataPath, "creds.bkp")));
            // The nickname must be on the server's account as well as on the character built in
            // the new run.
            Assert.Equal("Tester", Backend.FindAccount(data.Info.pid).Nickname);
            Assert.Equal("Tester", CharacterData.Instance.Info.Nickname);
            Assert.Equal(pair, CharacterData.Instance.Info.Credentials.Pair);
            // The local save was deleted, so equal weapon counts show that the armory, not only
            // the info block, came back from the server.
            Assert.Equal(data.ArmoryInfo.Weapons.Count, CharacterData.Instance.ArmoryInfo.Weapons.Count);
        }

        [Fact]
        public void AnUploadTheServerRefusesKeepsTheChangesLocalAndSendsThemAfterTheNextLogin()
        {
            var data = RegisterToHangar("Tester");
            data.ChangeCurrency(CurrencyEnum.Gold, 123);
            // This is the gold after the change, which the refused upload must not lose.
            var gold = data.GetCurrency(CurrencyEnum.Gold);
            var account = Backend.FindAccount(data.Info.pid);
            var password = account.Password;
            // With the server password changed, Backend refuses the next upload of this account.
            account.Password = "changed";
            // The flag is set to true by hand so that the wait below can see the refused upload
            // turn it back to false.
            data.IsSendedToServer = true;

            CharacterDataLayer.Manager.Upload(true);
            Assert.True(RunUntil(() => !data.IsSendedToServer));

            // Restoring the password lets the login of the next run succeed, after which the kept
            // changes must go out.
            account.Password = password;
            NextRun();
            Assert.Equal(gold, CharacterData.Instance.GetCurrency(CurrencyEnum.Gold));
            // Right after the restart the flag is still false, because the local changes are known
            // to be unsent.
            Assert.False(CharacterData.Instance.IsSendedToServer);
            Assert.True(RunUntil(() => CharacterData.Instance.IsSendedToServer));
            // The server's save, parsed back, must now carry the same gold as the local character.
            Assert.Equal(gold, CharacterData.Load(JSONNode.Parse(account.Save)).GetCurrency(CurrencyEnum.Gold));
        }

        [Fact]
        public void TheServersCopyIsKeptAsTheLocalSaveAlreadySent()
        {
            var data = RegisterToHangar("Tester");
            // Another device's progress reached the server.
            var account = Backend.FindAccount(data.Info.pid);
            // The server copy is loaded, given 500 more gold and written back, so it differs from
            // what this device saved.
            var other = CharacterData.Load(JSONNode.Parse(account.Save));
            other.ChangeCurrency(CurrencyEnum.Gold, 500);
            account.Save = other.GetFullStringJsonData();
            var gold = other.GetCurrency(CurrencyEnum.Gold);

            NextRun();

            // A fresh AccountManager reads back the local save left after the restart. It must
            // hold the server's gold and already be marked as sent.
            var saved = new AccountManager().TryToLoadData();
            Assert.Equal(gold, saved.GetCurrency(CurrencyEnum.Gold));
            Assert.True(saved.IsSendedToServer);
        }

        /// <summary>
        /// A special offer whose armour set has left the data gets another at the login, and the
        /// new choice reaches the server: the next start shows the same set.
        /// </summary>
        [Fact]
        public void AnOffersNewSetIsSavedWhenItsOldSetHasLeftTheData()
        {
            var data = RegisterToHangar("Tester");
            // Single throws unless exactly one sale has the key starter_pack, so the test stops
            // early if the data changes that.
            var id = StuffHolder.Sales.Single(o => o.Key == "starter_pack").Id;
            var account = Backend.FindAccount(data.Info.pid);
            var save = CharacterData.Load(JSONNode.Parse(account.Save));
            // The server save gets an armour group name the data does not hold.
            save.SpecialOfferInfo[id] = new OfferItemsInfo { ArmoreGroup = "gone" };
            account.Save = save.GetFullStringJsonData();

            NextRun();
            var set = CharacterData.Instance.SpecialOfferInfo[id].ArmoreGroup;
            // After the login the offer must hold some other group.
            Assert.NotEqual("gone", set);
            Assert.True(RunUntil(() => CharacterData.Instance.IsSendedToServer));
            // Once uploaded, the server's save carries that same replacement, so the next start
            // would show it too.
            Assert.Equal(set, CharacterData.Load(JSONNode.Parse(account.Save)).SpecialOfferInfo[id].ArmoreGroup);
        }

        [Fact]
        public void TheLadderListsTheOtherPlayersOfTheRatingStepBestFirst()
        {
            var data = RegisterToHangar("Tester");
            // Each entry is nickname:rating. Splitting on the colon gives Alpha 160, Bravo 290,
            // Charlie 400 and Delta 150.
            foreach (var other in new[] { "Alpha:160", "Bravo:290", "Charlie:400", "Delta:150" })
            {
                var account = new DalriVex.Backend.BackendAccount { Pid = other, Password = "x" };
                account.Info["nickname"] = other.Split(':')[0];
                account.Info["rating"] = int.Parse(other.Split(':')[1]);
                Backend.Accounts.Add(account);
            }
            // With the player at 200, only Bravo (290) and Alpha (160) are expected back, best
            // first. Charlie (400), Delta (150) and the player himself must not appear.
            data.Info.Rating.Elo = 200;
            JSONNode reply = null;

            // The callback only stores the reply. RunUntil below waits for it, so the request may
            // answer after this call returns.
            WebClient.RequestLadder(data.Info, 10, true, node => reply = node);

            Assert.True(RunUntil(() => reply != null));
            // This reads data.result of the reply as a list of nicknames in the order the server
            // sent them.
            var names = reply["data"]["result"].Children.Select(o => (string)o["nickname"]).ToList();
            Assert.Equal(new[] { "Bravo", "Alpha" }, names);
        }

    }
}
