/*
 * Code-behind of the main page of the iOS repair flow; it only loads its markup.
 */
using AppService.VVM;

namespace ReiBoot.View.FixiOS
{
    /// <summary>
    /// FixMainView.xaml 的交互逻辑
    /// </summary>
    public partial class FixMainView : BaseView
    {
        public FixMainView()
        {
            InitializeComponent();
        }
    }
}
