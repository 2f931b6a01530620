/*
 * Describes one message for MessageBox: its text, its buttons, whether to show a loading
 * indicator, a payload object that is passed back in the close event, and an Id. MessageBox uses
 * the Id to merge or refresh messages that share it. The static factories build the usual shapes:
 * a yes/no message, a single-button message, a loading message and a plain notification.
 */
using DalriVex.Center;
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class MessageContent
    {
        public MessageContent()
        {
            Buttons = new List<ButtonInfo>();
            // The default Id comes from this object's hash code, so messages created without an id
            // get their own Id rather than merging with one another.
            Id = GetHashCode().ToString();
        }

        public string Id { get; set; }

        public string Text { get; set; }

        public List<ButtonInfo> Buttons { get; set; }

        public bool ShowLoading { get; set; }

        public object Content { get; set; }

        /// <summary>
        /// "yes" is at index 0 with Confirm, and "no" at index 1 with Cancel. These indices are
        /// what MessageBoxClosed reports.
        /// </summary>
        public static MessageContent GetWindowYesNo(string id, string text, object content = null)
        {
            return GetWindow(id, text,
                new[]
                {
                    new ButtonInfo("yes", ActionButtonsEnum.Confirm), 
                    new ButtonInfo("no", ActionButtonsEnum.Cancel)
                }, content);
        }

        public static MessageContent GetWindowLoading(string id, string text, object content = null)
        {
            // Has no buttons, so it can only be closed by another event. Unlike GetWindow, it
            // assigns id as given, even when it is null.
            return new MessageContent()
            {
                Text = text,
                Id = id,
                Content = content,
                ShowLoading = true
            };
        }

        public static MessageContent GetWindow(string id,
            string text, IEnumerable<ButtonInfo> buttonsText, object content = null)
        {
            var result = new MessageContent()
            {
                Text = text
            };
            // A null or empty id keeps the hash-based default. This is how GetNotificationWindow
            // gets a separate Id for each notification.
            if (!string.IsNullOrEmpty(id))
            {
                result.Id = id;
            }
            foreach (var info in buttonsText)
            {
                result.Buttons.Add(info);
            }
            result.Content = content;
            return result;
        }

        /// <summary>
        /// Text is a localization key. Analog is the input action that clicks this button through
        /// the input manager.
        /// </summary>
        public class ButtonInfo
        {
            public ButtonInfo(string text, ActionButtonsEnum analog)
            {
                Text = text;
                Analog = analog;
            }

            public string Text { get; set; }
            public ActionButtonsEnum Analog { get; set; }
        }

        public static MessageContent GetWindow(string id, string text, string button, object content)
        {
            return GetWindow(id, text, new[] { new ButtonInfo(button, ActionButtonsEnum.Confirm) }, content);
        }

        public static MessageContent GetWindow(string id, string text, string button)
        {
            return GetWindow(id, text, new[] { new ButtonInfo(button, ActionButtonsEnum.Confirm) }, null);
        }

        public static MessageContent GetNotificationWindow(string text)
        {
            return GetWindow(null, text, "ok");
        }
        
    }
}
