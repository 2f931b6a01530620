/*
 * L is a static facade over one shared Localization instance. The required order is Init, then
 * Load with the parsed locale tree, after which _ and __ return text by key. Localization starts
 * with a few built-in strings, then SwitchToLocale merges a language's entries from the tree over
 * them. Missing keys come back as "#key#" and are reported to Main.Instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class L
    {
        /// <summary>
        /// Localization instance
        /// </summary>
        public static Localization Localization { get; private set; }

        /// <summary>
        /// Repeated calls keep the existing instance, so strings already merged in are not lost.
        /// </summary>
        public static void Init()
        {
            if (Localization == null)
            {
                Localization = new Localization();
            }
        }

        /// <summary>
        /// English goes in first, then the language of the options over it, so a key that
        /// language lacks keeps its English text.
        /// </summary>
        public static void Load(SimpleTree resultNode)
        {
            // The tree must be stored before switching, because SwitchToLocale reads it and would
            // otherwise fail on a null tree.
            Localization.Load(resultNode);
            
            Localization.SwitchToLocale("English");
            if (Options.Language != Options.LanguageEnum.English)
                Localization.SwitchToLocale(Options.Language.ToString());
        }

        public static string __(string key, MonoBehaviour sender)
        {
            if (Localization == null)
                throw new System.Exception("You must initialize Localization first by calling Init() method.");
            else
                return Localization.GetString(key, sender);
        }

        public static string _(string key, params object[] args)
        {
            if (Localization == null)
                throw new System.Exception("You must initialize Localization first by calling Init() method.");
            else
                return string.Format(Localization.GetString(key), args);
        }

        /// <summary>
        /// The localized string for key is used as a Resources path, letting each language point to
        /// its own texture; the result is null when nothing loads.
        /// </summary>
        public static Texture T(string key)
        {
            if (Localization == null)
                throw new System.Exception("You must initialize Localization first by calling Init() method.");
            else
                return Resources.Load(Localization.GetString(key), typeof(Texture)) as Texture;
        }
    }

    /// <summary>
    /// Класс для мультиязыковых строк
    /// </summary>
    public class Localization
    {
        private Dictionary<string, string> localizationDict;
        private SimpleTree locales;

        /// <summary>
        /// These strings work before any locale tree is loaded; a later SwitchToLocale replaces any
        /// of them whose key the tree also defines.
        /// </summary>
        public Localization()
        {
            localizationDict = new Dictionary<string, string>();

            localizationDict["loading"] = "LOADING";
            localizationDict["ok"] = "OK";
            localizationDict["request_error"] = "Network error while trying to send a request. Code: {0}";
            localizationDict["connection_problem"] = "Connection problem. Couldn't connect to server";
            localizationDict["error"] = "ERROR";
            localizationDict["need_update_cllient"] = "New game version is available. Update is required to login.";
            localizationDict["update_button"] = "Update";
        }

        public string CurrentLanguage { get; set; }

        public void Load(SimpleTree node)
        {
            locales = node;
        }

        /// <summary>
        /// An unknown language logs an error and falls back to English, which must exist in the
        /// loaded tree. CurrentLanguage becomes the language switched to, in lower case. Entries
        /// are merged over existing ones, so keys absent from a language keep earlier text.
        /// </summary>
        public void SwitchToLocale(string language)
        {
            if (!locales.ContainsKey(language))
            {
                UnityEngine.Debug.LogError(string.Format("[Localization.SwitchToLocale] language `{0}` not found.", language));
                language = "English";
            }
            CurrentLanguage = language.ToLower();

            foreach (var localePair in locales[language])
            {
                try
                {
                    // A literal backslash-n in the data becomes a real line break; empty values
                    // are skipped so the earlier text stays, and a child without a Value throws on
                    // Replace, which is logged while the loop continues.
                    string value = localePair.Value.Value.Replace("\\n", "\r\n").Trim();

                    if (!string.IsNullOrEmpty(value))
                    {
                        localizationDict[localePair.Key] = value;
                    }
                }
                catch (System.Exception ex)
                {
                    UnityEngine.Debug.LogException(ex);
                }
            }
        }

        public string GetString(string key, MonoBehaviour sender = null)
        {
            
            if (!localizationDict.ContainsKey(key))
            {
                if (sender != null)
                    Main.Instance.AddMissedLocalization(key + " : " + sender.transform.GetPath());
                else
                    Main.Instance.AddMissedLocalization(key);

                // The '#' markers make a missing key visible in the UI; the key is also recorded,
                // along with the sender's transform path when a sender is given.
                return '#' + key + '#';
            }
            else
            {
                return localizationDict[key];
            }
        }
    }
}
