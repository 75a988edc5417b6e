// Stand-in for the maker's WPFAssets library: the languages its shared windows know.
namespace WPFAssets.Helpers
{
    public enum LanguageType
    {
        English,
        CNTaiWan,
        Chinese,
        Italian,
        Portuguese,
        Japanese,
        Russian,
        French,
        German,
        Spanish,
        Arabic
    }
}
