/*
 * Wraps Unity PlayerPrefs as static methods that return a caller-given default when a key is
 * missing, store bools as ints, and keep dictionaries as JSON strings using the Prime31 Json
 * helpers. Each getter checks HasKey first, so the default is returned only when the key is
 * absent.
 */
using System.Collections.Generic;
using Prime31;

namespace DalriVex.Center
{
	public class SGPlayerPrefs
	{
		/// <summary>
		/// Always returns true.
		/// </summary>
		public static bool Save()
		{
			UnityEngine.PlayerPrefs.Save();
			return true;
		}

		public static void DeleteAll()
		{
			UnityEngine.PlayerPrefs.DeleteAll();
		}
		
		public static bool HasKey(string key)
		{
			return UnityEngine.PlayerPrefs.HasKey(key);
		}
		
		public static void DeleteKey(string key)
		{
			UnityEngine.PlayerPrefs.DeleteKey(key);
		}
		
		public static void SetInt(string key, int val)
		{
			UnityEngine.PlayerPrefs.SetInt(key, val);
		}
		
		public static int GetInt(string key, int def = 0)
		{
			if (HasKey(key))
			{
				return UnityEngine.PlayerPrefs.GetInt(key);
			}

			return def;
		}
		
		public static void SetFloat(string key, float val)
		{
			UnityEngine.PlayerPrefs.SetFloat(key, val);
		}
		
		public static float GetFloat(string key, float def = 0)
		{
			if (HasKey(key))
			{
				return UnityEngine.PlayerPrefs.GetFloat(key);
			}

			return def;
		}
		
		public static void SetString(string key, string val)
		{
			UnityEngine.PlayerPrefs.SetString(key, val);
		}
		
		public static string GetString(string key, string def = "")
		{
			if (HasKey(key))
			{
				return UnityEngine.PlayerPrefs.GetString(key);
			}

			return def;
		}
		
		public static void SetBool(string key, bool val)
		{
			// true is stored as 1 and false as 0.
			UnityEngine.PlayerPrefs.SetInt(key, val == true ? 1 : 0);
		}
		
		public static bool GetBool(string key, bool def = false)
		{
			if (HasKey(key))
			{
				// Only a stored 1 reads as true, so a stored 2 reads as false.
				return UnityEngine.PlayerPrefs.GetInt(key) == 1;
			}

			return def;
		}


	    public static void SetDictionary(string key, Dictionary<string, object> val)
	    {
		    // The dictionary is encoded to a JSON string and overwrites any earlier value under
		    // the key.
		    string json = Json.encode(val);
		    SetString(key, json);
	    }


	    public static System.Collections.IDictionary GetDictionary(string key)
	    {
		    if (!HasKey(key))
		    {
			    return null;
		    }
		    string json = UnityEngine.PlayerPrefs.GetString(key);
		    
		    // Returns null when the key is missing; if the decoder returns anything but a
		    // Dictionary<string, object>, this cast throws.
		    return (Dictionary<string, object>)JsonExtensions.dictionaryFromJson(json);
	    }
    }
}
