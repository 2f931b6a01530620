/*
 * Plays one music clip through a non-spatial AudioSource, following the music option. It is
 * checked each physics step, starting the clip when music is on and silent and stopping it when
 * music is off.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2 {
    public class MusicControl : MonoBehaviour {
        [SerializeField]
        private AudioClip audioClip;

        private int currentIndex = 0;
        private AudioSource source;
        
        [SerializeField]
        private float volume = 1f;

        void Awake() {
            // Without a clip the component disables itself, so FixedUpdate never runs without a
            // source.
            if (this.audioClip == null) {
                Debug.LogError("[MusicControl] clip is empty");
                this.enabled = false;
                return;
            }

            this.source = this.gameObject.AddComponent<AudioSource>();
            this.source.spatialBlend = 0f;
            this.source.volume = this.volume;
            this.source.enabled = true;
            this.source.clip = this.audioClip;
        }

        void FixedUpdate() {
            if (Options.SoundMusic && !this.source.isPlaying) {
                this.source.Play();
            } else if (!Options.SoundMusic && this.source.isPlaying) {
                this.source.Stop();
            }
        }
    }
}
