using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace zalnomex.DbTransfer.Shared.Localization
{
    /// <summary>
    /// Looks up translated texts by key. The texts come from the translation table given to
    /// Initialize and, for keys the table lacks, from the string resources embedded under the
    /// names of the pattern list.
    /// </summary>
    public sealed class Translator
    {
        private static readonly Translator _instance = new Translator();
        private readonly Dictionary<string, string> _translations = new Dictionary<string, string>(StringComparer.Ordinal);

        private Translator()
        {
        }

        public static Translator Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Replaces the known texts with those of the provider. resxPatternList is a list of
        /// manifest resource names separated by ';', where {0} stands for the name of the current
        /// UI culture (e.g. "en-US"); each one found in a loaded assembly (a .resx compiled by the
        /// build, so in the .resources format) adds its string entries whose keys are still
        /// missing. Names found nowhere are skipped.
        /// </summary>
        public void Initialize(XlsTranslationsProvider provider, string resxPatternList)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            lock (_translations)
            {
                _translations.Clear();
                foreach (KeyValuePair<string, string> translation in provider.Translations)
                    _translations[translation.Key] = translation.Value;

                string cultureName = CultureInfo.CurrentUICulture.Name;
                foreach (string pattern in (resxPatternList ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string resourceName = string.Format(pattern.Trim(), cultureName);
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                    {
                        if (!assembly.GetManifestResourceNames().Contains(resourceName))
                            continue;

                        using (ResourceReader reader = new ResourceReader(assembly.GetManifestResourceStream(resourceName)))
                        {
                            foreach (DictionaryEntry entry in reader)
                            {
                                string key = (string)entry.Key;
                                if (entry.Value is string && !_translations.ContainsKey(key))
                                    _translations[key] = (string)entry.Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The translated text of the key, or the key itself when no translation is known (also
        /// before Initialize).
        /// </summary>
        public string Translate(string key)
        {
            if (key == null)
                return null;

            lock (_translations)
            {
                string text;
                return _translations.TryGetValue(key, out text) ? text : key;
            }
        }
    }
}
