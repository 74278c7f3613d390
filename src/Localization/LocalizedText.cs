/*
 * Shows the manager's translation for key in the Text on the same object, optionally changing its
 * case. The label refreshes itself once at Start when updateSelf is set.
 */
using UIExtensions;
using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
    public class LocalizedText : MonoBehaviour
    {
        public string key;
        public bool updateSelf = true;
        public TextTransformation textTransformation;
        // Cache them here so editor can refresh and Text can still be accessed
        private Text textComponent;

        public Text TextComponent
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed component as missing, so
                // the reference is fetched again.
                if (!textComponent)
                {
                    textComponent = GetComponent<Text>();
                }
                return textComponent;
            }
        }

        private void Start()
        {
            if (!LocalizationManager.Instance || !LocalizationManager.Instance.enableLocalization) return;

            // The cast picks the array overload, since a bare null would fit both UpdateText
            // overloads.
            if (updateSelf)
                UpdateText((string[])null);
        }

        public void UpdateText(string var)
        {
            // A single value fills placeholder {0} and plural tags that use index 0.
            UpdateText(new string[] { var });
        }


        public void UpdateText(string[] vars = null)
        {
            if (!LocalizationManager.Instance || !LocalizationManager.Instance.enableLocalization) return;

            string localized = LocalizationManager.Instance.GetLocalizedValue(key, vars);
            // Case changes run after lookup, so they also reach substituted values and the
            // missing-text message; other settings leave the text unchanged.
            switch (textTransformation)
            {
                case TextTransformation.ToLower:
                    localized = localized.ToLower();
                    break;
                case TextTransformation.ToUpper:
                    localized = localized.ToUpper();
                    break;
            }
            TextComponent.text = localized;
        }
    }
}
