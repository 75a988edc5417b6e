// Stand-in for the maker's WPFAssets library: resource lookups in the running application.
using System.Windows;

namespace WPFAssets.Helpers
{
    public static class WinHelper
    {
        public static object GetResource(string key)
        {
            return Application.Current?.TryFindResource(key);
        }

        public static string GetResourceStr(string key)
        {
            return GetResource(key) as string ?? string.Empty;
        }
    }
}
