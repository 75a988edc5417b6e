/*
 * Loads the ConnectDeviceView markup into a BaseView; the code-behind holds no handlers or state
 * of its own.
 */
using AppService.VVM;
using System.Windows;

namespace ReiBoot.View.FixiOS
{
    /// <summary>
    /// ConnectDeviceView.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectDeviceView : BaseView
    {
        public ConnectDeviceView()
        {
            InitializeComponent();
        }
    }
}
