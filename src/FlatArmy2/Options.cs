/*
 * Keeps the player's settings as static typed properties backed by a dictionary, the shared Data
 * model and player prefs. LoadSettings must run first, and only after Main.Instance.Data exists,
 * because the getters read optionDict and each option writes to the model. Each Add*Option call
 * reads the saved value, or the default when none is saved, into both stores. It then subscribes
 * to that model field, so later changes update optionDict and are saved. Setters only write the
 * model field, and the subscription does the rest. The language is kept apart, in currentLanguage,
 * and is limited to six supported values.
 */
using System.Collections.Generic;
using DalriVex.Center;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class Options
    {
        private static int currentLanguage = -1;
        
        private static Dictionary<string, object> optionDict;

        public Options()
        {
        }

        #region Bool options
        public static bool IsBloodEnabled
        {
            get
            {
                // Throws if LoadSettings has not run, because optionDict is still null until then.
                return (bool)optionDict["IsBloodEnabled"];
            }
            set
            {
                // Goes through the model field, so the dictionary and the saved prefs are updated
                // by that field's change handler, not here.
                SetOption("IsBloodEnabled", value);
            }
        }

        public static bool SoundEffects
        {
            get
            {
                return (bool)optionDict["SoundEffects"];
            }
            set
            {
                SetOption("SoundEffects", value);
            }
        }

        public static bool SoundMusic
        {
            get
            {
                return (bool)optionDict["SoundMusic"];
            }
            set
            {
                SetOption("SoundMusic", value);
            }
        }

        public static bool IsShortRound
        {
            get
            {
                return (bool)optionDict["IsShortRound"];
            }
            set
            {
                SetOption("IsShortRound", value);
            }
        }

        public static bool IsServerTest
        {
            get
            {
                return (bool)optionDict["IsServerTest"];
            }
            set
            {
                SetOption("IsServerTest", value);
            }
        }

        public static bool LocalLoop
        {
            get
            {
                return (bool)optionDict["LocalLoop"];
            }
        }

        public static bool DisableBotSpawn
        {
            get
            {
                return (bool)optionDict["DisableBotSpawn"];
            }
        }

        #endregion

        #region stickers Options
        public static bool StaticSticks
        {
            get
            {
                return StickersType == StickerTypeEnum.Static;
            }
        }

        public static bool FloatingSticks
        {
            get
            {
                return StickersType == StickerTypeEnum.DynamicFloating;
            }
        }

        /// <summary>
        /// Stored as an int and cast back to the enum on read.
        /// </summary>
        public static StickerTypeEnum StickersType
        {
            get
            {
                return (StickerTypeEnum)optionDict["StickersType"];
            }
            set
            {
                SetOption("StickersType", value);
            }
        }
        #endregion Stickers
        
        #region Option methods
        /// <summary>
        /// A saved pref value replaces the default, and the lambda keeps that loaded value as its
        /// fallback when it reads the model.
        /// </summary>
        private static void AddIntOption(string name, int defValue)
        {
            string key = "options_" + name;
            defValue = SGPlayerPrefs.GetInt(key, defValue);
            ZData model = Main.Instance.Data;
            model.Set(key, defValue);
            optionDict[name] = defValue;
            
            model.AddChangeFieldEvent(key, (a) =>
            {
                int data = Main.Instance.Data.GetInt(key, defValue);
                optionDict[name] = data;
                SGPlayerPrefs.SetInt(key, data);
                PlayerPrefs.Save();
            });
        }

        private static void AddBoolOption(string name, bool defValue)
        {
            string key = "options_" + name;
            defValue = SGPlayerPrefs.GetBool(key, defValue);
            ZData model = Main.Instance.Data;
            model.Set(key, defValue);
            optionDict[name] = defValue;

            model.AddChangeFieldEvent(key, (a) =>
            {
                bool data = Main.Instance.Data.GetBool(key, defValue);
                optionDict[name] = data;
                SGPlayerPrefs.SetBool(key, data);
                SGPlayerPrefs.Save();
            });
        }

        private static void SetOption(string name, object value)
        {
            // Every option's model field is named with the "options_" prefix, which matches the
            // key used by the Add*Option methods.
            Main.Instance.Data.Set("options_" + name, value);
        }

        public static void LoadSettings()
        {
            optionDict = new Dictionary<string, object>();
            AddBoolOption("LocalLoop", true);
            AddBoolOption("IsShortRound", false);
            // Defaults to on in debug builds only; AccountManager adds "_test" to its save key
            // when this is true, so test and live saves are kept apart.
            AddBoolOption("IsServerTest", Debug.isDebugBuild);
            AddBoolOption("SoundEffects", true);
            AddBoolOption("SoundMusic", true);
            AddBoolOption("IsBloodEnabled", true);
            AddBoolOption("DisableBotSpawn", false);
            AddIntOption("StickersType", (int)StickerTypeEnum.DynamicFloating);

            // Falls back to the system language cast to int when no choice is saved; any value
            // outside the six listed cases becomes English. The locale is not switched here.
            currentLanguage = SGPlayerPrefs.GetInt("Language", (int)Application.systemLanguage);
            switch ((LanguageEnum) currentLanguage)
            {
                case LanguageEnum.Russian:
                case LanguageEnum.English:
                case LanguageEnum.French:
                case LanguageEnum.German:
                case LanguageEnum.Spanish:
                case LanguageEnum.Italian:
                    break;
                default:
                    currentLanguage = (int)LanguageEnum.English;
                    break;
            }
        }
#endregion

        #region mem currentLanguage
        public enum LanguageEnum
        {
            Russian = 30,
            English = 10,
            French = 14,
            Spanish = 34,
            Italian = 21,
            German = 15,            
           
        }

        public static LanguageEnum Language
        {
            get
            {
               return (LanguageEnum)currentLanguage;
            }

            private set
            {
                SetLanguage(value);
            }
        }

        public static void SetLanguage(LanguageEnum value, System.Action<bool> callback = null)
        {
            // Does nothing when the language is already selected; in that case the callback is not
            // called.
            if (currentLanguage != (int)value)
            {
                currentLanguage = (int)value;
                // Compares against the lower-case enum name, so a locale that is already active is
                // not switched again.
                if (L.Localization.CurrentLanguage != value.ToString().ToLower())
                {
                    L.Localization.SwitchToLocale(value.ToString());
                }
                if (callback != null)
                    callback(true);
                SGPlayerPrefs.SetInt("Language", (int)value);
                PlayerPrefs.Save();
            }
        }
        #endregion
    }
}
