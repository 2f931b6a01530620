/*
 * A text label built by string.Format from format and the current model values of every field in
 * dataValues, rebuilt when any of them changes. Awake caches the Text before Start binds the
 * fields and renders.
 */
using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    class StringFormatControl : BaseBindableBehaviour
    {
        public string format;
        public string[] dataValues;

        public bool capslock;

        protected Text text;

        protected void Awake()
        {
            this.text = this.gameObject.GetComponent<Text>();
        }

        protected void Start()
        {
            foreach (var item in this.dataValues)
            {
                this.BindChangeField(item, this.OnValuesChange);
            }

            this.OnValuesChange();
        }

        protected void OnValuesChange()
        {
            try
            {
                // The values are passed as strings in dataValues order, so {0} is the first field.
                var formatted = string.Format(this.format, this.dataValues.Select(o => Model.Get(o).ToString()).ToArray());
                if (this.capslock)
                {
                    formatted = formatted.ToUpper();
                }

                this.text.text = formatted;
            }
            catch
            {
                // Logs the format and field names for context, then rethrows so the original
                // exception still surfaces.
                if (this.dataValues != null)
                {
                    Debug.LogError(this.format + " " + this.dataValues.ToStringCustom(", "));
                }
                else
                {
                    Debug.LogError(this.format + " doesnt have values");
                }

                throw;
            }
        }
    }
}
