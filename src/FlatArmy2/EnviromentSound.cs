/*
 * Holds audio clips, pitch and volume set in the inspector.
 */
namespace DalriVex.FlatArmy2
{
    using UnityEngine;

    public class EnviromentSound : MonoBehaviour
    {
        public AudioClip[] SoundArray;

        public float pitch;

        public float volume = 1;
    }
}
