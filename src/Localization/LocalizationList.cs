/*
 * Holds translation tables in a shape JsonUtility can fill. The data is a list of entries, each
 * with an id, a key and one value per language, and a lookup goes first by key and then by
 * language. When either the key or the language is not found, the lookup returns the manager's
 * missing-text constant instead of null. Callers therefore compare against that string to detect
 * gaps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Localization
{
    [Serializable]
    public class LocalizationList
    {
        public List<LocalizationItem> localizations;

        public LocalizationList()
        {
            localizations = new List<LocalizationItem>();
        }

        public LocalizationList(List<LocalizationItem> localizations)
        {
            this.localizations = localizations;
        }

        public string this[string key, string language]
        {
            get
            {
                // Keys match case-insensitively under the current culture, and the first entry
                // wins if a key appears twice.
                LocalizationItem item = localizations.FirstOrDefault(l => string.Equals(l.key, key, StringComparison.CurrentCultureIgnoreCase));
                if (item == null) return LocalizationManager.MISSING_TEXT_STRING;
                return item[language];
            }
        }

    }

    [Serializable]
    public class LocalizationItem
    {
        public string id;
        public string key;
        public List<LanguageValue> translations;

        public LocalizationItem(string id, string key)
        {
            this.id = id;
            this.key = key;
            translations = new List<LanguageValue>();
        }

        public LocalizationItem(string id, string key, List<LanguageValue> translations)
        {
            this.id = id;
            this.key = key;
            this.translations = translations;
        }
        public string this[string language]
        {
            get
            {
                LanguageValue translation = translations.FirstOrDefault(l => string.Equals(l.language, language, StringComparison.CurrentCultureIgnoreCase));
                // FirstOrDefault gives a default struct with null language and value when nothing
                // matches, which this compare detects; a stored entry whose fields are both null
                // is treated the same way.
                if (translation.Equals(default(LanguageValue))) return LocalizationManager.MISSING_TEXT_STRING;
                return translation.value;
            }
        }

    }

    [Serializable]
    public struct LanguageValue
    {
        public string language;
        public string value;

        public LanguageValue(string language, string value)
        {
            this.language = language;
            this.value = value;
        }
    }

}
