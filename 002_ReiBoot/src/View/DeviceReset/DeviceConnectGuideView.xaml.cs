/*
 * Code-behind for a WPF view whose constructor only calls InitializeComponent to load the XAML
 * layout; everything else it has comes from its BaseView base class.
 */
using AppService.VVM;
using ReiBoot.Controls;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.ViewModels;
using System.Windows;
using System.Windows.Media.Animation;

namespace ReiBoot.View.DeviceReset
{
    /// <summary>
    /// DeviceConnectGuideView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceConnectGuideView : BaseView
    {
        public DeviceConnectGuideView()
        {
            InitializeComponent();
        }
    }
}
