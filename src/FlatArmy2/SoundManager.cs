/*
 * Static helpers that route every UI, world and effect sound into PlaySoundClipFullOptions, which
 * plays the clip with PlayOneShot on an AudioSource found on, or added to, a target GameObject. UI
 * sounds play in 2D on the main camera. World sounds play in 3D either on a given object or on a
 * temporary object parented under EffectPool and destroyed two seconds after the clip's length.
 * Clips requested by name are looked up through Loader.GetSound.
 */
using UnityEngine;
namespace DalriVex.FlatArmy2
{
    public static class SoundManager
    {


        public static void PlayUISoundByName(string clipName, float volume, float pitch)
        {
            // This overload passes the caller's pitch straight through, while the others use 1 or
            // a random pitch.
            PlaySoundClipFullOptions(Camera.main.gameObject, Loader.GetSound(clipName), false, volume,pitch);
        }

        public static void PlayUISoundByName(string clipName, float volume = 1f)
        {
            PlaySoundClip(Camera.main.gameObject,Loader.GetSound(clipName),false,volume);
        }

        public static void PlayUISoundClip(AudioClip clip, float volume = 1f)
        {
            PlaySoundClip(Camera.main.gameObject, clip, false, volume);
        }

        public static void PlayWorldSoundByName(GameObject target, string clipName, float volume = 1f)
        {
            PlaySoundClip(target, Loader.GetSound(clipName), true, volume);
        }

        public static void PlayEffectSound(EnviromentSound sound, Vector2 position)
        {

            // Picks one clip at random from the sound's array, and its length sets the temporary
            // object's lifetime.
            var clip = sound.SoundArray.GetRandomValue();

            var go = new GameObject(clip.name);
            go.transform.SetParent(EffectPool.Instance.transform);
            go.transform.position = position;
            GameObject.Destroy(go, clip.length + 2f);

            // Effect sounds always get a random pitch.
            PlayWorldSoundClip(go, clip, sound.volume, true);
        }


        public static void PlayWorldSoundClip(Vector3 position, AudioClip clip, float volume = 1f, bool randomPitch = false)
        {
            var go = new GameObject(clip.name);
            go.transform.SetParent(EffectPool.Instance.transform);
            go.transform.position = position;
            GameObject.Destroy(go, clip.length + 2f);

            PlaySoundClip(go, clip, true, volume, randomPitch);
        }

        public static void PlayWorldSoundClip(GameObject target, AudioClip clip, float volume = 1f, bool randomPitch = false)
        {
            PlaySoundClip(target, clip, true, volume, randomPitch);
        }

        public static void PlaySoundClip(GameObject target, AudioClip clip, bool is3D, float volume = 1f, bool randomPitch = false)
        {
			// With randomPitch the pitch is drawn from 0.9 to 1.2; otherwise it is 1.
			PlaySoundClipFullOptions(target, clip, is3D, volume, !randomPitch ? 1 : UnityEngine.Random.Range(0.9f, 1.2f));
        }

		private static void PlaySoundClipFullOptions(GameObject target, AudioClip clip, bool is3D, float volume, float pitch)
        {
            // Does nothing when sound effects are off in Options or the target is inactive in the
            // hierarchy.
            if (!Options.SoundEffects || !target.activeInHierarchy)
                return;

            AudioSource source = target.GetComponent<AudioSource>();
            if (source == null)
            {
                source = target.AddComponent<AudioSource>();

                // Rolloff settings are applied only when the source is added here; a source
                // already on the target keeps its own.
                source.rolloffMode = AudioRolloffMode.Linear;
                source.minDistance = 5f;
				source.maxDistance = 20f;
            }

            // 0 makes the source fully 2D; 0.95 makes it mostly 3D.
            source.spatialBlend = !is3D ? 0: 0.95f;
            source.pitch = pitch;
            source.volume = volume;
			source.enabled = true;
			source.PlayOneShot(clip);
        }
        

    }
}
