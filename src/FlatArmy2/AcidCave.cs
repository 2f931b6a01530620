/*
 * Runs a level hazard. Players standing on a trigger button fill a three-second charge, and a full
 * charge starts acid rain that damages everyone in a box zone until the charge drains back to
 * zero. ButtonBehaviour reports trigger events to OnButtonPushed, which keeps the list of
 * pressers. Service rebuilds that list each tick and drives the charge, animations, particles,
 * sounds and damage from it. Awake must run first, as it subscribes to the button and creates the
 * AudioSources that Service plays and stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy2 {

    public class AcidCave : Level {
        public ButtonBehaviour button;
        public Animation[] alarms;
        public Voidzone damageZone;
        public ParticleSystem[] rain;
        public Renderer greenBG;
        public Renderer greenProgress;
        public AudioClip buzzer;

        AudioClip pushSound;

        AudioSource rainSound;
        AudioSource progressSound;

        /// <summary>
        /// Last pressed state handed to the button animation, so push and pull play once per change
        /// rather than every tick.
        /// </summary>
        bool prewStatus = false;
        float damageTime;
        /// <summary>
        /// Charge in seconds, kept in 0..3; it rises while pressed and falls at the same rate
        /// otherwise.
        /// </summary>
        float buttonDuration = 0f;

        List<BasePlayer> playersOnButton = new List<BasePlayer>();
        bool isButtonPressed { get { return this.playersOnButton.Count > 0; } }
        bool buttonPushed = false;
        bool activeRain = false;

        public override void OnDrawGizmos() {
            base.OnDrawGizmos();

            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(this.transform.position + this.damageZone.center, this.damageZone.size);
        }

        public override void Awake() {
            base.Awake();
            this.button.onCollision += this.OnButtonPushed;
            // The material is shared, so the overlay starts fully transparent on every renderer
            // using it.
            Color tmpColor = greenBG.sharedMaterial.GetColor("_color");
            tmpColor.a = 0f;
            greenBG.sharedMaterial.SetColor("_color", tmpColor);
            foreach (ParticleSystem ps in rain) {
                var emissionModule = ps.emission;
                emissionModule.enabled = false;
            }

            this.pushSound = Loader.GetSound("pushbutton");
            this.rainSound = this.gameObject.AddComponent<AudioSource>();
            this.rainSound.clip = Loader.GetSound("acidrain");
            this.rainSound.volume = .8f;
            this.progressSound = this.gameObject.AddComponent<AudioSource>();
            this.progressSound.clip = Loader.GetSound("acid_pump");
            this.progressSound.volume = .5f;
            this.progressSound.loop = this.rainSound.loop = true;
        }

        public override void Service() {
            base.Service();

            // Drops destroyed and dead players each tick so only living ones keep the button
            // pressed.
            this.playersOnButton = new List<BasePlayer>(this.playersOnButton.Where(o => o != null && o.Alive));

            if (this.prewStatus != isButtonPressed) {
                prewStatus = isButtonPressed;
                this.button.animaButton.Play(prewStatus ? "push" : "pull");
                if (this.playersOnButton.Contains(Main.Instance.PhotonClient.LocalPlayer)) {
                    SoundManager.PlayWorldSoundClip(this.button.gameObject, this.pushSound, .7f);
                }
            }

            if (isButtonPressed) {
                this.buttonDuration += Time.deltaTime;
                if (this.buttonDuration < 3f && !this.progressSound.isPlaying) {
                    if (Options.SoundEffects) {
                        this.progressSound.Play();
                    }
                }
            } else {
                this.buttonDuration -= Time.deltaTime;
                if (this.progressSound.isPlaying) {
                    this.progressSound.Stop();
                }
            }
            // Clamping makes the exact comparisons with 3 and 0 below reachable: a charge of 2.99
            // plus a 0.02 frame becomes 3, not 3.01.
            this.buttonDuration = Mathf.Clamp(this.buttonDuration, 0, 3);


            this.greenProgress.sharedMaterial.SetFloat("_phase", 1f - this.buttonDuration / 3f);
            
            if (this.buttonDuration == 3f) {
                if (this.progressSound.isPlaying) {
                    this.progressSound.Stop();
                }
                // Buzzer and alarms fire only on the tick the rain turns on.
                if (!this.activeRain) {
                    this.activeRain = true;
                    this.damageTime = 0f;
                    SoundManager.PlayWorldSoundClip(this.button.gameObject, this.buzzer, .5f);

                    foreach (Animation alarm in alarms) {
                        alarm.Play("push");
                    }
                }

                foreach (ParticleSystem ps in rain) {
                    var emissionModule = ps.emission;
                    emissionModule.enabled = true;
                }
                if (!this.rainSound.isPlaying) {
                    if (Options.SoundEffects) {
                        this.rainSound.Play();
                    }
                }
            }

            // Rain outlasts the release: from full, the charge needs 3 seconds without pressers to
            // reach 0 and stop it.
            if (this.buttonDuration == 0f && this.activeRain) {
                this.activeRain = false;

                foreach (ParticleSystem ps in rain) {
                    var emissionModule = ps.emission;
                    emissionModule.enabled = false;
                }

                foreach (Animation alarm in alarms) {
                    alarm.Play("pull");
                }

                if (this.rainSound.isPlaying) {
                    this.rainSound.Stop();
                }
            }

            if (this.activeRain) {
                damageTime += Time.deltaTime;
                // Hits about once per second: at 50 fps the first tick reaches 0.02, hits and
                // drops to -0.98, and the next hit comes once the clock passes zero again.
                if (damageTime > 0f) {
                    damageTime--;
                    foreach (BasePlayer player in Main.Instance.PhotonClient.Players) {
                        if (IsInVoidzone(player.Position)) {
                            // The first current presser, or null when none, is named as the damage
                            // source.
                            player.TakeDamage(playersOnButton.FirstOrDefault(), Vector3.zero, .1f, DamageTypeEnum.VoidZone);
                        }
                    }
                }
            }


            Color bgColor = greenBG.sharedMaterial.GetColor("_color");
            // Eases the overlay alpha toward 0.3 during rain and toward 0 otherwise.
            bgColor.a = Mathf.Lerp(bgColor.a, this.activeRain ? 0.3f : 0f, Time.deltaTime * 3f);
            greenBG.sharedMaterial.SetColor("_color", bgColor);
        }

        public bool IsInVoidzone(Vector3 position) {
            // damageZone.center is relative to the level, as the gizmo draws it.
            var offset = position - (this.transform.position + this.damageZone.center);
            // Only x and y are tested, so depth never keeps a player out; edges count as inside.
            return Mathf.Abs(offset.x) <= this.damageZone.size.x * 0.5f && Mathf.Abs(offset.y) <= this.damageZone.size.y * 0.5f;
        }

        /// <summary>
        /// Handler for the button's trigger events: true adds the entering avatar's player, false
        /// removes it; objects off the player layer or without an AvatarBase are ignored.
        /// </summary>
        void OnButtonPushed(bool status, GameObject other) {
            if (Helper.IsOnLayer(other, LayerEnum.Player)) {
                AvatarBase avatar = other.GetComponent<AvatarBase>();
                if (avatar == null) {
                    return;
                }

                if (status) {
                    Helper.AddNewOnly(playersOnButton, avatar.Player);
                } else {
                    this.playersOnButton.Remove(avatar.Player);
                }
            }
        }
    }
}
