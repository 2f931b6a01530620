/*
 * Static entry point to one shared Localization instance. Init must run before Load or T, because
 * both use that instance. Text lookups through _ go to the FlatArmy2 L class, not to this
 * instance.
 */
using System.Xml;
using UnityEngine;
using DalriVex.FlatArmy2;

namespace DalriVex.FlatArmy
{
    public class L
    {
        public static Localization Localization { get; private set; }

        public static void Init()
        {
            if (Localization == null)
            {
                Localization = new Localization();
            }
        }

        public static void Load(string language, XmlNode resultNode)
        {
            Localization.Load(resultNode);
            // English is applied first, so keys the chosen language lacks keep their English text.
            Localization.SwitchToLocale("English");
            Localization.SwitchToLocale(language);
        }

        public static string _(string key, params object[] args)
        {
            return FlatArmy2.L._(key, args);
        }

        public static Texture T(string key)
        {
            if (Localization == null)
            {
                throw new System.Exception("You must initialize Localization first by calling Init() method.");
            }

            // Looks up the key to get a resource path and loads it as a Texture. A missing key
            // becomes #key#, which normally matches no resource.
            return Resources.Load(Localization.GetString(key), typeof(Texture)) as Texture;
        }
    }
}
