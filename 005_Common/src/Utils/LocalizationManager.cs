/*
 * Looks up localized strings through a resource loader obtained once, and falls back to the key
 * itself when there is no loader or no entry. It also reports whether the current UI language is
 * one that reads right to left.
 */
using System;
using System.Globalization;
using Windows.ApplicationModel.Resources;

namespace Common.Utils
{
    public class LocalizationManager
    {
        static ResourceLoader _resourceLoader;

        /// <summary>
        /// If GetForCurrentView throws, the exception is swallowed and _resourceLoader stays null.
        /// Every later GetString call then returns its key.
        /// </summary>
        static LocalizationManager()
        {
            try
            {
                _resourceLoader = ResourceLoader.GetForCurrentView();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the key unchanged when the loader is missing or the lookup gives an empty
        /// string, so callers always get a non-empty text for a non-empty key.
        /// </summary>
        public static string GetString(string name)
        {
            if (_resourceLoader == null)
            {
                Tracer.Trace(string.Format("ERROR: Resource loader not set. Returning {0}", name));
                return name;
            }

            string result = _resourceLoader.GetString(name);
            if (result.Length == 0)
            {
                Tracer.Trace(string.Format("ERROR: Localized string missing for {0}", name));
                return name;
            }
            return result;
        }

        public static bool GetIsFlowDirectionRightToLeft()
        {
            // Only the two-letter language code is compared, so regional variants such as ar-SA
            // also match.
            string twoLetterLanguageName = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            // Arabic, Hebrew, Persian
            if (twoLetterLanguageName == "fa" || twoLetterLanguageName == "ar" || twoLetterLanguageName == "he")
            {
                return true;
            }
            return false;
        }
    }
}
