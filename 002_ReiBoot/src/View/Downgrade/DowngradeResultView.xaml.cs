/*
 * Loads the DowngradeResultView markup and wires one hyperlink handler that runs the shared
 * MenuFeedbackCommand with a null parameter, the same command the other result views run.
 */
using AppService.VVM;
using ReiBoot.Helper;
using System.Windows;

namespace ReiBoot.View.Downgrade
{
    /// <summary>
    /// DowngradeResultView.xaml 的交互逻辑
    /// </summary>
    public partial class DowngradeResultView : BaseView
    {
        public DowngradeResultView()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click_ContactUs(object sender, RoutedEventArgs e)
        {
            MenuCommands.MenuFeedbackCommand.Execute(null);
        }
    }
}
