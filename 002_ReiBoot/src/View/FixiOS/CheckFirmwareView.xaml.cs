/*
 * Loads the CheckFirmwareView markup; unlike most sibling views it derives from UserControl rather
 * than BaseView.
 */
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.View.FixiOS
{
    /// <summary>
    /// CheckFirmwareView.xaml 的交互逻辑
    /// </summary>
    public partial class CheckFirmwareView : UserControl
    {
        public CheckFirmwareView()
        {
            InitializeComponent();
        }
    }
}
