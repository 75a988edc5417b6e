// Stand-in for the maker's TSEmbeddedPurchase library: the program's settings for the purchase
// window. The WPF-typed ones are kept by the window class.
using System.Windows;
using System.Windows.Media;
using TSEmbeddedPurchase.Views;

namespace TSEmbeddedPurchase.Helpers
{
    public static class TSResourceResetHelper
    {
        /// <summary>
        /// The product the purchase window sells.
        /// </summary>
        internal static int ProductMinPid { get; private set; }

        public static void SetProductMinPid(int pid)
        {
            ProductMinPid = pid;
        }

        /// <summary>
        /// Shown at the side of the purchase window.
        /// </summary>
        public static void SetOrderPriceWinBanner(UIElement banner)
        {
            PurchaseWindow.Banner = banner;
        }

        public static void SetFontFamily(FontFamily fontFamily)
        {
            PurchaseWindow.WindowFontFamily = fontFamily;
        }
    }
}
