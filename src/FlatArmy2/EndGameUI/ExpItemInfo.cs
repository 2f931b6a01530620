/*
 * Shows one experience entry as an icon with its amount in text; for example, 150 displays as
 * "150".
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2.EndGameUI
{
    public class ExpItemInfo : MonoBehaviour
    {
        [SerializeField]
        private Image icon;

        [SerializeField]
        private Text text;

        public void Setup(Sprite image, int exp)
        {
            icon.sprite = image;
            text.text = exp.ToString();
        }
    }
}
