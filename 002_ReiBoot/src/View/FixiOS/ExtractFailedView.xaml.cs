/*
 * Loads the ExtractFailedView markup into a BaseView; there are no handlers, fields or other logic
 * here.
 */
using System.Windows;
using System.Windows.Controls;
using AppService.VVM;

namespace ReiBoot.View.FixiOS
{
    /// <summary>
    /// ExtractFailedView.xaml 的交互逻辑
    /// </summary>
    public partial class ExtractFailedView : BaseView
    {
        public ExtractFailedView()
        {
            InitializeComponent();
        }
    }
}
