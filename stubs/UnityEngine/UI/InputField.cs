// Stand-in for Unity's UnityEngine.UI.InputField: text set in code goes through onValidateInput
// character by character, like typed text, and fires onValueChanged when it changes.
using System.Text;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string content = string.Empty;

        public OnValidateInput onValidateInput { get; set; }

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        /// <summary>
        /// Nothing in this stub ever invokes onEndEdit, unlike Unity, which fires it when editing
        /// ends.
        /// </summary>
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        // 0 means no limit.
        public int characterLimit { get; set; }

        public string text
        {
            get { return content; }
            set
            {
                var next = new StringBuilder();
                foreach (var ch in value ?? string.Empty)
                {
                    // Refused characters don't count toward the limit here, while Unity validates
                    // only the value's first characterLimit characters.
                    if (characterLimit > 0 && next.Length >= characterLimit)
                    {
                        break;
                    }
                    // A validator returns '\0' to refuse a character.
                    var accepted = onValidateInput != null ? onValidateInput(next.ToString(), next.Length, ch) : ch;
                    if (accepted != '\0')
                    {
                        next.Append(accepted);
                    }
                }
                var result = next.ToString();
                if (result == content)
                {
                    return;
                }
                content = result;
                onValueChanged.Invoke(content);
            }
        }
    }
}
