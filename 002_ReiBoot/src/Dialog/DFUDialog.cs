/*
 * Window whose DFUDlgVM view model is created and bound as DataContext when the window loads, and
 * disposed when the window unloads.
 */
using AppService.Component;
using AppService.Core;
using ReiBoot.ViewModels.DialogVM;
using System.Windows;
using TSCommon;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// Interaction logic for DFUDialog.xaml
    /// </summary>
    public partial class DFUDialog : TS.UI.Controls.ModernWindow
    {
        ILanguageService _lanSer = AppService.Core.IoC.Get<ILanguageService>();
        DFUDlgVM _vm;
        public DFUDialog()
        {
            InitializeComponent();
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _vm = new DFUDlgVM();
            this.DataContext = _vm;
        }

        private void ContentControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ContentControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void ModernWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Relies on Loaded having run first, since _vm is assigned only there.
            _vm.Dispose();
        }
    }
}
