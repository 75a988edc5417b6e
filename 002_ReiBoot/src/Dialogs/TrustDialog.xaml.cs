using System.Windows.Controls;

namespace ReiBoot.Dialogs
{
    /// <summary>
    /// TrustDialog.xaml 的交互逻辑
    /// </summary>
    public partial class TrustDialog : Controls.BaseDialog
    {
        /// <summary>
        /// Only the title row has content; the body grid starts empty.
        /// </summary>
        public TrustDialog()
        {
            InitializeComponent();
        }
    }
}
