// Stand-in for InControl's InControlManager: updates InputManager every frame.
using UnityEngine;

namespace InControl
{
    public class InControlManager : MonoBehaviour
    {
        void Update()
        {
            InputManager.Update();
        }

        void OnDestroy()
        {
            InputManager.Reset();
        }
    }
}
