/*
 * Spins the attached object steadily around its local Z axis every frame.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class SphereRotator : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {
            // Adds 500 degrees per second of frame time, which at 60 fps is about 8.3 degrees a
            // frame.
            transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x,
                                                       transform.localRotation.eulerAngles.y,
                                                       transform.localRotation.eulerAngles.z + Time.deltaTime * 500.0f);
        }
    }
}
