/*
 * Loads the EnterDFUGuidePage markup, a UserControl, and handles one click: it sends a GAMessageEx
 * with the FixGuide action and label DFUVideo, then calls JumpLink with the Buy link type and the
 * WatchDfuViedo URL name.
 */
using ReiBoot.Helper;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.View.FixiOS
{
    /// <summary>
    /// EnterDFUGuidePage.xaml 的交互逻辑
    /// </summary>
    public partial class EnterDFUGuidePage : UserControl
    {
        public EnterDFUGuidePage()
        {
            InitializeComponent();
        }

        private void Click_Watch_Video(object sender, RoutedEventArgs e)
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.FixGuide, Label = "DFUVideo" });
            TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.Buy, TSCommon.UrlName.WatchDfuViedo);
        }
    }
}
