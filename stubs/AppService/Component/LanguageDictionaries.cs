// Stand-in for the maker's AppService library: the WPF side of the language service.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace AppService.Component
{
    /// <summary>
    /// Keeps each dictionary once loaded. The shown ones sit in Application.Current.Resources,
    /// English under the current language, so DynamicResource texts follow a switch and fall back to
    /// English.
    /// </summary>
    internal static class LanguageDictionaries
    {
        private static readonly Dictionary<Uri, ResourceDictionary> _loaded = new Dictionary<Uri, ResourceDictionary>();
        private static readonly List<ResourceDictionary> _merged = new List<ResourceDictionary>();

        internal static Dictionary<string, string> Strings(Uri source)
        {
            ResourceDictionary dictionary = Load(source);
            Dictionary<string, string> strings = new Dictionary<string, string>();
            if (dictionary != null)
            {
                foreach (object key in dictionary.Keys)
                {
                    string text = dictionary[key] as string;
                    if (key is string name && text != null)
                    {
                        strings[name] = text;
                    }
                }
            }
            return strings;
        }

        internal static void Merge(Uri english, Uri current)
        {
            if (Application.Current == null)
            {
                return;
            }
            Collection<ResourceDictionary> merged = Application.Current.Resources.MergedDictionaries;
            foreach (ResourceDictionary old in _merged)
            {
                merged.Remove(old);
            }
            _merged.Clear();
            foreach (Uri source in new[] { english, current }.Where(s => s != null).Distinct())
            {
                ResourceDictionary dictionary = Load(source);
                if (dictionary != null)
                {
                    merged.Add(dictionary);
                    _merged.Add(dictionary);
                }
            }
        }

        private static ResourceDictionary Load(Uri source)
        {
            ResourceDictionary dictionary;
            if (source == null)
            {
                return null;
            }
            if (!_loaded.TryGetValue(source, out dictionary))
            {
                try
                {
                    dictionary = new ResourceDictionary { Source = source };
                }
                catch (Exception ex)
                {
                    Components.Logger.Error("Language dictionary " + source + " not loaded: " + ex.Message);
                    dictionary = null;
                }
                _loaded[source] = dictionary;
            }
            return dictionary;
        }
    }
}
