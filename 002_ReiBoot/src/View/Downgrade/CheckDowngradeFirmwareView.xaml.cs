/*
 * Builds the CheckDowngradeFirmwareView control, a BaseView, by loading its XAML markup in the
 * constructor; the code-behind adds no handlers or state.
 */
using AppService.VVM;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.ViewModels;
using System.Windows;

namespace ReiBoot.View.Downgrade
{
    /// <summary>
    /// CheckDowngradeFirmwareView.xaml 的交互逻辑
    /// </summary>
    public partial class CheckDowngradeFirmwareView : BaseView
    {
        public CheckDowngradeFirmwareView()
        {
            InitializeComponent();
        }
    }
}
