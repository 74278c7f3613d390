/*
 * Keeps one persistent instance that, in Awake and only when enableLocalization is set, parses the
 * bundled JSON translations and picks a language from the device setting. GetLocalizedValue reads
 * a key in that language, or in the debug language while its flag is on. It fills {n} placeholders
 * with string.Format and then replaces each bracketed plural tag through ParsePluralization. Every
 * lookup checks enableLocalization first, the same flag that controls loading.
 */
using System.Linq;
using UnityEngine;

namespace Localization
{
    public class LocalizationManager : MonoBehaviour
    {
        public const string MISSING_TEXT_STRING = "Localized text not found";

        public bool enableLocalization;

        [HideInNormalInspector] public string currentLanguage = "english";

        LocalizationList localizedData;

        public bool debugLanguageOn = true;
        public string debugLanguage;

        public static LocalizationManager Instance { get; private set; }

        private void Awake()
        {
            // The inspector value is overwritten here, so the debug language applies only if the
            // flag is set again after Awake.
            debugLanguageOn = false;

            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            DontDestroyOnLoad(gameObject);

            if (!enableLocalization) return;
            LoadLocalizedText();
        }

        void LoadLocalizedText()
        {
            // The asset's ToString gives the JSON text; a missing asset leaves an empty list, so
            // every lookup then returns the missing-text constant.
            var langAsset = Resources.Load("Localization/Localization");

            if (langAsset == null)
            {
                localizedData = new LocalizationList();
                return;
            }
            
            localizedData = JsonUtility.FromJson<LocalizationList>(langAsset.ToString());

            // The enum name is lowercased, so SystemLanguage.French becomes "french", and it is
            // kept only if it equals a language name in the data.
            currentLanguage = Application.systemLanguage.ToString().ToLower();

            try
            {
                // Available languages come from the first entry only; an empty list throws here
                // and the catch falls back to English.
                var languageList = localizedData.localizations[0].translations.Select(t => t.language).Distinct();

                if (!languageList.Contains(currentLanguage))
                {
                    // Any unsupported Chinese variant becomes "chinese"; every other unsupported
                    // language becomes "english".
                    if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)
                    {
                        currentLanguage = "chinese";
                    }
                    else
                    {
                        currentLanguage = "english";
                    }
                }
            }
            catch (System.Exception)
            {
                currentLanguage = "english";
            }
        }

        public string GetLocalizedValue(string key, params string[] vars)
        {
            if (!enableLocalization) return "Localization disabled";

            if (vars == null || vars.Length == 0)
            {
                // Without values the stored text is returned unformatted, after logging keys that
                // have no translation.
                if (localizedData[key, debugLanguageOn ? debugLanguage : currentLanguage] == MISSING_TEXT_STRING) Debug.LogError("Following key localization doesn't exist: " + key);

                return localizedData[key, debugLanguageOn ? debugLanguage : currentLanguage];
            }

            string lockStr = localizedData[key, debugLanguageOn ? debugLanguage : currentLanguage];
            string parsed;

            // Formatting runs before the tags are read. Example: "{0} [0;1=life,2-4=lives;lives]
            // left" with vars {"3"} becomes "3 [0;1=life,2-4=lives;lives] left", and the tag is
            // then replaced by "lives", giving "3 lives left".
            parsed = string.Format(lockStr, vars);

            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"\[.*?\]");
            var x = r.Matches(parsed);
            if (x.Count != 0 && vars != null)
            {
                for (int i = 0; i < x.Count; ++i)
                {
                    // Replace swaps every copy of identical tag text at once.
                    parsed = parsed.Replace(x[i].Value, ParsePluralization(x[i].Value, vars));
                }
            }


            return parsed;
        }

        public string ParsePluralization(string suffix, string[] vars) //returns a suffix depending on the num value
        {
            // Splitting on both brackets leaves the tag's inner text at index 1, so
            // "[0;1=life;lives]" yields "0;1=life;lives" before the split on ';'.
            string[] data = suffix.Split('[', ']')[1].Split(';'); //data[0] - var number; data[1] - group mapping; data[2] - default value

            if (data.Length != 3)
            {
                Debug.LogError("Failed to parse suffix! suffix lenght: " + data.Length);
                return "";
            }

            int index = -1;
            if (!int.TryParse(data[0], out index))
            {
                Debug.LogError("Failed to parse suffix!");
                return "";
            }

            // The index must fall inside vars, and the value there must be a whole number for any
            // mapping to be tried.
            string repStr = vars[index];

            int num = -1;
            if (!int.TryParse(repStr, out num))
            {
                Debug.LogError("Failed to parse suffix!");
                return "";
            }

            //key is a mapping of singular/plural/manual
            string[] mapValues = data[1].Split(',');

            // Entries are tried in order and the first match wins, so an exact value listed before
            // a range covering it takes priority.
            foreach (var item in mapValues)
            {
                var mapValue = item.Split('=');
                if (mapValue.Length != 2)
                {
                    Debug.LogError("Failed to parse suffix!");
                    return "";
                }
                var mapKey = mapValue[0].Split('-');

                bool allTrailingNumbers = false;
                // A leading '*' switches to last-digit matching: "*1" matches 1, 11, 21 and 101.
                if (mapKey[0][0] == '*')
                {
                    allTrailingNumbers = true;
                    mapKey[0] = mapKey[0].Substring(1);
                }

                if (mapKey.Length == 1)
                {
                    int key1 = -1;
                    int.TryParse(mapKey[0], out key1);

                    if (key1 == -1)
                    {
                        Debug.LogError("Failed to parse suffix!");
                        return "";
                    }

                    if (allTrailingNumbers)
                    {
                        if (key1 % 10 == num % 10)
                        {
                            return mapValue[1];
                        }
                    }
                    else //exact number
                    {
                        if (key1 == num)
                        {
                            return mapValue[1];
                        }
                    }
                }
                else if (mapKey.Length == 2) //range
                {
                    int key1 = -1;
                    int key2 = -1;
                    int.TryParse(mapKey[0], out key1);
                    int.TryParse(mapKey[1], out key2);

                    if (key1 == -1 || key2 == -1)
                    {
                        Debug.LogError("Failed to parse suffix!");
                        return "";
                    }

                    if (allTrailingNumbers)
                    {
                        // With '*', a range compares last digits only: "*2-4" matches 3, 13 and 24
                        // but not 25; without it, "2-4" matches 2 to 4 inclusive.
                        if (num % 10 >= key1 % 10 && num % 10 <= key2 % 10)
                        {
                            return mapValue[1];
                        }
                    }
                    else //exact numbers
                    {
                        if (num >= key1 && num <= key2)
                        {
                            return mapValue[1];
                        }
                    }
                }
                else
                {
                    Debug.LogError("Failed to parse suffix!");
                    return "";
                }

            }

            // No entry matched, so the tag's third part is used, e.g. "lives" for 7 with
            // "0;1=life,2-4=lives;lives".
            return data[2];
        }
    }
}
