/*
 * Sets the window title from MainAssemblyHelper.Instance.Title. Clicking the rich-text link opens
 * the iTunes fix window with the main window as parent, passing the current culture, the app
 * config name and false.
 */
using AppService.Core;
using ReiBoot.Helper;
using ReiBoot.Manager;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using TS.UI.Controls;
using iTunesRepairCommon.Helpers;
using AppService.Component;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// NotFoundDeviceDialog.xaml 的交互逻辑
    /// </summary>
    public partial class NotFoundDeviceDialog : ModernWindow
    {

        public NotFoundDeviceDialog()
        {
            InitializeComponent();
            this.Title = MainAssemblyHelper.Instance.Title;

        }

        private void RichText_Click(object sender, RoutedEventArgs e)
        {
            iTunesFixHelper.ShowiTunesFixWindow(Application.Current.MainWindow, AppService.Component.Components.LanSer.CurrentInfo.Culture, AppService.Component.Components.AppConfig.Name, false);
        }
    }
}
