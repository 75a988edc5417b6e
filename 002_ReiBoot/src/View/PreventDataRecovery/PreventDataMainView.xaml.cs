/*
 * Loads the PreventDataMainView markup and, on each Loaded event, sets the shared
 * ProductFunctionHelper.CurFunctionType to PreventDataRecovery, so that value follows whichever
 * view set it last.
 */
using AppService.VVM;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using System.Windows;

namespace ReiBoot.View.PreventDataRecovery
{
    /// <summary>
    /// Interaction logic for PreventDataMainView.xaml
    /// </summary>
    public partial class PreventDataMainView : BaseView
    {
        public PreventDataMainView()
        {
            InitializeComponent();
        }

        private void BaseView_Loaded(object sender, RoutedEventArgs e)
        {
            ProductFunctionHelper.CurFunctionType = ProductFunction.PreventDataRecovery;
        }
    }
}
