/*
 * Assigns the main camera as the Canvas's world camera each time the component is enabled, in edit
 * mode as well as play mode.
 */
namespace DalriVex.FlatArmy2
{
    using UnityEngine;

    [ExecuteInEditMode]
    public class CanvasSetCamera : MonoBehaviour
    {
        private void OnEnable()
        {
            Canvas cvs = this.GetComponent<Canvas>();
            cvs.worldCamera = Camera.main;
        }
    }
}
