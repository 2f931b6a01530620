/*
 * Holds references, filled in the Inspector, to the parts of the message box prefab. MessageBox
 * reads and drives these parts after it instantiates the prefab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
    class MessageInfo : MonoBehaviour
    {
        public Canvas canvas;
        public Text Text;
        public CanvasGroup group;
        public GameObject Loading;
        public ButtonControl ButtonPrefab;
        public RectTransform Recttransform;
        public AnimationCurve Animation;
        public VerticalLayoutGroup VerticalGroup;
    }
}
