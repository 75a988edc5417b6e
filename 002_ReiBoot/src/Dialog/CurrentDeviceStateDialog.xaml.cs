/*
 * Loads the window's layout from its XAML in the constructor; it holds no other code.
 */
using System.Windows;
using TS.UI.Controls;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// CurrentDeviceStateDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CurrentDeviceStateDialog : ModernWindow
    {
        public CurrentDeviceStateDialog()
        {
            InitializeComponent();
        }
    }
}
