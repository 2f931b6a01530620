/*
 * Drives account setup through hand-built windows. RegisterWindow's nickname field writes a
 * filtered value into the shared Model, and its button sends the request to the test backend. The
 * state machine is then followed to the hangar. Further tests cover a refused nickname and the
 * restoring of a Facebook-linked account on a new data folder through SelectAccountWindow. Each
 * test first starts the game up to registration and only then builds the window.
 */
using System.Collections.Generic;
using System.Linq;
using DalriVex.Center;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace DalriVex.Tests
{
    /// <summary>
    /// Register window, account selection, legacy notice, bug report and options.
    /// </summary>
    public class HangarAccountTests : HangarUiTest
    {
        /// <summary>
        /// Set by BuildRegisterWindow and used by Type and RegisterEnabled, so the window must be
        /// built before either of them is used.
        /// </summary>
        RegisterWindow register;

        /// <summary>
        /// The register window of the start scene, with its nickname field and buttons.
        /// </summary>
        RegisterWindow BuildRegisterWindow()
        {
            // Each part is created and wired by hand in place of a loaded scene. The nickname's
            // dataName is the Model key that the tests read back.
            register = Make<RegisterWindow>();
            register.nickname = Make<InputFieldControl>();
            register.nickname.dataName = "register_nickname";
            Activate(register.nickname);
            register.registerButton = Button("register_btn");
            register.progressBar = Part<Image>(register);
            Activate(register);
            // Start runs on the next frame, as in a loaded scene.
            EngineLoop.RunFrame();
            return register;
        }

        void Type(string text)
        {
            // Writes the raw text into the input component; the window's filtering shows only in
            // the Model value read afterwards.
            register.nickname.InputFieldConponent.text = text;
        }

        bool RegisterEnabled
        {
            get { return register.registerButton.GetComponent<Button>().interactable; }
        }


        [Fact]
        public void ANewPlayerRegistersANicknameAndGoesToTheHangar()
        {
            StartToRegistration();
            BuildRegisterWindow();

            Type("Bo'b  Smith!");
            // The apostrophe stays, the double space collapses to one, and the trailing
            // punctuation is dropped.
            Assert.Equal("Bo'b Smith", Model.GetString("register_nickname"));
            Assert.True(RegisterEnabled);

            register.registerButton.Click();

            Assert.True(RunUntil(() => StateName == "HangarState", 30), StateName);
            Assert.Equal("Bo'b Smith", CharacterData.Instance.Info.Nickname);
            // Registration created exactly one backend account, and its pid is the one the client
            // now holds.
            var account = Backend.Accounts.Single();
            Assert.Equal(account.Pid, CharacterData.Instance.Info.pid);
        }

        [Fact]
        public void NicknameRulesFilterCharactersAndGateTheButtonByLength()
        {
            StartToRegistration();
            BuildRegisterWindow();

            // No leading space or apostrophe, one apostrophe, no double spaces, letters and digits.
            Type(" 'x'y'z");
            // The leading space and apostrophe are removed, and only the first apostrophe after
            // text is kept.
            Assert.Equal("x'yz", Model.GetString("register_nickname"));
            Type("a b  c '' d$%");
            // Double spaces collapse to one, and the apostrophes and symbols are all removed.
            Assert.Equal("a b c d", Model.GetString("register_nickname"));

            // The button is enabled only for lengths 4 through 16, so 3 and 17 characters both
            // leave it off.
            Type("abc");
            Assert.False(RegisterEnabled);
            Type("abcd");
            Assert.True(RegisterEnabled);
            Type("abcdefghijklmnop");
            Assert.True(RegisterEnabled);
            Type("abcdefghijklmnopq");
            Assert.False(RegisterEnabled);
        }

        [Fact]
        public void ATakenNicknameIsRefusedAndTheFieldUnlocked()
        {
            StartToRegistration();
            // A backend account already holds this nickname, so the server refuses the request.
            Backend.Accounts.Add(new DalriVex.Backend.BackendAccount { Pid = "1", Info = new System.Text.Json.Nodes.JsonObject { ["nickname"] = "Taken" } });
            BuildRegisterWindow();
            var boxes = MessageBoxes();

            Type("Taken");
            register.registerButton.Click();
            // The field locks as soon as the request is sent and unlocks when the refusal arrives.
            Assert.False(Model.GetBool(register.nickname.DatanameEnabled));

            Assert.True(RunUntil(() => boxes.Count > 0));
            Assert.Equal(L._("nickname_error"), boxes.Single().Text);
            Assert.True(Model.GetBool(register.nickname.DatanameEnabled));
            Assert.Equal("RegistrationState", StateName);
        }

        [Fact]
        public void AFacebookAccountIsRestoredThroughTheAccountSelector()
        {
            StartInHangar("Original");
            var pid = CharacterData.Instance.Info.pid;
            // Its uploads are done before the account is linked to Facebook on the server.
            Assert.True(RunUntil(() => CharacterData.Instance.IsSendedToServer));
            RunFor(1f);
            EngineLoop.Reset();
            // The link is written directly on the backend record, so that the Facebook login below
            // finds this account.
            Backend.FindAccount(pid).Info["facebook_id"] = "fb42";
            // Another device: the game starts again on a new data folder.
            Application.persistentDataPath = System.IO.Path.Combine(DataPath, "other");
            StartToRegistration();
            BuildRegisterWindow();

            var selector = Make<SelectAccountWindow>();
            var card = Make<SelectAccountInfo>(selector.transform);
            // The card template gets its four named parts and then becomes the selector's prefab
            // through its infoPrefab field.
            Parts(card, "Nickname", "Level", "Device", "SelectButton");
            Set(selector, "infoPrefab", card);
            Parts(selector, "Description", "canvasObj", "canvasGroup", "enableWindow");
            Activate(selector);

            // The test Facebook login answers with this id, which matches the linked account.
            FB.TestUserId = "fb42";
            Main.Send("facebook_btn");

            var shown = new List<SelectAccountInfo>();
            Assert.True(RunUntil(() => (shown = selector.GetComponentsInChildren<SelectAccountInfo>().Where(o => o.gameObject.activeSelf).ToList()).Count > 0));
            // Only active cards are counted, because the template itself is also made under the
            // selector.
            Assert.Equal("Original", shown.Single().GetComponentsInChildren<Text>().First().text);
            // Out and in again: the selector shows the new answer's card alone.
            Main.Send("facebook_btn");
            Main.Send("facebook_btn");
            // The pause lets the answer to the second login arrive before the cards are read
            // again.
            RunFor(0.5f);
            shown = selector.GetComponentsInChildren<SelectAccountInfo>().Where(o => o.gameObject.activeSelf).ToList();

            // A left-button pointer click on the card's button selects that account.
            shown.Single().GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });

            Assert.True(RunUntil(() => StateName == "HangarState", 30), StateName);
            // The client now holds the original pid and nickname rather than those of a new
            // registration.
            Assert.Equal(pid, CharacterData.Instance.Info.pid);
            Assert.Equal("Original", CharacterData.Instance.Info.Nickname);
        }
    }
}
