/*
 * Key-to-text table seeded with a few English strings, so loading and network messages work before
 * any XML arrives. Load only keeps the XML node; SwitchToLocale needs that node and fails without
 * it. SwitchToLocale overlays every entry whose language attribute matches. Entries are only added
 * or overwritten, never removed, so values from an earlier language remain for keys the new one
 * lacks.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace DalriVex.FlatArmy
{
    public class Localization
    {
        private Dictionary<string, string> localizationDict = null;
        private XmlNode locales;

        public Localization()
        {
            localizationDict = new Dictionary<string, string>();
            localizationDict["loading"] = "LOADING";
            localizationDict["ok"] = "OK";
            localizationDict["request_error"] = "Network error while trying to send a request. Code: {0}";
            localizationDict["connection_problem"] = "Connection problem. Couldn't connect to server";
        }

        public string CurrentLanguage { get; set; }

        public void Load(XmlNode node)
        {
            locales = node;
        }

        public void SwitchToLocale(string language)
        {
            foreach (XmlNode entry in locales.ChildNodes)
            {
                string key = entry.GetAttrStr("key");
                string lang = entry.GetAttrStr("language");

                if (language == lang)
                {
                    // Literal \n sequences in the XML text become real line breaks.
                    localizationDict[key] = entry.InnerText.Replace("\\n", "\r\n");
                }
            }
        }

        public string GetString(string key)
        {
            if (!localizationDict.ContainsKey(key))
            {
                // Unknown keys come back wrapped in #, e.g. #title#, so missing translations show
                // on screen.
                return "#" + key + "#";
            }
            return localizationDict[key];
        }
    }
}
