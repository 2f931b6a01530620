/*
 * Base for screen panels that take direction and action button input only while active. Start
 * binds to the subclass's key and to current_messagebox_id. OnPanelChanged then subscribes both
 * handlers to the InputManager when the panel is enabled and no message box id is set, and
 * unsubscribes them otherwise. For non-keyboard control, SnapTo computes a preferred content
 * position that centres a target in MainScroll, and Update eases the content toward it, going
 * faster the farther away it is. SlideScroll moves scroll content one direction step, clamped to
 * its range.
 */
namespace DalriVex.FlatArmy2
{
    using DalriVex.FSM;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    abstract public class BasePanel : BaseBindableBehaviour
    {
        /// <summary>
        /// This is the step size for each SlideScroll call, multiplied by dir.
        /// </summary>
        protected float speed = 20f;

        protected Vector2 preferScrollPosition;

        /// <summary>
        /// Guards against subscribing the same handlers twice.
        /// </summary>
        private bool isBinded;

        protected abstract bool GetEnabled { get; }

        protected abstract string GetBindKey { get; }

        protected abstract void OnActionButton(ActionButtonsEnum btn);

        protected abstract void OnDirectionButton(DirectionButtonsEnum dir);

        virtual protected ScrollRect MainScroll
        {
            get
            {
                return null;
            }
        }

        virtual protected float AutoScrollSpeed
        {
            get
            {
                return 400f;
            }
        }

        virtual protected void Start()
        {
            this.BindChangeField(this.GetBindKey, this.OnPanelChanged);
            this.BindChangeField("current_messagebox_id", this.OnPanelChanged);

            // A null argument applies the current state at once instead of waiting for the first
            // change.
            this.OnPanelChanged(null);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removing a handler that was never added does nothing for C# events, so this runs
            // whatever isBinded is.
            Main.Instance.InputManager.OnDirectionButtonPressed -= OnDirectionButton;
            Main.Instance.InputManager.OnActionButtonPressed -= OnActionButton;
        }

        virtual protected void OnPanelChanged(ZEventArgs args)
        {
            // Any non-empty message box id suspends input for every panel of this kind.
            var isMessageBox = !string.IsNullOrEmpty(Model.Get<string>("current_messagebox_id"));
            if (!isMessageBox && this.GetEnabled)
            {
                if (!this.isBinded)
                {
                    Main.Instance.InputManager.OnDirectionButtonPressed += this.OnDirectionButton;
                    Main.Instance.InputManager.OnActionButtonPressed += this.OnActionButton;
                    this.isBinded = true;
                }
            }
            else
            {
                Main.Instance.InputManager.OnDirectionButtonPressed -= this.OnDirectionButton;
                Main.Instance.InputManager.OnActionButtonPressed -= this.OnActionButton;

                this.isBinded = false;
            }
        }

        virtual protected void SnapTo(Vector2 target, bool instant = false)
        {
            if (this.MainScroll == null)
            {
                return;
            }

            if (!this.GetEnabled)
            {
                return;
            }

            var content = this.MainScroll.content;
            var view = this.MainScroll.transform as RectTransform;
            var offset = Vector2.zero;
            var scrollRange = content.rect.size - view.rect.size;

            if (Main.Instance.InputManager.ControlType != ControlTypeEnum.Keyboard)
            {
                if (content.rect.size.y <= view.rect.size.y)
                {
                    this.preferScrollPosition.y = offset.y;
                }
                else
                {
                    // On the vertical axis the offset is -target.y minus half the view height. For
                    // example, target.y = -500 in a 300-high view gives 500 - 150 = 350.
                    offset.y = -target.y - view.rect.height / 2;
                    this.preferScrollPosition.y = offset.ClampPositive(scrollRange).y;
                }

                if (content.rect.size.x <= view.rect.size.x)
                {
                    this.preferScrollPosition.x = offset.x;
                }
                else
                {
                    // The horizontal axis uses the opposite sign and is negated around the clamp.
                    // For example, target.x = 500 in a 300-wide view gives -500 + 150 = -350.
                    offset.x = -target.x + view.rect.width / 2;
                    this.preferScrollPosition.x = -(-offset).ClampPositive(scrollRange).x;
                }
                
                // When not instant, Update moves the content toward preferScrollPosition over the
                // following frames.
                if (instant)
                {
                    content.anchoredPosition = this.preferScrollPosition;
                }
            }

            // This runs on every path past the guards, keyboard control included, so any
            // ScrollRect inertia is stopped.
            this.MainScroll.velocity = Vector2.zero;
        }

        virtual protected void Update()
        {
            if (this.MainScroll == null)
            {
                return;
            }

            if (!this.GetEnabled)
            {
                return;
            }

            if (Main.Instance.InputManager.ControlType == ControlTypeEnum.Keyboard)
            {
                return;
            }

            if (Main.Instance.InputManager.ControlType == ControlTypeEnum.Unknown)
            {
                return;
            }

            var distance = Vector2.Distance(this.MainScroll.content.anchoredPosition, this.preferScrollPosition);
            Debug.Log(distance);
            // The speed factor grows with the squared distance. At 800 units away with speed 400,
            // times = 1 + 2² = 5, so the step is 2000 units per second.
            var times = distance / this.AutoScrollSpeed;
            times = 1f + times * times;
            // MoveTowards does not overshoot preferScrollPosition.
            this.MainScroll.content.anchoredPosition = Vector2.MoveTowards(this.MainScroll.content.anchoredPosition, this.preferScrollPosition, Time.deltaTime * this.AutoScrollSpeed * times);
        }

        protected void SlideScroll(ScrollRect scroll, Vector2 dir)
        {
            var content = scroll.content;
            var view = scroll.transform as RectTransform;
            // Skipped only when the content fits the view on both axes; an axis that fits stays
            // put.
            if (content.rect.width <= view.rect.width && content.rect.height <= view.rect.height)
            {
                return;
            }

            // Mathf.Max keeps the range at zero on an axis where the content fits.
            var scrollRange = new Vector2(Mathf.Max(0, content.rect.width - view.rect.width), Mathf.Max(0, content.rect.height - view.rect.height));
            var offset = content.anchoredPosition + dir * this.speed;
            content.anchoredPosition = offset.ClampPositive(scrollRange);
        }

        protected bool TryGetPreviousPanel(ZEventArgs data, out PanelEnum panel)
        {
            // The panel stays None whenever the method returns false.
            panel = PanelEnum.None;

            if (data == null)
            {
                return false;
            }

            // The previous panel is read from the third event argument.
            if (data.Args.Length < 3 || data.Args[2] == null)
            {
                return false;
            }

            // Rejects values that name no PanelEnum member before the cast.
            if (!Enum.IsDefined(typeof(PanelEnum), data.Args[2]))
            {
                return false;
            }

            panel = (PanelEnum)data.Args[2];
            return true;
        }
    }
}
