/*
 * Code-behind for a view whose hyperlink click sends NavigationFrame to the device connection
 * guide page under DeviceReset.
 */
#region

using System.Windows;
using System.Windows.Controls;
using AppService.VVM;

#endregion

namespace ReiBoot.View.EnterExitRecovery
{
    /// <summary>
    ///     EnterExitRecoveryMainView.xaml 的交互逻辑
    /// </summary>
    public partial class EnterExitRecoveryMainView : BaseView
    {
        public EnterExitRecoveryMainView()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The path is a WPF component URI into the ReiBoot assembly, so the guide XAML must
            // stay at exactly that location.
            NavigationHelper.GoToPage("/ReiBoot;component/View/DeviceReset/DeviceConnectGuideView.xaml",
                NavigationFrame);
        }
    }
}
