/*
 * A user control for the stuck-device page. It binds to a new FixStuckViewModel and swaps a small
 * USB image between connected and unconnected artwork as device-mode events arrive. It also opens
 * a submit dialog centred on the main window and launches language-specific purchase and
 * companion-tool links. Its three combo boxes are never left without a selection.
 */
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ReiBoot.Manager.Recoverydll;
using ReiBoot.Dialog;
using Peldabex.Util;
using System.Net.NetworkInformation;

namespace ReiBoot.Pages
{
    /// <summary>
    /// page2.xaml 的交互逻辑
    /// </summary>

    public partial class page2 : UserControl
    {
        public page2()
        {
            this.InitializeComponent();
            // The small USB image starts hidden, and the mode handler below changes only its
            // source, never its visibility.
            this.img_ConnectUSBSmall.Visibility = Visibility.Hidden;
            this.DataContext = new FixStuckViewModel();
        }

        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            // The image change is routed through the dispatcher helper so that the control is
            // touched on the UI thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // Recovery and connected modes show the connected image, while not-in-recovery,
                // unknown and not-connected modes show the unconnected one. Any other state leaves
                // the image unchanged.
                switch (e.State)
                {
                    case iphone_mode.NORMAL_RECOVERY:
                    case iphone_mode.NORMAL_CONNECTED:
                        this.img_ConnectUSBSmall.Source = new BitmapImage(new Uri(@"pack://application:,,,/ReiBoot;component/Themes/Images/usb_left.png"));
                        break;
                    case iphone_mode.NORMAL_NRECOVERY:
                    case iphone_mode.NORMAL_UNKNOWN:
                    case iphone_mode.NORMAL_NCONNECTED:
                        this.img_ConnectUSBSmall.Source = new BitmapImage(new Uri(@"pack://application:,,,/ReiBoot;component/Themes/Images/usb_left_unconnected.png"));
                        break;
                }
            });
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            SubmitDialog submitDialog = new SubmitDialog();
            submitDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            submitDialog.Owner = Application.Current.MainWindow;
            submitDialog.ShowDialog();
        }

        private void btn_update_Click(object sender, RoutedEventArgs e)
        {
            // Lookup is by lower-cased culture name, such as "zh-CN" becoming "zh-cn", then by
            // link key. The next handler uses the same lookup with another key.
            string buyURL = VersionManager.GetCurrentVersionInfo().LinkDic[LanguageHelper.Instance.CurrentLanguage.LanguageCulture.Name.ToLower()]["buy"];
            System.Diagnostics.Process.Start(buyURL);
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            string iCarefoneURL = VersionManager.GetCurrentVersionInfo().LinkDic[LanguageHelper.Instance.CurrentLanguage.LanguageCulture.Name.ToLower()]["iCareFone"];
            System.Diagnostics.Process.Start(iCarefoneURL);
        }

        private void cmb_screenStuck_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection (index -1) is reset at once to the first item. This re-raises
            // the event with index 0, which stops the reset. The other two combo handlers follow
            // the same rule.
            if (this.cmb_screenStuck.SelectedIndex == -1)
            {
                this.cmb_screenStuck.SelectedIndex = 0;
            }
        }

        private void cmb_modeStuck_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cmb_modeStuck.SelectedIndex == -1)
            {
                this.cmb_modeStuck.SelectedIndex = 0;
            }
        }

        private void cmb_iTunesBugs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cmb_iTunesBugs.SelectedIndex == -1)
            {
                this.cmb_iTunesBugs.SelectedIndex = 0;
            }
        }
    }
}
