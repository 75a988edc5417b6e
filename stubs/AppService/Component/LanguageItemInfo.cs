// Stand-in for the maker's AppService library: one language the program offers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace AppService.Component
{
    /// <summary>
    /// Name is the flag of the dictionary's file name ("en", "zhcn", "ar" ...), Culture the culture
    /// it maps to, DisplayName the language's own name.
    /// </summary>
    public class LanguageItemInfo
    {
        private static readonly Dictionary<string, string> _cultureNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "zhcn", "zh-CN" },
            { "zhtw", "zh-TW" },
            { "ar", "ar-AE" },
            { "my", "ms-MY" }
        };

        internal LanguageItemInfo(string name, Uri source)
        {
            Name = name;
            Source = source;
            Culture = ToCulture(name);
            CultureInfo neutral = Culture.IsNeutralCulture || string.IsNullOrEmpty(Culture.Parent.Name) ? Culture : Culture.Parent;
            DisplayName = neutral.NativeName;
        }

        public string Name { get; private set; }

        public CultureInfo Culture { get; private set; }

        public string DisplayName { get; private set; }

        internal Uri Source { get; private set; }

        internal static LanguageItemInfo FromSource(Uri source)
        {
            string path = source.IsAbsoluteUri ? source.AbsolutePath : source.OriginalString;
            return new LanguageItemInfo(Path.GetFileNameWithoutExtension(path), source);
        }

        private static CultureInfo ToCulture(string name)
        {
            string cultureName;
            if (!_cultureNames.TryGetValue(name, out cultureName))
            {
                cultureName = name;
            }
            try
            {
                return CultureInfo.CreateSpecificCulture(cultureName);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.InvariantCulture;
            }
        }
    }
}
