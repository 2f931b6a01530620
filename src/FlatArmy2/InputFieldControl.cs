/*
 * Only writes text into the model. A later Model change under dataName is not pushed back into the
 * field, because only onValueChanged is listened to. Start binds the enabled flag and applies it
 * once, so a value set before Start still takes effect.
 */
using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Input field mirrored into the model: its text goes to Model[dataName] on every change, and
    /// Model[DatanameEnabled] sets whether it can be edited.
    /// </summary>
    [RequireComponent(typeof(InputField))]
    public class InputFieldControl : BaseBindableBehaviour
    {
        public string dataName = string.Empty;

        private InputField inputField;

        public string DatanameEnabled
        {
            // For dataName "nick" this key is "nick_enabled".
            get { return dataName + "_enabled"; }
        }

        public InputField InputFieldConponent
        {
            get
            {
                // Fetched on first use and cached, so it works even when called before Start.
                if (inputField == null)
                {
                    inputField = GetComponent<InputField>();
                }
                return inputField;
            }
        }

        private void Start()
        {
            InputFieldConponent.onValueChanged.AddListener(OnTextChanged);
            BindChangeField(DatanameEnabled, OnEnabledChanged);
            OnEnabledChanged();
        }

        private void OnTextChanged(string text)
        {
            Model.Set(dataName, text);
        }

        private void OnEnabledChanged()
        {
            // A key that was never set counts as enabled, through the default of true.
            InputFieldConponent.interactable = Model.GetBool(DatanameEnabled, true);
        }
    }
}
