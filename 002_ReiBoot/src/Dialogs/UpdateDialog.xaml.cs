using System.Windows.Controls;

namespace ReiBoot.Dialogs
{
    /// <summary>
    /// UpdateDialog.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateDialog : Controls.BaseDialog
    {
        /// <summary>
        /// The four buttons have no handlers here.
        /// </summary>
        public UpdateDialog()
        {
            InitializeComponent();
        }
    }
}
