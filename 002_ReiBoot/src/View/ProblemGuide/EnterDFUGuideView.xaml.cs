/*
 * Code-behind for the enter-DFU guide view; it only loads its XAML into a BaseView.
 */
using AppService.VVM;

namespace ReiBoot.View.ProblemGuide
{
    /// <summary>
    /// EnterDFUGuideView.xaml 的交互逻辑
    /// </summary>
    public partial class EnterDFUGuideView : BaseView
    {
        public EnterDFUGuideView()
        {
            InitializeComponent();
        }
    }
}
