/*
 * Runs the account registration screen. The player can register a new account with a nickname, or
 * restore an existing account through Facebook. The nickname is filtered one character at a time
 * and checked by length before the register button is enabled. RegisterClick sends the request and
 * maps the status it gets back to a message. The Facebook flow runs through several callbacks:
 * FacebookClick logs in, OnFbLoginResult asks the backend for linked accounts, and
 * OnRestoreCallback opens an account selector. The selector's choice comes back through
 * OnAccountSelected, which moves the account to this device and saves it. The Facebook button's
 * enabled state and text are kept in Model keys, and SetStageFbButton changes them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DalriVex.Center;
using DalriVex.Center.SimpleJSON;
using DalriVex.FlatArmy2.Character;
using Facebook.Unity;
using DalriVex.FSM;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
    public class RegisterWindow : BaseBindableBehaviour
    {
        public Image progressBar;
        public InputFieldControl nickname;
        public ButtonControl registerButton;
        /// <summary>
        /// Set while a register request is pending, so that repeated clicks do not send a second
        /// request.
        /// </summary>
        private bool inProgress;

        private enum FbButtonStage
        {
            ReadyToConnect,
            Connect,
            Connected
        }

        /// <summary>
        /// Error codes of the server's register reply.
        /// </summary>
        private enum Statuses
        {
            OtherError = 1,
            BusyNick = 2,
            BadNick = 3
        }

        void Start()
        {
            inProgress = false;

            BindEvent(registerButton.dataName, RegisterClick);
            BindEvent("facebook_btn", FacebookClick);
            BindEvent("select_account_btn", OnAccountSelected);
            BindChangeField(nickname.dataName, NickChanged);

            // The register button starts disabled. NickChanged enables it once the nickname has a
            // valid length.
            Model.Set(ButtonControl.GetEnabledKey(registerButton.dataName), false);
            Model.Set(ButtonControl.GetVisibleKey(registerButton.dataName), true);
            Model.Set(nickname.DatanameEnabled, true);


            // Every typed character goes through NameLetterValidate before it is inserted.
            nickname.InputFieldConponent.onValidateInput = NameLetterValidate;

            FB.Init(null, null);

            Model.Set(ButtonControl.GetTextKey("facebook_btn"), L._("connect"));

            // When the player backs out of the account selector, this logs out of Facebook and
            // lets them connect again.
            BindEvent("select_accout_back", () =>
            {
                FacebookManager.Logout();
                SetStageFbButton(FbButtonStage.ReadyToConnect);
            });
        }

        void OnAccountSelected(ZEventArgs args)
        {
            var selecteInfo = args.Args[0] as AccountInfo;
            var currentDeviceId = BaseWebClient.GetDeviceId();

            // Asks the backend to bind the chosen account to this device. Only a reply whose
            // result is "ok" leads to SelectAccountComplete. Any other reply, or a parse error,
            // falls through to the failure notification.
            SGBackend.ChangeDeviceId(selecteInfo.Credentials.Base64String, reply =>
            {
                try
                {
                    var json = JSONNode.Parse(reply.ToString());
                    if (json["result"] == "ok")
                    {
                        SelectAccountComplete(selecteInfo, currentDeviceId);
                        return;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                Main.SendNotifyMessage(L.__("fb_account_load_fail", this));
            });
        }

        void SelectAccountComplete(AccountInfo selecteInfo, string currentDeviceId)
        {
            // Clears the current save data first, so nothing from the previous account remains.
            // Then it adopts the selected account, marks it with this device's model and saves it
            // before announcing the restore.
            AccountManager.ClearCurrentSaveData();
            CharacterData.Instance.Info = selecteInfo;
            CharacterData.Instance.Info.Device_Model = SystemInfo.deviceModel;
            CharacterDataLayer.Manager.SaveData();
            Main.Send("register_account_restored", this);
        }

        void OnEnable()
        {
            // The login handler is only attached while the window is enabled, so login results
            // that arrive while it is disabled are not handled here.
            FacebookManager.OnLoginResult += OnFbLoginResult;
        }

        void OnDisable()
        {
            FacebookManager.OnLoginResult -= OnFbLoginResult;

        }

        /// <summary>
        /// ReadyToConnect enables the button with "connect". Connect disables it while a login is
        /// pending. Connected enables it with "logout".
        /// </summary>
        void SetStageFbButton(FbButtonStage stage)
        {
            if (stage == FbButtonStage.ReadyToConnect)
            {
                
                Model.Set(ButtonControl.GetEnabledKey("facebook_btn"), true);
                Model.Set(ButtonControl.GetTextKey("facebook_btn"), L._("connect"));
            }

            if (stage == FbButtonStage.Connect)
            {
                Model.Set(ButtonControl.GetEnabledKey("facebook_btn"), false);
                Model.Set(ButtonControl.GetTextKey("facebook_btn"), L._("connect"));
            }

            if (stage == FbButtonStage.Connected)
            {
                Model.Set(ButtonControl.GetEnabledKey("facebook_btn"), true);
                Model.Set(ButtonControl.GetTextKey("facebook_btn"), L._("logout"));
            }
        }

        void OnFbLoginResult(bool status)
        {
            if (status)
            {
                SetStageFbButton(FbButtonStage.Connected);
                // A successful login without auth info is still treated as a failure. The code
                // logs a warning and then falls through to the failure message.
                if (FacebookManager.AuthInfo != null)
                {
                    SGBackend.RestoreByFacebook(FacebookManager.AuthInfo.Value.Key, 
                        FacebookManager.AuthInfo.Value.Value, OnRestoreCallback);
                    return;
                }
                Debug.LogWarning("FacebookManager.AuthInfo is null");
            }
            Main.SendNotifyMessage(L.__("fb_account_connect_fail", this));
            Model.Set(ButtonControl.GetEnabledKey("facebook_btn"), true);
            SetStageFbButton(FbButtonStage.ReadyToConnect);
        }

        private void OnRestoreCallback(JSONNode node)
        {
            Debug.LogWarning("OnRestoreCallback: " + node);
            try
            {
                Model.Set(ButtonControl.GetEnabledKey("facebook_btn"), true);
                var result = new List<AccountInfo>();

                // A null reply produces an empty list, which is reported as "account not found".
                if (node != null)
                {
                    JSONNode data = node["data"];
                    // Each child of data.result is read as one account, and the player picks among
                    // them in the selector window.
                    foreach (JSONNode child in data["result"].Children)
                    {
                        var info = new AccountInfo();
                        info.LoadFromJson(child);
                        result.Add(info);
                    }
                }

                if (result.Count == 0)
                {
                    Main.SendNotifyMessage(L.__("fb_account_not_found", this));
                }
                else
                {
                    Main.Send("show_account_selector_window", this, result, L._("select_fb_data"));
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Main.SendNotifyMessage(L.__("fb_account_load_fail", this));
                // If parsing fails, the button goes back to its connect state, so the player can
                // try again.
                SetStageFbButton(FbButtonStage.ReadyToConnect);
            }
        }

        void FacebookClick()
        {
            if (FacebookManager.IsLoggedIn)
            {
                FacebookManager.Logout();
            }
            else
            {
                Model.Set(ButtonControl.GetEnabledKey("facebook_btn"), false);
                SetStageFbButton(FbButtonStage.Connect);
                FacebookManager.Login();
            }
        }

        protected char NameLetterValidate(string text, int pos, char ch)
        {
            // current is the character before the caret and next is the character at the caret,
            // both clamped into range. For empty text they default to a space and a newline, so a
            // name cannot start with an apostrophe or a space.
            var current = text.Length > 0 ? text[Mathf.Clamp(pos - 1, 0, text.Length - 1)] : ' ';
            var next = text.Length > 0 ? text[Mathf.Clamp(pos, 0, text.Length - 1)] : '\n';

            // Letters and digits are always accepted.
            if (char.IsLetter(ch) || char.IsDigit(ch))
            {
                return ch;
            }
            // Only one apostrophe is allowed in a name, and not beside a space or another
            // apostrophe. For example, typing an apostrophe after "Jo" gives "Jo'", and a second
            // apostrophe later is rejected.
            if (ch == '\'' && current != ' ' && current != '\'' && next != '\'' && !text.Contains("'"))
            {
                return ch;
            }
            // A space is only accepted between two other characters, and not next to another space
            // or an apostrophe.
            if (ch == ' ' && current != ' ' && current != '\'' && next != ' ' && next != '\'')
            {
                return ch;
            }
            // Returning the null character makes the Unity InputField drop the typed character.
            return default(char);
        }

        void NickChanged()
        {
            var val = Model.GetString(nickname.dataName, string.Empty).Trim();
            // The length is checked on the trimmed value. For example, "  abc " trims to "abc",
            // which has 3 characters, so the button stays disabled. A value of 4 to 16 characters
            // enables it.
            if (val.Length < 4 || val.Length > 16)
            {
                Model.Set(ButtonControl.GetEnabledKey(registerButton.dataName), false);
                return;
            }
            Model.Set(ButtonControl.GetEnabledKey(registerButton.dataName), true);
        }

        void RegisterClick()
        {
            if (inProgress)
                return;
            inProgress = true;

            var nick = Model.GetString(nickname.dataName, string.Empty).Trim();
            // The nickname field is locked while the request runs and unlocked again only if it
            // fails.
            Model.Set(nickname.DatanameEnabled, false);
            ToggleLoading(true);
            WebClient.Register(nick, (status, info) =>
                    {
                        ToggleLoading(false);
                        inProgress = false;

                        if (info != null && info.IsValid)
                        {
                            Debug.Log("Got new credentials");
                            CharacterData.Instance.SetRegistrationsData(nick, info);
                            CharacterDataLayer.Manager.NeedSave(true);
                            Main.Send("register_completed", this);
                            // The register button stays disabled after success, so the same
                            // nickname is not registered twice.
                            Model.Set(ButtonControl.GetEnabledKey(registerButton.dataName), false);
                        }
                        else
                        {
                            // Statuses 1 to 3 are shown as nickname errors. -1 is shown as a
                            // connection problem. Any other status is shown as a server error
                            // numbered 200 plus the status, so status 7 is shown as 207, and it is
                            // also sent to analytics.
                            if (status == (int)Statuses.OtherError ||
                                status == (int)Statuses.BusyNick ||
                                status == (int)Statuses.BadNick)
                            {
                                Main.SendNotifyMessage(L._("nickname_error"));
                            }
                            else
                            {
                                if (status == -1)
                                {
                                    Main.SendNotifyMessage(L._("bad_connection"));
                                }
                                else
                                {
                                    Main.SendNotifyMessage(L._("server_error", 200 + status));
                                    Analytics.LogLogin("RegisterFail", status.ToString());
                                }
                            }
                            Model.Set(nickname.DatanameEnabled, true);
                        }
                    }
                );
        }

        void ToggleLoading(bool state)
        {
            // The progress bar and the register button swap places: only one of them is visible at
            // a time.
            progressBar.enabled = state;
            Model.Set(ButtonControl.GetVisibleKey(registerButton.dataName), !state);
        }
    }
}
