using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// The screen that covers a scene change: shown before a load, hidden once the new scene is
    /// ready. Only its state is kept; nothing is drawn.
    /// </summary>
    public class SceneLoadingFader : MonoBehaviour
    {
        public static bool IsShown { get; private set; }

        public static void Show()
        {
            IsShown = true;
        }

        public static void Hide()
        {
            IsShown = false;
        }
    }
}
