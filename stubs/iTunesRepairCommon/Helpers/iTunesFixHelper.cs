// Stand-in for the maker's iTunesRepairCommon library (repairs iTunes and the Apple drivers of
// Windows): nothing is repaired or installed here. Its window says so; the driver reinstall
// reports that nothing was installed.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using iTunesRepairCommon.Views;
using log4net;
using TS.Base.Download;

namespace iTunesRepairCommon.Helpers
{
    public static class iTunesFixHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        /// <summary>
        /// Category, action, label of the repair's analytics; the stand-in repairs nothing, so
        /// it reports nothing.
        /// </summary>
#pragma warning disable CS0067
        public static event Action<string, string, string> iTunesFixGAAction;

        /// <summary>
        /// Raised before a repair restarts the computer, which the stand-in never does.
        /// </summary>
        public static event Action RestartAction;
#pragma warning restore CS0067

        /// <summary>
        /// The program's downloader for the iTunes and driver packages; the stand-in downloads
        /// nothing with it.
        /// </summary>
        internal static IDownload Downloader { get; private set; }

        public static void Init(IDownload downloader)
        {
            Downloader = downloader;
        }

        /// <summary>
        /// 0 when the Apple drivers were reinstalled, 1 when not: the stand-in installs nothing.
        /// </summary>
        public static int ReInstallDriver(bool silent = false)
        {
            _logger.Info("iTunesRepairCommon: the Apple drivers are not reinstalled (no driver repair here).");
            return 1;
        }

        /// <summary>
        /// Shows the iTunes repair window (modal) over the owner. isFullRepair chooses between
        /// all repairs and the driver repair alone; the stand-in's window offers none.
        /// </summary>
        public static void ShowiTunesFixWindow(Window owner, CultureInfo culture, string productName, bool isFullRepair = true)
        {
            iTunesFixWindow window = new iTunesFixWindow(culture, productName);
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            window.ShowDialog();
        }

        public static void SetButtonBackground(Brush brush)
        {
            iTunesFixWindow.ButtonBackground = brush;
        }

        public static void SetButtonForeground(Brush brush)
        {
            iTunesFixWindow.ButtonForeground = brush;
        }

        public static void SetButtonCornerRadius(double radius)
        {
            iTunesFixWindow.ButtonCornerRadius = radius;
        }

        /// <summary>
        /// The colour of the repair window's check boxes, which the stand-in's window has not.
        /// </summary>
        public static void SetiTunesCheckedStateNormalForeground(Brush brush)
        {
            iTunesFixWindow.CheckedForeground = brush;
        }

        /// <summary>
        /// The corner radius of a borderless repair window; the stand-in's window has a normal
        /// frame.
        /// </summary>
        public static void SetWindowCornerRadius(double radius)
        {
            iTunesFixWindow.WindowCornerRadius = radius;
        }

        /// <summary>
        /// The colour of a borderless window's close and minimise buttons; the stand-in's window
        /// has a normal frame.
        /// </summary>
        public static void SetCloseMinButtonForeground(Brush brush)
        {
            iTunesFixWindow.CloseMinButtonForeground = brush;
        }
    }
}
