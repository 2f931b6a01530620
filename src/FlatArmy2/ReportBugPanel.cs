/*
 * Sends a bug report when the send button fires. The trimmed message and the email from the model
 * go through a chain of checks, and each failure posts a localized notice and stops. On success
 * InGameLog.SendLog is called, the main screen is selected and the message field is cleared.
 */
using System;
using UnityEngine;
using DalriVex.FlatArmy2;

namespace DalriVex.FlatArmy2
{
    class ReportBugPanel : BaseBindableBehaviour
    {
        private const string sendButton = "send_report_btn";
        private const string reportMessage = "report_bug_message";
        private const string reportEmail = "report_bug_email";

        void Start()
        {
            BindEvent(sendButton, OnButton);
        }

        void OnButton()
        {
            var message = Model.GetString(reportMessage, string.Empty).Trim();
            var email = Model.GetString(reportEmail, string.Empty);

            // A specific phrase as the message, in either spelling and any case, sends
            // reset_credentials_btn instead of a report, before any other check.
            if (message.ToLower() == "it is a good day to die" || message.ToLower() == "it's a good day to die")
            {
                Main.Send("reset_credentials_btn", this);
                return;
            }

            if (string.IsNullOrEmpty(message))
            {
                Main.SendNotifyMessage(L._("report_bug_message_is_empty"));
                return;
            }

            if (!VerifyEmailAddress(email))
            {
                Main.SendNotifyMessage(L._("report_bug_email_is_invalid"));
                return;
            }
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Main.SendNotifyMessage(L._("bad_connection"));
                return;
            }

            // A send that throws still goes on to the main screen and clears the message, after
            // showing the exception text.
            try
            {
                InGameLog.SendLog(message, email);
                Main.SendNotifyMessage(L._("report_bug_sended_message"));
            }
            catch (Exception e)
            {
                Main.SendNotifyMessage(L._("bad_connection") + "\n" + e.Message);
                Debug.LogException(e);
            }

            Main.Instance.PanelSelect(PanelEnum.MainScreen);
            Model.Set(reportMessage, string.Empty);
        }

        bool VerifyEmailAddress(string address)
        {
            var lastDotIndex = address.LastIndexOf(".");
            var commercialAt = address.IndexOf("@");
            return lastDotIndex > 0 && commercialAt > 0 && commercialAt < lastDotIndex;
        }
    }
}
