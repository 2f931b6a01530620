/*
 * Shows the match clock and a final ten-second countdown with an enlarging, fading echo, a tick
 * per second, dimmed game audio and a rising win sound. Awake builds a TimersManager for
 * UpdateTime, which reads the room's ElapsedTime as seconds left and picks the clock text, the
 * countdown or nothing. Update services that manager each frame and animates the countdown from
 * the stored seconds. The lowered listener volume is set back to 1 when there is no room, when the
 * value is negative, or when the timer is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace DalriVex.FlatArmy2 {
    public class GameTimer : BaseBindableBehaviour {
        public const string endgameCounterState = "endgame_counter_state";
        public Text counter;
        public Text counter2;
        public Text timer;
        public AudioClip tickSound;
        public AudioClip winSound;

        [SerializeField]
        public GameObject shadow;

        AudioSource audioSource;

        bool isCounterEnabled = false;
        /// <summary>
        /// Starts at 10 so the first whole second below ten, 9, counts as a change and ticks.
        /// </summary>
        int currentCounterValue = 0;
        /// <summary>
        /// Time of the last tick; the echo animation runs from it over effectDuration.
        /// </summary>
        float counterChangeTime;
        float effectDuration = .3f;

        float secondsLeft;
        int secondsInt;

        protected TimersManager manager;

        string timeLeftString;

        void Awake() {
            manager = new TimersManager(this);

            this.currentCounterValue = 10;

            // The win sound lives on its own tagged object, not under the timer.
            GameObject soundObject = new GameObject("winSound") {
                tag = "StayInEnd"
            };

            this.audioSource = soundObject.AddComponent<AudioSource>();
            // Custom rolloff with a 1000 to 2000 distance range; it ignores listener volume so the
            // dimming below does not silence it.
            this.audioSource.rolloffMode = AudioRolloffMode.Custom;
            this.audioSource.minDistance = 1000f;
            this.audioSource.maxDistance = 2000f;
            this.audioSource.playOnAwake = false;

            this.audioSource.volume = 0;
            this.audioSource.clip = this.winSound;
            this.audioSource.ignoreListenerVolume = true;

            Model.Set(endgameCounterState, false);
            this.counter.text = string.Empty;
            this.counter2.text = string.Empty;
            this.timer.text = string.Empty;
            this.shadow.SetActive(false);
        }

        void Update() {
            this.manager.Service();
            if (this.secondsLeft <= 10 && this.secondsLeft > 0) {
                float step = Mathf.Clamp01((Time.time - this.counterChangeTime) / this.effectDuration);
                // The echo grows from the counter's scale toward three times over 0.3 s while its
                // alpha eases from 1 to 0.
                this.counter2.transform.localScale = Vector3.Lerp(this.counter.transform.localScale, Vector3.one * 3f, step);
                this.counter2.color = new Color(1f, 1f, 1f, Easings.CubicEaseIn(1f - step));

                float volume = Mathf.Clamp01(this.secondsLeft / 10f);
                // At 5 seconds left: volume 0.5, listener 0.2, win sound 0.8; from 3 seconds down
                // the listener is 0 while the win sound keeps rising.
                AudioListener.volume = Mathf.Clamp01(volume - 0.3f);
                volume = 1.2f - volume * 0.8f;
                this.audioSource.volume = volume;
            }

            // The clock string is rebuilt only when the whole second changes; 125.7 becomes 125
            // and shows 02:05.
            if (this.secondsInt != (int)this.secondsLeft) {
                this.secondsInt = (int)this.secondsLeft;
                TimeSpan timeSpan = TimeSpan.FromSeconds(this.secondsInt);
                this.timeLeftString = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
            }
        }

        /// <summary>
        /// The countdown's lowered listener volume does not outlast the timer, which goes with
        /// its scene when the player leaves the match.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            AudioListener.volume = 1;
        }

        /// <summary>
        /// Run through the TimersManager built in Awake rather than called directly.
        /// </summary>
        [TimersManager.Timer(.1f, false)]
        public void UpdateTime() {
            GameRoom currentRoom = Main.Instance.PhotonClient.CurrentRoom;
            if (currentRoom == null) {
                this.timer.text = string.Empty;
                this.counter.text = string.Empty;
                this.counter2.text = string.Empty;
                this.shadow.SetActive(false);
                this.secondsLeft = 0;
                AudioListener.volume = 1;
                return;
            }

            this.secondsLeft = currentRoom.ElapsedTime;
            int wholeSeconds = Mathf.FloorToInt(this.secondsLeft);
            // Values above the match duration show nothing.
            if (this.secondsLeft > Stuff.StuffHolder.Stats.MatchDuration) {
                this.timer.text = string.Empty;
                this.counter.text = string.Empty;
                this.counter2.text = string.Empty;
                this.shadow.SetActive(false);
                this.secondsLeft = 0;
            } else if (this.secondsLeft < 0f) {
                this.counter.text = string.Empty;
                this.counter2.text = string.Empty;
                this.timer.text = string.Empty;
                this.shadow.SetActive(false);
                AudioListener.volume = 1;
            } else if (this.secondsLeft < 10) {
                // Entering the countdown starts the win sound, flags endgame_counter_state in
                // Model and hides the clock, once.
                if (!this.isCounterEnabled) {
                    this.isCounterEnabled = true;
                    if (Options.SoundMusic) {
                        this.audioSource.Play();
                    }
                    Model.Set(endgameCounterState, true);
                    this.timer.text = string.Empty;
                    this.shadow.SetActive(false);
                }

                // Whenever the whole second changes, e.g. 9.4 after 10, the tick plays and the
                // echo restarts from the counter's scale.
                if (this.currentCounterValue != wholeSeconds) {
                    this.currentCounterValue = wholeSeconds;
                    if (Options.SoundEffects) {
                        this.audioSource.PlayOneShot(this.tickSound);
                    }
                    this.counterChangeTime = Time.time;
                    this.counter2.transform.localScale = this.counter.transform.localScale;
                }
                string counterText = wholeSeconds.ToString();
                this.counter.text = counterText;
                this.counter2.text = counterText;
            }
            else {
                this.timer.text = this.timeLeftString;
                if (!this.shadow.activeSelf) {
                    this.shadow.SetActive(true);
                }
            }
        }
    }
}
