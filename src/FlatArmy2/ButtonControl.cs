using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// A button driven by the model: a click sends its dataName as an event with the button as
    /// sender, and the keys from GetEnabledKey, GetVisibleKey, GetTextKey, GetBlinkKey and
    /// GetGlowKey set interactable, active, label, blink and glow.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonControl : BaseBindableBehaviour
    {
        public string dataName = string.Empty;

        /// <summary>
        /// Label shown until the text key is set; empty keeps the label as it is.
        /// </summary>
        public string localizationKey = string.Empty;

        public Text TextContent;

        [SerializeField]
        private GameObject glow;

        private Button button;

        public static string GetEnabledKey(string dataName)
        {
            return dataName + "_enabled";
        }

        public static string GetVisibleKey(string dataName)
        {
            return dataName + "_visible";
        }

        public static string GetTextKey(string dataName)
        {
            return dataName + "_text";
        }

        public static string GetBlinkKey(string dataName)
        {
            return dataName + "_blink";
        }

        public static string GetGlowKey(string dataName)
        {
            return dataName + "_glow";
        }

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(Click);
        }

        private void Start()
        {
            if (TextContent != null && !string.IsNullOrEmpty(localizationKey))
            {
                TextContent.text = L._(localizationKey);
            }

            // Bound in Start, so a clone whose dataName is set before it is activated listens to
            // its own keys.
            BindChangeField(GetEnabledKey(dataName), OnEnabledChanged);
            BindChangeField(GetVisibleKey(dataName), OnVisibleChanged);
            BindChangeField(GetTextKey(dataName), OnTextChanged);
            BindChangeField(GetBlinkKey(dataName), OnBlinkChanged);
            BindChangeField(GetGlowKey(dataName), OnGlowChanged);

            OnEnabledChanged();
            OnVisibleChanged();
            OnTextChanged();
            OnBlinkChanged();
            OnGlowChanged();
        }

        public void Click()
        {
            Main.Send(dataName, this);
        }

        // A key that is not in the model leaves the widget as the scene set it.
        private void OnEnabledChanged()
        {
            button.interactable = Model.GetBool(GetEnabledKey(dataName), button.interactable);
        }

        private void OnVisibleChanged()
        {
            gameObject.SetActive(Model.GetBool(GetVisibleKey(dataName), gameObject.activeSelf));
        }

        private void OnTextChanged()
        {
            var text = Model.Get(GetTextKey(dataName));
            if (text != null && TextContent != null)
            {
                TextContent.text = text.ToString();
            }
        }

        private void OnBlinkChanged()
        {
            var image = GetComponent<Image>();
            if (image != null && image.material != null && Model.Get(GetBlinkKey(dataName)) != null)
            {
                // A copy, so the shader values do not change other images sharing the material.
                image.material = new Material(image.material);
                image.material.SetFloat("_effect_enabled", Model.GetBool(GetBlinkKey(dataName)) ? 0.65f : 0f);
            }
        }

        private void OnGlowChanged()
        {
            if (glow != null)
            {
                glow.SetActive(Model.GetBool(GetGlowKey(dataName)));
            }
        }
    }
}
