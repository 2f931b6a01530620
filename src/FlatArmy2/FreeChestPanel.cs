namespace DalriVex.FlatArmy2
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using DalriVex.FSM;

    using UnityEngine;

    /// <summary>
    /// Handles the free chest panel, which displays new rewards and the chest button that they
    /// are sent to.
    /// </summary>
    public class FreeChestPanel : BaseChestWindow
    {
        /// <summary>
        /// The event names.
        /// </summary>
        public static class Events
        {
            /// <summary>
            /// Set/Pop reward window chest panel with chest items.
            /// Shows a chest new chest with free items
            /// </summary>
            public const string ShowRewardChestWindow = "show_reward_chest";
        }

        [SerializeField]
        private CanvasGroup canvas;
        private bool isOpened;

        /// <summary>
        /// The start.
        /// </summary>
        private void Start()
        {
            // Opening is driven only by the event; the panel starts hidden by alpha rather than by
            // deactivating the object, so the event binding stays live.
            this.BindEvent(Events.ShowRewardChestWindow, this.Open);
            this.Hide();
        }

        /// <summary>
        /// The open popup.
        /// </summary>
        /// <param name="args">
        /// The event args.
        /// </param>
        private void Open(ZEventArgs args)
        {
            // A reward event that arrives while a chest is still showing is dropped, not queued.
            if (this.isOpened)
            {
                return;
            }

            // The first event argument must be a List of IDisplayItem; any other type or an empty
            // list is ignored.
            var rewards = args.Args[0] as List<DalriVex.FlatArmy2.Stuff.IDisplayItem>;
            if (rewards == null || rewards.Count <= 0)
            {
                return;
            }
            
            this.isOpened = true;
            this.Show(rewards);
        }

        private void OnChestOpened()
        {
            // Keeps the opened chest on screen for two seconds before hiding and allowing the next
            // event.
            this.Delay(2, this.Hide);
        }

        /// <summary>
        /// Shows the chest panel with rewards.
        /// </summary>
        /// <param name="rewardList">
        /// Reward list. 1..N items
        /// </param>
        private void Show(List<DalriVex.FlatArmy2.Stuff.IDisplayItem> rewardList)
        {
            this.isOpened = true;
            this.canvas.alpha = 1;
            this.SetChestNumber(rewardList, false);
            // The 0.4 second delay lets the panel become visible before the first chest opens;
            // chests must hold at least one entry after SetChestNumber.
            this.Delay(0.4f, () => this.OpenChest(this.chests.First(), true, this.OnChestOpened));
        }

        /// <summary>
        /// The hide.
        /// </summary>
        private void Hide()
        {
            // Hiding only zeroes alpha, so the canvas group may still take input unless configured
            // elsewhere.
            this.canvas.alpha = 0;
            this.isOpened = false;
        }

        /// <summary>
        /// Executes action within delay.
        /// </summary>
        /// <param name="time">
        /// Time in seconds.
        /// </param>
        /// <param name="action">
        /// Action to execute.
        /// </param>
        private void Delay(float time, Action action)
        {
            this.StartCoroutine(this.DelayedCoroutine(time, action));
        }

        /// <summary>
        /// The delayed coroutine.
        /// </summary>
        /// <param name="time">
        /// The time.
        /// </param>
        /// <param name="action">
        /// The action.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerator"/>.
        /// </returns>
        private IEnumerator DelayedCoroutine(float time, Action action)
        {
            yield return new WaitForSeconds(time);
            action();
        }
    }
}
