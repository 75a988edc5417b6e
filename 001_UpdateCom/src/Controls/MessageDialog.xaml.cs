/*
 * Builds a modal message window from Show's arguments, binds its XAML to itself, and blocks in
 * ShowDialog until the window closes. Each button handler records its side in _result before
 * closing. Show then returns Left or Right, or None when the window was closed any other way.
 */
using System.Windows;
using System.Windows.Input;
using UpdateCom.EnumAndTemplateSelector;

namespace UpdateCom.Controls
{
    /// <summary>
    /// A small modal message box in the updater's style; the templates for its icon and buttons
    /// are picked by the two template selectors from this window's resources.
    /// </summary>
    public partial class MessageDialog : Window
    {
        public string DialogTitle { get; private set; }

        public string Message { get; private set; }

        public ExMessageBoxImage Image { get; private set; }

        public ExMessageBoxButton Button { get; private set; }

        public string LeftText { get; private set; }

        public string RightText { get; private set; }

        private ExMessageBoxResult _result = ExMessageBoxResult.None;

        /// <summary>
        /// Private, so a dialog can only be made and filled through Show.
        /// </summary>
        private MessageDialog()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public static ExMessageBoxResult Show(Window owner, string title, string content, ExMessageBoxImage image, ExMessageBoxButton button, string leftText, string rightText)
        {
            MessageDialog dialog = new MessageDialog
            {
                DialogTitle = title,
                Message = content,
                Image = image,
                Button = button,
                LeftText = leftText,
                RightText = rightText
            };
            // With an owner, the dialog copies the owner's flow direction, so a right-to-left
            // owner gets a mirrored dialog. Without an owner, the dialog is centred on the screen.
            if (owner != null)
            {
                dialog.Owner = owner;
                dialog.FlowDirection = owner.FlowDirection;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            dialog.ShowDialog();
            // ShowDialog has returned here, so the window is closed and _result is final.
            return dialog._result;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Lets a left press on any part of the window that passes the press on here drag the
            // whole window.
            this.DragMove();
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            _result = ExMessageBoxResult.Left;
            this.Close();
        }

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            _result = ExMessageBoxResult.Right;
            this.Close();
        }
    }
}
