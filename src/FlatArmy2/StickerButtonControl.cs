using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    using UnityEngine;

    /// <summary>
    /// On-screen stick of one StickerType: the enabled key lets it go (a disabled stick is let go
    /// in InGameInputControl), the visible key shows it, the guide key shows the tutorial hint.
    /// </summary>
    public class StickerButtonControl : BaseBindableBehaviour
    {
        [SerializeField]
        private StickerType type;

        [SerializeField]
        private GameObject guide;

        public static string GetEnabledDataname(StickerType type)
        {
            return "sticker_" + type.ToString().ToLower() + "_enabled";
        }

        public static string GetVisibleDataname(StickerType type)
        {
            return "sticker_" + type.ToString().ToLower() + "_visible";
        }

        public static string GetGuideDataname(StickerType type)
        {
            return "sticker_" + type.ToString().ToLower() + "_guide";
        }

        private void Start()
        {
            BindChangeField(GetEnabledDataname(type), OnEnabledChanged);
            BindChangeField(GetVisibleDataname(type), OnVisibleChanged);
            BindChangeField(GetGuideDataname(type), OnGuideChanged);
            OnVisibleChanged();
            OnGuideChanged();
        }

        private void OnEnabledChanged()
        {
            // A stick that is switched off while held is let go.
            if (!Model.GetBool(GetEnabledDataname(type), true))
            {
                InGameInputControl.Instance.SetStick(type, Vector2.zero, false);
            }
        }

        private void OnVisibleChanged()
        {
            gameObject.SetActive(Model.GetBool(GetVisibleDataname(type), true));
        }

        private void OnGuideChanged()
        {
            if (guide != null)
            {
                guide.SetActive(Model.Get<GuideDirectionEnum>(GetGuideDataname(type)) != GuideDirectionEnum.None);
            }
        }
    }
}
