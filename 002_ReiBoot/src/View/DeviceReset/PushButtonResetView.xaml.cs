/*
 * Code-behind of the push-button reset page: the constructor loads its XAML, and no other logic is
 * here.
 */
using AppService.VVM;

namespace ReiBoot.View.DeviceReset
{
    /// <summary>
    /// PushButtonResetView.xaml 的交互逻辑
    /// </summary>
    public partial class PushButtonResetView : BaseView
    {
        public PushButtonResetView()
        {
            InitializeComponent();
        }
    }
}
