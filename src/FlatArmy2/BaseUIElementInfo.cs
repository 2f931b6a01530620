/*
 * Holds lists of Text, Image, GameObject and CanvasGroup references assigned in the inspector, for
 * other code to read.
 */
namespace DalriVex.FlatArmy2
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class BaseUIElementInfo : MonoBehaviour
    {
        public List<Text> Texts;

        public List<Image> Images;

        public List<GameObject> gameObj;

        public List<CanvasGroup> canvasGroups;
    }
}
