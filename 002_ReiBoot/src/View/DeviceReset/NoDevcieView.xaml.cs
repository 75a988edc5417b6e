/*
 * Code-behind for a view that offers two links, one to the device connection guide page and one to
 * the feedback command; each handler acts first and then sends a GAMessageEx with action
 * DeviceNoConnectSituation.
 */
using AppService.VVM;
using ReiBoot.ViewModels;
using System.Windows;

namespace ReiBoot.View.DeviceReset
{

    /// <summary>
    /// NoDevcieView.xaml 的交互逻辑
    /// </summary>
    public partial class NoDevcieView : BaseView
    {
        public NoDevcieView()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Navigation runs first, then the message labelled ClickDeviceConnectButNoRecognize is
            // sent; the pack URI must match the DeviceConnectGuideView XAML path in the ReiBoot
            // assembly for the page to resolve.
            NavigationHelper.GoToPage("/ReiBoot;component/View/DeviceReset/DeviceConnectGuideView.xaml");
            ReiBoot.Helper.GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx { EnumAction = ReiBoot.Helper.GAAction.DeviceNoConnectSituation, Label = "ClickDeviceConnectButNoRecognize" });
        }

        private void Hyperlink_Click_ContactUs(object sender, RoutedEventArgs e)
        {
            // Runs the shared feedback command with a null parameter before sending the message
            // labelled Contactus.
            MenuCommands.MenuFeedbackCommand.Execute(null);
            ReiBoot.Helper.GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx { EnumAction = ReiBoot.Helper.GAAction.DeviceNoConnectSituation, Label = "Contactus" });
        }
    }
}
