/*
 * Loads the XAML-defined layout of a BaseDialog subclass and adds no behaviour of its own.
 */
using System.Windows.Controls;


namespace ReiBoot.Dialogs
{
    /// <summary>
    /// MessageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class MessageDialog : Controls.BaseDialog
    {
        public MessageDialog()
        {
            InitializeComponent();
        }
    }
}
