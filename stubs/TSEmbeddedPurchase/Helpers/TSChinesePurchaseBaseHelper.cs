// Stand-in for the maker's TSEmbeddedPurchase library (embedded purchase service): nothing is
// ever paid. Its purchase window can only fail or be cancelled.
using System;
using TSEmbeddedPurchase.Views;

namespace TSEmbeddedPurchase.Helpers
{
    public static class TSChinesePurchaseBaseHelper
    {
        public static void ShowPurchaseDialog()
        {
            PurchaseWindow.ShowPurchase();
        }

        public static string GetTSEmbeddedPurchaseVersion()
        {
            return typeof(TSChinesePurchaseBaseHelper).Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// The operating system and its word size, e.g. "Microsoft Windows NT 10.0.19045.0 x64".
        /// </summary>
        public static string GetComputerInformation()
        {
            return Environment.OSVersion.VersionString + (Environment.Is64BitOperatingSystem ? " x64" : " x86");
        }
    }
}
