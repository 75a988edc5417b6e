// Stand-in for the maker's CommonRegister library: the program's settings for the register window
// (product, language, banner, colour). WPF-typed settings are kept by the window class, so this
// class loads where WPF does not exist.
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using CommonRegister.Models;
using CommonRegister.Views;
using TS.Base;

namespace CommonRegister.Helpers
{
    public static class ResourceDictionaryHelper
    {
        /// <summary>
        /// The program's logger; the stand-in writes to the log through log4net ("loginfo").
        /// </summary>
        internal static ILogBase Logger { get; private set; }

        internal static ProductInfo ProductInfo { get; private set; } = new ProductInfo();

        internal static CultureInfo Culture { get; private set; } = CultureInfo.CurrentUICulture;

        /// <summary>
        /// The picture of a successful registration, which the stand-in never shows.
        /// </summary>
        internal static string SuccessImagePath { get; private set; }

        public static void InitLogger(ILogBase logger, bool isDebug)
        {
            Logger = logger;
        }

        public static void InitProductInfo(ProductInfo info)
        {
            ProductInfo = info ?? new ProductInfo();
        }

        /// <summary>
        /// The register window takes this culture's language and reading direction.
        /// </summary>
        public static void InitLanguageResource(CultureInfo culture)
        {
            Culture = culture ?? CultureInfo.CurrentUICulture;
        }

        public static void SetSuccessImagePath(string path)
        {
            SuccessImagePath = path;
        }

        /// <summary>
        /// Shown at the top of the register window.
        /// </summary>
        public static void SetLogonBanner(UIElement banner)
        {
            RegisterWindow.Banner = banner;
        }

        /// <summary>
        /// The accent colour of the register window (it has no check boxes; its register button
        /// takes the colour).
        /// </summary>
        public static void SetCheckBoxAndAddImageColor(Brush brush)
        {
            RegisterWindow.AccentBrush = brush;
        }
    }
}
