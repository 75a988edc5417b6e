// Stand-in for the maker's AppService library: loads, switches and reads the Languages/*.xaml dictionaries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AppService.Component
{
    /// <summary>
    /// Only the current language and English are loaded. The strings are copied out of the
    /// dictionaries, so GetString works from any thread and without WPF while nothing is loaded.
    /// </summary>
    public class LanguageService : ILanguageService
    {
        private const string English = "en";
        private static readonly Dictionary<string, string> _none = new Dictionary<string, string>();

        private Dictionary<string, string> _current = _none;
        private Dictionary<string, string> _english = _none;

        public LanguageService()
        {
            Languages = new List<LanguageItemInfo>();
            CurrentInfo = new LanguageItemInfo(English, null);
        }

        public List<LanguageItemInfo> Languages { get; private set; }

        public LanguageItemInfo CurrentInfo { get; private set; }

        public event EventHandler<LanguageChangedEventArgs> LanguageChangedEvent;

        /// <summary>
        /// Offers one language per dictionary, named by its file name, and shows the one of the
        /// system's UI culture, else English, else the first.
        /// </summary>
        public void Init(List<Uri> languages)
        {
            Languages = languages.Select(LanguageItemInfo.FromSource).ToList();
            CultureInfo system = CultureInfo.CurrentUICulture;
            LanguageItemInfo first = Languages.FirstOrDefault(l => l.Culture.Name.Equals(system.Name, StringComparison.OrdinalIgnoreCase))
                ?? Languages.FirstOrDefault(l => l.Culture.TwoLetterISOLanguageName == system.TwoLetterISOLanguageName)
                ?? Find(English)
                ?? Languages.FirstOrDefault();
            if (first != null)
            {
                Show(first);
            }
        }

        /// <summary>
        /// Throws ArgumentException for a flag that Init was not given.
        /// </summary>
        public void ChangeLanguage(string flag)
        {
            LanguageItemInfo language = Find(flag);
            if (language == null)
            {
                throw new ArgumentException("No language dictionary for " + flag, nameof(flag));
            }
            Show(language);
        }

        /// <summary>
        /// From the current dictionary, else the English one, else the key itself.
        /// </summary>
        public string GetString(string key)
        {
            string value;
            if (key != null && (_current.TryGetValue(key, out value) || _english.TryGetValue(key, out value)))
            {
                return value;
            }
            return key;
        }

        private LanguageItemInfo Find(string flag)
        {
            return Languages.FirstOrDefault(l => l.Name.Equals(flag, StringComparison.OrdinalIgnoreCase));
        }

        private void Show(LanguageItemInfo language)
        {
            LanguageItemInfo english = Find(English);
            _english = english == null ? _none : LanguageDictionaries.Strings(english.Source);
            _current = LanguageDictionaries.Strings(language.Source);
            LanguageDictionaries.Merge(english?.Source, language.Source);
            CurrentInfo = language;
            LanguageChangedEvent?.Invoke(this, new LanguageChangedEventArgs(language));
        }
    }
}
