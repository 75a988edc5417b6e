using System;
using System.Globalization;
using AppService.Component;

namespace ReiBoot.Helper
{
    /// <summary>
    /// The language helper the older pages and dialogs call, over the program's language service
    /// (Components.LanSer): its texts, its current language and its language changes.
    /// </summary>
    public class LanguageHelper
    {
        private static readonly LanguageHelper _instance = new LanguageHelper();

        public static LanguageHelper Instance
        {
            get { return _instance; }
        }

        public static LanguageHelper GetInstance()
        {
            return _instance;
        }

        private bool _isListening;

        private event EventHandler _changeLanguage;

        /// <summary>
        /// Raised after the program's language has changed.
        /// </summary>
        public event EventHandler ChangeLanguageEvent
        {
            add
            {
                Listen();
                _changeLanguage += value;
            }
            remove
            {
                _changeLanguage -= value;
            }
        }

        public LanguageInfo CurrentLanguage
        {
            get { return new LanguageInfo(CurrentCulture); }
        }

        /// <summary>
        /// The culture name of the current language, e.g. "en" or "ar-AE".
        /// </summary>
        public string CurrentLanguageName
        {
            get { return CurrentCulture.Name; }
        }

        public string GetString(string key)
        {
            return Components.LanSer.GetString(key);
        }

        private CultureInfo CurrentCulture
        {
            get { return Components.LanSer.CurrentInfo.Culture; }
        }

        private void Listen()
        {
            if (_isListening)
            {
                return;
            }
            _isListening = true;
            Components.LanSer.LanguageChangedEvent += (sender, e) => _changeLanguage?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// One language as LanguageHelper gives it.
    /// </summary>
    public class LanguageInfo
    {
        public LanguageInfo(CultureInfo culture)
        {
            LanguageCulture = culture;
        }

        public CultureInfo LanguageCulture { get; private set; }
    }
}
