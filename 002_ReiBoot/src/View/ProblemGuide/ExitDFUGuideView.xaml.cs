/*
 * Code-behind for the exit-DFU guide view, which loads its XAML and opens a video link when asked.
 */
using System.Windows;

namespace ReiBoot.View.ProblemGuide
{
    using AppService.VVM;
    using System.Windows.Controls;

    /// <summary>
    /// ExitDFUGuideView.xaml 的交互逻辑
    /// </summary>
    public partial class ExitDFUGuideView : BaseView
    {
        public ExitDFUGuideView()
        {
            this.InitializeComponent();
        }

        private void Click_Watch_Video(object sender, RoutedEventArgs e)
        {
            // Opens the YoutubeIndex product link, tagged "WatchDFUVideo".
            TSCommon.ProductLinkHelper.Instance().JumpLink(TSCommon.ProductLinkType.YoutubeIndex, "WatchDFUVideo");
        }
    }
}
