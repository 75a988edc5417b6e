// Stand-in for the maker's AppService library: the language service.
using System;
using System.Collections.Generic;

namespace AppService.Component
{
    public interface ILanguageService
    {
        List<LanguageItemInfo> Languages { get; }

        LanguageItemInfo CurrentInfo { get; }

        event EventHandler<LanguageChangedEventArgs> LanguageChangedEvent;

        void Init(List<Uri> languages);

        void ChangeLanguage(string flag);

        string GetString(string key);
    }
}
