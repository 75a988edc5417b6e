using AppService.Core;
using ReiBoot.Helper;
using ReiBoot.Manager;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using TS.UI.Controls;
using AppService.Component;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// PasswordDialog.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordDialog : ModernWindow
    {
        /// <summary>
        /// Password entry window. This code-behind only builds the XAML-defined content.
        /// </summary>
        public PasswordDialog()
        {
            InitializeComponent();
        }

        private void PwdBox_PaswordChanged(object sender, RoutedEventArgs e)
        {
            // The typed password goes to the view model, whose DecryptCommand checks PasswordText.
            var vm = DataContext as ViewModels.DialogVM.PasswordDlgVM;
            if (vm != null)
            {
                vm.PasswordText = PwdBox.Password;
            }
        }
    }
}
