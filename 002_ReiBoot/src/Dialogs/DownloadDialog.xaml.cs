/*
 * Loads the XAML-defined layout of a BaseDialog subclass and adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace ReiBoot.Dialogs
{
    /// <summary>
    /// DownloadDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadDialog : Controls.BaseDialog
    {
        public DownloadDialog()
        {
            InitializeComponent();
        }
    }
}
