/*
 * Code-behind of the firmware-ready page in the iOS repair flow; it only loads its markup.
 */
using AppService.VVM;

namespace ReiBoot.View.FixiOS
{
    /// <summary>
    /// ReadyFirmwareView.xaml 的交互逻辑
    /// </summary>
    public partial class ReadyFirmwareView : BaseView
    {
        public ReadyFirmwareView()
        {
            InitializeComponent();
        }
    }
}
