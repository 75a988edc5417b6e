/*
 * Code-behind of the download-failed page in the iOS repair flow; it only loads its markup.
 */
using AppService.VVM;

namespace ReiBoot.View.FixiOS
{
    /// <summary>
    /// DownloadFailedView.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadFailedView : BaseView
    {
        public DownloadFailedView()
        {
            InitializeComponent();
        }
    }
}
