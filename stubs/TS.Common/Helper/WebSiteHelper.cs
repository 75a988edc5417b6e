// Stand-in for the maker's TS.Common helpers: opens an address in the default browser, through
// the one link service (TSCommon.TSCommon).
namespace TS.Common.Helper
{
    public static class WebSiteHelper
    {
        public static void OpenWebSite(string url)
        {
            TSCommon.TSCommon.Instance().OpenWebSite(url);
        }
    }
}
