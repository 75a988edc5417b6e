/*
 * Code-behind of the repair-mode choice page in the iOS repair flow; it only loads its markup.
 */
using AppService.VVM;

namespace ReiBoot.View.FixiOS
{
    /// <summary>
    /// SelectFixModeView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectFixModeView : BaseView
    {
        public SelectFixModeView()
        {
            InitializeComponent();
        }
    }
}
