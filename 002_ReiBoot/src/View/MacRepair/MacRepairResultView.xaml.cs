/*
 * Loads the MacRepairResultView markup and handles the contact link: it sends one GAMessageEx with
 * the R_RepairFailedContactsUS003 action, then runs the shared feedback command, without the
 * repair-method message that RepairResultView adds.
 */
using AppService.VVM;
using ReiBoot.Helper;
using System.Windows;

namespace ReiBoot.View.MacRepair
{
    /// <summary>
    /// MacRepairResultView.xaml 的交互逻辑
    /// </summary>
    public partial class MacRepairResultView : BaseView
    {
        public MacRepairResultView()
        {
            InitializeComponent();
        }
        private void Hyperlink_Click_ContactUs(object sender, RoutedEventArgs e)
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_RepairFailedContactsUS003, Label = string.Empty });
            MenuCommands.MenuFeedbackCommand.Execute(null);
        }
    }
}
