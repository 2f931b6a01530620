/*
 * A text label that shows the model value named by dataName. The companion fields dataName_visible
 * and dataName_color control whether the Text is enabled and what colour it has. When dataName is
 * set, Start binds all three fields and applies each once. When dataName is empty, only the value
 * is rendered, once.
 */
using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    class StringLabelControl : BaseBindableBehaviour
    {
        public string dataName = string.Empty;
        public bool defaultVisible = true;
        public bool capslock;
        protected Text text;
        protected float scaleStart;
        protected float scaleCurrent;

        public static string GetVisibleDataName(string dataName)
        {
            return string.Format("{0}_visible", dataName);
        }

        public static string GetColorDataName(string dataName)
        {
            return dataName + "_color";
        }

        protected virtual void Awake()
        {
            this.scaleStart = this.transform.localScale.x;
            this.scaleCurrent = scaleStart;
            this.text = this.gameObject.GetComponent<Text>();
        }

        protected virtual void Start()
        {
            if (!string.IsNullOrEmpty(this.dataName))
            {
                this.BindChangeField(this.dataName, this.OnValueChange);
                this.BindChangeField(GetColorDataName(this.dataName), this.OnChangeColor);
                this.BindChangeField(GetVisibleDataName(this.dataName), this.OnChangeVisible);

                this.OnChangeVisible();
                this.OnChangeColor();
            }

            this.OnValueChange();
        }

        protected virtual void OnChangeVisible()
        {
            // A missing visibility field falls back to defaultVisible.
            this.text.enabled = Model.GetBool(GetVisibleDataName(this.dataName), this.defaultVisible);
        }

        protected virtual void OnChangeColor()
        {
            // A missing colour field keeps the Text's current colour.
            this.text.color = Model.Get<Color>(GetColorDataName(this.dataName), this.text.color);
        }

        protected virtual void OnValueChange()
        {
            var value = Model.Get(this.dataName);
            var txt = string.Empty;
            // A null value shows as empty text instead of failing on ToString.
            if (value != null)
            {
                txt = value.ToString();
            }

            if (this.capslock)
            {
                txt = txt.ToUpper();
            }

            this.text.text = txt;
        }
    }
}
