/*
 * Shows or hides this object from a boolean model field, using a CanvasGroup's alpha, the
 * GameObject's active state, or both. Start applies defaultState at once and adds a CanvasGroup if
 * one is missing. Each change refills a ContinuesPath that Update steps every frame. Showing
 * activates the object directly and then adds a fade-in step. Hiding adds a fade-out step followed
 * by a deactivation step.
 */
using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    using UnityEngine;

    public class UIControl : BaseBindableBehaviour
    {
        public enum UIControlTypeEnum
        {
            CanvasGroup,
            GameObject,
            Both
        }

        private CanvasGroup cgroup;

        public bool defaultState;

        public string dataName;

        public bool controlRaycasts = true;

        public float easingSpeed;

        float desiredAlpha;

        public UIControlTypeEnum controlType;

        ContinuesPath path;

        protected virtual void Start()
        {
            this.path = new ContinuesPath();
            this.BindChangeField(dataName, this.OnFieldChanged);
            if (this.controlType != UIControlTypeEnum.GameObject)
            {
                this.cgroup = base.GetComponent<CanvasGroup>();

                // create canvasgroup if missing
                if (this.cgroup == null)
                {
                    this.cgroup = this.gameObject.AddComponent<CanvasGroup>();
                }

                if (this.controlRaycasts)
                {
                    this.cgroup.blocksRaycasts = this.defaultState;
                    this.cgroup.interactable = this.defaultState;
                }

                this.cgroup.alpha = this.defaultState ? 1 : 0;
            }

            if (this.controlType != UIControlTypeEnum.CanvasGroup)
            {
                this.gameObject.SetActive(this.defaultState);
            }
        }

        void OnFieldChanged()
        {
            var state = Model.Get<bool>(dataName, this.defaultState);
            // This drops any step still pending from the previous change, so a quick toggle fades
            // from the current alpha.
            this.path.Clear();
            if (state)
            {
                if (this.controlType != UIControlTypeEnum.CanvasGroup)
                {
                    // Activation happens here directly instead of as a path step, because Update
                    // does not run on an inactive GameObject.
                    this.gameObject.SetActive(true);
                }
            }

            if (this.controlType != UIControlTypeEnum.GameObject)
            {
                this.desiredAlpha = state ? 1 : 0;
                // Raycasts and interactivity switch at once rather than after the fade, so a
                // hiding panel stops taking clicks immediately.
                if (this.controlRaycasts)
                {
                    this.cgroup.blocksRaycasts = state;
                    this.cgroup.interactable = state;
                }

                this.path.Add(new DContinueAction(() =>
                {
                    if (this.easingSpeed == 0)
                    {
                        this.cgroup.alpha = this.desiredAlpha;
                        return Statuses.Next;
                    }

                    // Each frame moves alpha deltaTime / easingSpeed of the remaining gap. With
                    // easingSpeed 0.2 at 60 fps, that is about 8% per frame.
                    this.cgroup.alpha = Mathf.Lerp(this.cgroup.alpha, this.desiredAlpha, Time.deltaTime / this.easingSpeed);
                    // Within 0.01 counts as arrived. The step returns Next with alpha left at that
                    // near value.
                    if (Mathf.Abs(this.cgroup.alpha - this.desiredAlpha) < 0.01f)
                    {
                        return Statuses.Next;
                    }

                    return Statuses.Wait;
                }));
            }

            if (!state)
            {
                if (this.controlType != UIControlTypeEnum.CanvasGroup)
                {
                    this.path.Add(new DContinueVoidAction(() =>
                    {
                        this.gameObject.SetActive(false);
                    }));
                }
            }
        }

        private void Update()
        {
            this.path.Update();
        }
    }
}
