/*
 * Sets up the shared repair component at startup. Init gives it a download proxy, subscribes
 * GAHandler to its tracking events and sets its button and window styling from the application's
 * brush resources. Call Init only once: each call adds another subscription, and every event would
 * then be forwarded more than once.
 */
using iTunesRepairCommon.Helpers;
using ReiBoot.Proxy;
using System;
using System.Windows;
using System.Windows.Media;

namespace ReiBoot.Helper
{
    internal static class iTunesRepairHelper
    {
        private static DownloaderProxy _downloaderProxy = new DownloaderProxy();
        internal static void Init()
        {
            _downloaderProxy.SetParameter(new TS.Base.Download.DownloadInfo(-1, (byte)5, 4, 30000, null));
            iTunesFixHelper.Init(_downloaderProxy);
            iTunesFixHelper.iTunesFixGAAction += new Action<string, string, string>(GAHandler);
            SolidColorBrush brandbrush = (SolidColorBrush)App.Current.TryFindResource("BrandColorBrush");
            iTunesFixHelper.SetButtonBackground(brandbrush);
            iTunesFixHelper.SetButtonCornerRadius(2);
            iTunesFixHelper.SetButtonForeground(new SolidColorBrush(Colors.White));
            iTunesFixHelper.SetiTunesCheckedStateNormalForeground(brandbrush);
            iTunesFixHelper.SetWindowCornerRadius(6);
            iTunesFixHelper.SetCloseMinButtonForeground((SolidColorBrush)App.Current.TryFindResource("DeepColorBrush"));
        }

        private static void WriteLog(object obj)
        {
            LogHelper.WriteLog($"iTunesRepairHelper: {obj}");
        }

        private static void GAHandler(string category, string action, string label)
        {
            GA.GetInstance().SendMessageToGA(new GAMessage() { Category = category, Action = action, Label = label });
            // Besides forwarding the event, this records on GAHelper that the repair-drive action
            // was clicked.
            if (action == "click_repair_drive")
                GAHelper.iTunesRepaired = true;
        }
    }
}
