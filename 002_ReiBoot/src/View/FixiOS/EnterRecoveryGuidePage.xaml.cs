/*
 * Mirrors the DFU guide page for recovery mode: on the video click it sends a GAMessageEx with the
 * FixGuide action and label RecoveryVideo, then calls JumpLink with the Buy link type and the
 * WatchRecoveryViedo URL name.
 */
using ReiBoot.Helper;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.View.FixiOS
{
    /// <summary>
    /// EnterRecoveryGuidePage.xaml 的交互逻辑
    /// </summary>
    public partial class EnterRecoveryGuidePage : UserControl
    {
        public EnterRecoveryGuidePage()
        {
            InitializeComponent();
        }

        private void Click_Watch_Video(object sender, RoutedEventArgs e)
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.FixGuide, Label = "RecoveryVideo" });
            TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.Buy, TSCommon.UrlName.WatchRecoveryViedo);
        }
    }
}
