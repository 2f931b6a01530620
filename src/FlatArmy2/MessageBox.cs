/*
 * Shows modal messages one at a time. A MessageBoxShow event queues a MessageContent, or updates a
 * message that is already shown or queued. Update takes one message from the queue whenever
 * nothing is shown, fills the window and plays the opening animation through a ContinuesPath. A
 * button press, either a UI click or a mapped input action, queues the closing animation and then
 * a teardown step. The teardown raises MessageBoxClosed with the message id and the index of the
 * button pressed. currentContent is the shared state that marks whether a message is shown, and
 * the Fields.CurrentId data value follows it.
 */
using DalriVex.FSM;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
    public class MessageBox : BaseBindableBehaviour
    {
        public class Events
        {
            /// <summary>
            /// MessageBoxClosed is sent with the message id, the index of the button pressed, and
            /// the content's Content object, in that order.
            /// </summary>
            public const string MessageBoxClosed = "messagebox_closed";
            public const string MessageBoxShow = "messagebox_show";
            public const string MessageBoxButtonNoClosed = "messagebox_button_NO_closed";
        }

        public class Ids
        {
            public const string FatalMsgBox = "fatal";
            public const string NotifyMsgBox = "notify";
            public const string IsNotEnoughGold = "isnt_enough_gold";
            public const string IsGetApartFromWeapon = "get_apart_from_weapon";
            public const string IsNotEnoughTags = "isnt_enough_tags";
            public const string IsNotEnoughGoldNotification = "isnt_enough_gold_notification";
            public const string IsNotEnoughTagsNotification = "isnt_enough_tags_notification";

            public const string PurchaseRequiredSkill = "purchase_required_skill";
            public const string SalvageItem = "salvage_item";
            public const string ChangeLanguage = "change_language";
            public const string BloodWarning = "blood_warning";

            public const string CreateOrRestoreAccount = "create_or_restore_account";
            public const string LeaveSquad = "leave_squad_window";
            public const string InviteQuestion = "invite_question";
            public const string ConfirmQuestReset = "confirm_quest_reset";
            public const string LegacyAccountFailConvertData = "legacy_account_fail_convert_data";
        }

        public static class Fields
        {
            /// <summary>
            /// A key in Main's data that holds the Id of the message now shown. It is reset to null
            /// when the message closes.
            /// </summary>
            public const string CurrentId = "current_messagebox_id";
        }

        private MessageInfo info;
        /// <summary>
        /// Runs the queued steps in order. A step that returns Wait is run again on later frames,
        /// so the animation steps hold back the steps queued after them until they finish.
        /// </summary>
        private ContinuesPath path = new ContinuesPath();
        /// <summary>
        /// Buttons created for the current message, paired with the input action that triggers each
        /// one.
        /// </summary>
        private List<ButtonInfo> currentButtons = new List<ButtonInfo>();
        private MessageContent currentContent = null;

        private class ButtonInfo
        {
            public ButtonInfo(GameObject gameObject, ActionButtonsEnum actionButton, ButtonControl buttonControl)
            {
                GameObject = gameObject;
                ActionButton = actionButton;
                ButtonControl = buttonControl;
            }
            public GameObject GameObject { get; set; }
            public ActionButtonsEnum ActionButton { get; set; }
            public ButtonControl ButtonControl { get; set; }
        }

        /// <summary>
        /// Messages waiting to be shown. Show adds to this queue, and Update shows the entries one
        /// at a time.
        /// </summary>
        private CustomQueue<MessageContent> queue = new CustomQueue<MessageContent>();
        void Start()
        {
            // Instantiates the window prefab under this object and starts it hidden and
            // non-interactive. It only becomes visible when Update shows a message.
            var window = Instantiate(ResourceHolder.Instance.MessageBoxPrefab);
            window.name = "message_box";
            window.transform.SetParentClear(transform);
            info = window.GetComponentInChildren<MessageInfo>();
            info.canvas.enabled = false;
            info.group.interactable = false;

            // The button prefab is a template that SetupWindow clones, so the template itself
            // stays hidden.
            info.ButtonPrefab.gameObject.SetActive(false);

            BindEvent(Events.MessageBoxShow, Show);
            // Each cloned button has this dataName, so pressing any of them reaches ButtonPressed.
            BindEvent("messagebox_button_press", ButtonPressed);
            BindEvent(Events.MessageBoxButtonNoClosed, CloseMessageBoxButtonNo);

            Main.Instance.InputManager.OnActionButtonPressed += OnActionButtonPressed;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the input handler so that Main's input manager no longer calls this box
            // after it is destroyed.
            Main.Instance.InputManager.OnActionButtonPressed -= OnActionButtonPressed;
        }

        private void OnActionButtonPressed(ActionButtonsEnum button)
        {
            // Maps a controller or keyboard action to the first shown button that has the same
            // action. For example, Confirm clicks "yes" in a yes/no message. If no button matches,
            // nothing happens.
            var sel = currentButtons.FirstOrDefault(o => o.ActionButton == button);

            if (sel != null)
            {
                sel.ButtonControl.Click();
            }
        }

        void Update()
        {
            // Advances the steps that are running before checking the queue, so a setup step
            // queued earlier can run and set currentContent first.
            path.Update();

            // A new message is only taken while none is shown. The setup step fills the window
            // with alpha 0 and scale 0, and OpenDelegate then animates it in.
            if (queue.Count > 0 && currentContent == null)
            {
                var content = queue.Dequeue();
                path.Add(new DContinueVoidAction(() =>
                {
                    info.canvas.enabled = true;
                    info.group.interactable = true;
                    info.group.alpha = 0;
                    info.Recttransform.localScale = Vector3.zero;
                    currentContent = content;
                    Main.Instance.Data.Set(Fields.CurrentId, currentContent.Id);
                    SetupWindow();
                }));
                path.Add(OpenDelegate);
            }
        }

        void Show(ZEventArgs args)
        {
            // A message whose Id is already queued is moved to the back of the queue with its new
            // content. A message whose Id is the one being shown is refreshed in place and is not
            // queued.
            var content = args.Args[0] as MessageContent;
            var queued = queue.FirstOrDefault(o => o.Id == content.Id);

            if (queued != null)
            {
                queue.Remove(queued);
            }
            else
            {
                if (currentContent != null && currentContent.Id == content.Id)
                {
                    currentContent = content;
                    SetupWindow();
                    return;
                }
            }

            queue.Enqueue(content);
        }

        private string GetCurrentMessageBoxId()
        {
            return currentContent != null ? currentContent.Id : null;
        }

        void ButtonPressed(ZEventArgs args)
        {
            var buttonControl = args.Sender as ButtonControl;
            // Stays -1 if the sender is not one of the current buttons. In that case the box still
            // closes and reports index -1.
            var index = -1;

            for (var i = 0; i < currentButtons.Count; i++)
            {
                if (currentButtons[i].ButtonControl == buttonControl)
                {
                    index = i;
                }
            }

            path.Add(CloseDelegate);
            path.Add(new DContinueVoidAction(() =>
                    {
                        // The check guards against a close step that runs after the message has
                        // already been cleared, for example when two presses queue two close
                        // steps.
                        if (currentContent == null)
                            return;
                        var cId = currentContent.Id;
                        info.canvas.enabled = false;
                        info.group.interactable = false;
                        // The event is sent before CurrentId and currentContent are cleared, so
                        // handlers can still read them.
                        Main.Send(Events.MessageBoxClosed, this, cId, index, currentContent.Content);
                        Main.Instance.Data.Set(Fields.CurrentId, null);
                        currentContent = null;

                        currentButtons.ForEach(o => Destroy(o.GameObject));
                        currentButtons.Clear();
                    }));
        }

        /// <summary>
        /// Closes the message as if its second button had been pressed. It reports index 1, which
        /// is the position of "no" in MessageContent.GetWindowYesNo.
        /// </summary>
        private void CloseMessageBoxButtonNo()
        {
            path.Add(CloseDelegate);
            path.Add(new DContinueVoidAction(() =>
            {
                if (currentContent == null)
                    return;
                var cId = currentContent.Id;
                info.canvas.enabled = false;
                info.group.interactable = false;
                Main.Send(Events.MessageBoxClosed, this, cId, 1, currentContent.Content);
                Main.Instance.Data.Set(Fields.CurrentId, null);
                currentContent = null;
            }));
        }

        void SetupWindow()
        {
            info.Text.text = currentContent.Text;
            // Destroys the buttons of the previous content, or of the earlier version of the same
            // message, before building the new ones.
            currentButtons.ForEach(o => Destroy(o.GameObject));
            currentButtons.Clear();

            if (currentContent.Buttons.Count == 0)
            {
                // The parent of the template is the button row. It is hidden when there are no
                // buttons, as for loading messages.
                info.ButtonPrefab.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                info.ButtonPrefab.transform.parent.gameObject.SetActive(true);
                for (var i = 0; i < currentContent.Buttons.Count; i++)
                {
                    var text = currentContent.Buttons[i].Text;
                    var buttonControl = Instantiate(info.ButtonPrefab);
                    buttonControl.dataName = "messagebox_button_press";
                    // The button text is used as a localization key, so "yes" and "no" are shown
                    // translated.
                    buttonControl.localizationKey = text;
                    buttonControl.transform.SetParentClear(info.ButtonPrefab.transform.parent);
                    var analog = buttonControl.GetComponent<AnalogButtonControl>();
                    analog.ButtonType = currentContent.Buttons[i].Analog;

                    buttonControl.gameObject.SetActive(true);
                    currentButtons.Add(new ButtonInfo(buttonControl.gameObject, analog.ButtonType, buttonControl));
                }
            }

            info.Loading.SetActive(currentContent.ShowLoading);

            // Resizes the window to the height of its laid-out children, so that longer text or
            // loading content still fits.
            var h = info.Recttransform.GetChilds().CalcLayoutHeight(info.VerticalGroup);
            info.Recttransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h);
        }

        private Statuses OpenDelegate(ContinuesPath p)
        {
            return ChangeState(p, true);
        }

        private Statuses CloseDelegate(ContinuesPath p)
        {
            return ChangeState(p, false);
        }

        private Statuses ChangeState(ContinuesPath p, bool state)
        {
            const float maxTime = 0.2f;
            // Progress is DeltaF divided by 0.2 and clamped to 0..1. When closing, it is reversed.
            // For example, a DeltaF of 0.05 gives 0.25 when opening and 0.75 when closing. The
            // animation curve turns that value into the window's scale, and the step returns Wait
            // until DeltaF reaches 0.2.
            var val = Mathf.Clamp01(p.DeltaF / maxTime);
            if (!state)
                val = Mathf.Clamp01(1f - val);

            info.group.alpha = val;
            info.Recttransform.localScale = Vector3.one * info.Animation.Evaluate(val);
            if (p.DeltaF < maxTime)
            {
                return Statuses.Wait;
            }
            return Statuses.Next;
        }
    }

}
