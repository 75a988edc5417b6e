/*
 * Code-behind of the quick reset page: the constructor loads its XAML, and no other logic is here.
 */
using AppService.VVM;

namespace ReiBoot.View.DeviceReset
{
    /// <summary>
    /// QuickResetView.xaml 的交互逻辑
    /// </summary>
    public partial class QuickResetView : BaseView
    {
        public QuickResetView()
        {
            InitializeComponent();
        }
    }
}
