/*
 * Loads the RepairView markup and handles the video click; it links to the same WatchRecoveryViedo
 * URL name as the recovery guide page but sends the AisiGuideRecoveryVideo action with an empty
 * label.
 */
using AppService.VVM;
using ReiBoot.Helper;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.View.FixiOS
{
    /// <summary>
    /// RepairView.xaml 的交互逻辑
    /// </summary>
    public partial class RepairView : BaseView
    {
        public RepairView()
        {
            InitializeComponent();
        }

        private void Click_Watch_Video(object sender, RoutedEventArgs e)
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.AisiGuideRecoveryVideo, Label = string.Empty });
            TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.Buy, TSCommon.UrlName.WatchRecoveryViedo);
        }
    }
}
