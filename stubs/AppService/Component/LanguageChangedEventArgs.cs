// Stand-in for the maker's AppService library: the language the program has switched to.
using System;

namespace AppService.Component
{
    public class LanguageChangedEventArgs : EventArgs
    {
        public LanguageChangedEventArgs(LanguageItemInfo newValue)
        {
            NewValue = newValue;
        }

        public LanguageItemInfo NewValue { get; private set; }
    }
}
