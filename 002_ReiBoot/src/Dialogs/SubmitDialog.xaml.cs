/*
 * Checks a four-field submission form and hands a valid one to the SubmitViewModel in the
 * DataContext. On submit, CheckInputContent outlines each empty or malformed field in red, and
 * shows the email error text when the email is malformed. Each field's focus handler turns that
 * field's border gray again and closes its popup. When every check passes, all borders turn gray,
 * the button shows a localized submitting label, a progress indicator appears, and SubmitCommand
 * runs with a null parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using ReiBoot.ViewModel;

namespace ReiBoot.Dialogs
{
    /// <summary>
    /// SubmitDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SubmitDialog : Controls.BaseDialog
    {
        public SubmitDialog()
        {
            InitializeComponent();
            // The email error text starts hidden and appears only after a failed email check.
            tbEmailError.Visibility = Visibility.Hidden;
        }

        public bool CheckInputContent()
        {
            // Every check runs even after one fails, so all bad fields are marked at once rather
            // than only the first.
            bool isInputCompleted = true;

            // Only an exactly empty string counts as missing, so input made only of whitespace
            // passes.
            if (tbName.Text == string.Empty)
            {
                tbName.BorderBrush = new SolidColorBrush(Colors.Red);
                isInputCompleted = false;
            }

            if (tbDeviceInfo.Text == string.Empty)
            {
                tbDeviceInfo.BorderBrush = new SolidColorBrush(Colors.Red);
                isInputCompleted = false;
            }

            if (tbProblem.Text == string.Empty)
            {
                tbProblem.BorderBrush = new SolidColorBrush(Colors.Red);
                isInputCompleted = false;
            }

            if (!Regex.IsMatch(tbEmail.Text, @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*"))
            {
                tbEmail.BorderBrush = new SolidColorBrush(Colors.Red);
                tbEmailError.Visibility = Visibility.Visible;
                isInputCompleted = false;
            }

            return isInputCompleted;
        }

        /// <summary>
        /// Runs whenever focus moves into or out of the field, so any focus change clears the red
        /// marking and the error text.
        /// </summary>
        private void tbEmail_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            tbEmail.BorderBrush = new SolidColorBrush(Colors.Gray);
            tbEmailError.Visibility = Visibility.Hidden;
            tbEmailPopup.IsOpen = false;
        }

        private void tbDeviceInfo_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            tbDeviceInfo.BorderBrush = new SolidColorBrush(Colors.Gray);
            tbDeviceInfoPopup.IsOpen = false;
        }

        private void tbProblem_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            tbProblem.BorderBrush = new SolidColorBrush(Colors.Gray);
            tbProblemPopup.IsOpen = false;
        }

        private void tbName_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            tbName.BorderBrush = new SolidColorBrush(Colors.Gray);
            tbNamePopup.IsOpen = false;
        }

        private void SubmitButton_Click(object sender, RoutedEventArgs e)
        {
            if (CheckInputContent())
            {
                this.tbName.BorderBrush = new SolidColorBrush(Colors.Gray);
                this.tbProblem.BorderBrush = new SolidColorBrush(Colors.Gray);
                this.tbDeviceInfo.BorderBrush = new SolidColorBrush(Colors.Gray);
                this.tbEmail.BorderBrush = new SolidColorBrush(Colors.Gray);

                // FindResource throws if this key is not found in the application's resources.
                this.SubmitButton.Content = (string)Application.Current.FindResource("Submit_Notify_Submitting");
                this.SubmitProgress.Visibility = Visibility.Visible;
                (this.DataContext as SubmitViewModel).SubmitCommand.Execute(null);
            }
        }
    }
}
