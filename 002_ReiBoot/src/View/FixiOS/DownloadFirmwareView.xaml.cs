/*
 * Loads the DownloadFirmwareView markup into a BaseView; the constructor is the only member, so
 * the code-behind keeps no state.
 */
using AppService.VVM;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.View.FixiOS
{
    /// <summary>
    /// DownloadFirmwareView.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadFirmwareView : BaseView
    {
        public DownloadFirmwareView()
        {
            InitializeComponent();
        }
    }
}
