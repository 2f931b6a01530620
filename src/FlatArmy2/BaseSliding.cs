using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// A panel that slides in when State turns true and out when it turns false. State is read
    /// again whenever the model key DataName changes. OnStartOpen runs before the slide in,
    /// OnEndClose after the slide out.
    /// </summary>
    public abstract class BaseSliding : BaseBindableBehaviour
    {
        /// <summary>
        /// Where the panel rests while closed, relative to its open position.
        /// </summary>
        [SerializeField]
        protected Vector3 closedOffset = new Vector3(0f, -2000f, 0f);

        [SerializeField]
        protected float slideTime = 0.25f;

        private Vector3 openPosition;

        private Coroutine sliding;

        // Null until the first change, so the first close also runs OnEndClose.
        private bool? shown;

        protected abstract string DataName { get; }

        protected abstract bool State { get; }

        protected virtual void Start()
        {
            openPosition = transform.localPosition;
            BindChangeField(DataName, OnChange);
            OnChange();
        }

        protected virtual void OnChange()
        {
            var state = State;
            if (shown == state)
            {
                return;
            }

            shown = state;
            if (sliding != null)
            {
                StopCoroutine(sliding);
            }

            if (state)
            {
                OnStartOpen();
                Slide(openPosition, null);
            }
            else
            {
                Slide(openPosition + closedOffset, OnEndClose);
            }
        }

        protected virtual void OnStartOpen()
        {
        }

        protected virtual void OnEndClose()
        {
        }

        private void Slide(Vector3 target, Action done)
        {
            if (gameObject.activeInHierarchy)
            {
                sliding = StartCoroutine(SlideRoutine(target, done));
                return;
            }

            transform.localPosition = target;
            if (done != null)
            {
                done();
            }
        }

        private IEnumerator SlideRoutine(Vector3 target, Action done)
        {
            var from = transform.localPosition;
            for (var t = 0f; t < slideTime; t += Time.deltaTime)
            {
                transform.localPosition = Vector3.Lerp(from, target, Easings.QuarticEaseOut(t / slideTime));
                yield return null;
            }

            transform.localPosition = target;
            if (done != null)
            {
                done();
            }
        }
    }
}
