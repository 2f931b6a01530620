/*
 * A fill bar driven by a float model field. A second easer image trails the main fill, and an
 * optional cursor follows the fill edge. OnChange stores the target. Without LerpUp the main bar
 * jumps straight to it, and with LerpUp Update eases it in. Each frame the main fill closes on the
 * target and the easer closes on the main fill, each by Time.deltaTime × 5 of the remaining gap.
 */
using DalriVex.FSM;
namespace DalriVex.FlatArmy2
{
    using UnityEngine;
    using UnityEngine.UI;

    class ViewBarController : BaseBindableBehaviour
    {
        public string dataname = string.Empty;
        public Image Bar;
        public Image BarEaser;
        public bool LerpUp;
        public Image Cursor;

        protected float easerValue;
        protected float mainValue;
        protected float mainValueOrigin;

        void Start()
        {
            this.BindChangeField(this.dataname, this.OnChange);
            this.Bar.fillAmount = 0;
            this.BarEaser.fillAmount = 0;
            this.easerValue = 0;
        }

        private void OnChange()
        {
            // A missing field reads as 1, which is a full bar.
            this.mainValueOrigin = Model.GetFloat(this.dataname, 1);
            if (!this.LerpUp)
            {
                this.mainValue = this.mainValueOrigin;
                Bar.fillAmount = this.mainValueOrigin;
            }
        }

        void Update()
        {
            this.mainValue = Mathf.Lerp(this.mainValue, this.mainValueOrigin, Time.deltaTime * 5f);
            this.Bar.fillAmount = this.mainValue;
            this.easerValue = Mathf.Lerp(this.easerValue, this.Bar.fillAmount, Time.deltaTime * 5f);
            this.BarEaser.fillAmount = this.easerValue;
            if (this.Cursor != null)
            {
                var width = (this.Cursor.transform.parent as RectTransform).rect.width;
                // The cursor x is minus the fill times the parent width. For example, a fill of
                // 0.25 in a 400-wide parent gives -100.
                this.Cursor.rectTransform.anchoredPosition = new Vector2(-1 * (Bar.fillAmount * width), 0);
            }
        }
    }
}
