/*
 * A modal confirmation about deleting a backup, with a check box for also deleting the backup's
 * files. A caller runs ShowMessage, which lays out ar-AE right to left, centers the window over
 * the main window and blocks until the window closes. Afterwards the caller reads IsdeleteFile for
 * the button choice and IsdeleteSourceFile for the box. The buttons shown here set only
 * IsdeleteFile, never DialogResult, so ShowMessage's return value does not carry the choice.
 */
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using TS.UI.Controls;
using AppService.Component;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// DeletebackfileDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DeletebackfileDialog : ModernWindow
    {

        public DeletebackfileDialog()
        {
            InitializeComponent();

        }
        /// <summary>
        /// Starts false and changes only when CheckBox_Checked runs, which copies cb_isdelet's
        /// state.
        /// </summary>
        public bool IsdeleteSourceFile;
        /// <summary>
        /// Starts false, so closing the window without pressing either button reads as not
        /// deleting.
        /// </summary>
        public bool? IsdeleteFile = false;
        /// <summary>
        /// The box says whether the backup's files are deleted too.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.IsdeleteSourceFile = cb_isdelet.IsChecked == true;
        }

        public bool? ShowMessage()
        {
            if (AppService.Component.Components.LanSer.CurrentInfo.Culture.Name == "ar-AE")
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }

            // Owner is set only when a main window exists.
            if (Application.Current.MainWindow != null)
                Owner = Application.Current.MainWindow;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            this.ShowDialog();

            return DialogResult;
        }

        /// <summary>
        /// Either button sets the answer (IsdeleteFile). Close runs only if Activate succeeds.
        /// </summary>
        private void Button_Click_ok(object sender, RoutedEventArgs e)
        {
            this.IsdeleteFile = true;
            if (this.Activate())
                this.Close();
        }

        private void Button_Click_No(object sender, RoutedEventArgs e)
        {
            this.IsdeleteFile = false;
            if (this.Activate())
                this.Close();
        }

    }
}
