/*
 * Adapts sticker types and languages to the ISelectorItem shape used by list selectors, and
 * neither one supplies an icon. A sticker's key is "sticker_type_" plus its lowercased enum name,
 * and its text is that key localized. A language's key is its lowercased name, and its text is the
 * raw enum name, not localized.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2.Interface
{
    internal class StickerInfo : ISelectorItem
    {
        public StickerTypeEnum Type { get; set; }

        public Sprite SelectorIcon
        {
            get
            {
                return null;
            }
        }

        public string SelectorKey
        {
            get
            {
                return "sticker_type_" + (Type.ToString().ToLower());
            }
        }

        public string DisplayText
        {
            get
            {
                return L._(SelectorKey);
            }
        }
    }

    internal class LocalizationItem : ISelectorItem
    {
        public LocalizationItem(Options.LanguageEnum language)
        {
            Language = language;
            SelectorKey = language.ToString().ToLower();
        }          

        public Sprite SelectorIcon
        {
            get
            {
                return null;
            }
        }

        public string SelectorKey
        {
            get;
            private set;
        }

        public Options.LanguageEnum Language
        {
            get;
            private set;
        }

        public string DisplayText
        {
            get
            {
                return Language.ToString();
            }
        }
    }
}
