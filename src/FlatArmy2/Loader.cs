/*
 * Loads textures and sounds from Resources by name through static caches that last for the whole
 * run, so Resources.Load runs at most once per name in each cache.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	public class Loader 
	{		
		static Dictionary<string, Texture2D> allTextures = new Dictionary<string, Texture2D> ();
		static Dictionary<string, AudioClip> allSounds = new Dictionary<string, AudioClip> ();

		static public Texture2D GetTexture(string name) {
			Texture2D result = null;
			if (!allTextures.TryGetValue(name, out result)) {
				result = Resources.Load ("Textures/" + name, typeof(Texture2D)) as Texture2D;
				// A missing texture falls back to Textures/default, except for an empty name,
				// which stays null.
				if (result == null && name != string.Empty) {
					result = Resources.Load ("Textures/default", typeof(Texture2D)) as Texture2D;
				}

				// Results are cached even when null, so a missing asset is not searched for again.
				allTextures[name] = result;
			}

			return result;
		}

		static public AudioClip GetSound(string name) {
			AudioClip result = null;
			if (!allSounds.TryGetValue(name, out result)) {				
				result = Resources.Load ("Sounds/" + name, typeof(AudioClip)) as AudioClip;				
				allSounds[name] = result;
			}

			return result;
		}
	}
}
