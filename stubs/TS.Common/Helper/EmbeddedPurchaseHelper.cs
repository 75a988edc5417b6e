// Stand-in for the maker's TS.Common purchase settings: the embedded purchase window is not
// hidden, so the program shows it (its stand-in) where it would.
namespace TS.Common.Helper
{
    public static class EmbeddedPurchaseHelper
    {
        public static bool IsNeedHideEmbeddedPurchase
        {
            get { return false; }
        }
    }
}
