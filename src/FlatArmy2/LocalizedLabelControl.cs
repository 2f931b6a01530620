/*
 * A label that shows the localized string for localeKey. When dataName is set, the model value it
 * names is passed to L._. The result is upper-cased when capslock is on.
 */
namespace DalriVex.FlatArmy2
{
    class LocalizedLabelControl : StringLabelControl
    {
        public string localeKey;

        protected override void OnValueChange()
        {
            var txt = string.Empty;
            if (string.IsNullOrEmpty(this.dataName))
            {
                txt = L._(this.localeKey);
            }
            else
            {
                var value = Model.Get(this.dataName);
                txt = L._(this.localeKey, value);
            }

            if (this.capslock)
            {
                txt = txt.ToUpper();
            }

            this.text.text = txt;
        }
    }
}
