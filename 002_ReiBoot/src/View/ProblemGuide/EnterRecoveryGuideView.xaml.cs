/*
 * Code-behind for the enter-recovery guide view; it only loads its XAML into a BaseView.
 */
using AppService.VVM;

namespace ReiBoot.View.ProblemGuide
{
    /// <summary>
    /// EnterRecoveryGuideView.xaml 的交互逻辑
    /// </summary>
    public partial class EnterRecoveryGuideView : BaseView
    {
        public EnterRecoveryGuideView()
        {
            this.InitializeComponent();
        }
    }
}
