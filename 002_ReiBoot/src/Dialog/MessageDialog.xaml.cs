/*
 * Provides a general modal message window whose bindings resolve against its own properties:
 * MessageBoxType and Text describe what to show, and the command properties are bound to buttons.
 * The static Show overloads build the window, position it, show it modally and return the result
 * set by whichever command closed it. Each command stores its result before it closes the window,
 * so a window closed any other way returns None. The second overload also gives the caller the
 * window instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ReiBoot.Manager;
using Tenorshare.UI.Command;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// Interaction logic for MessageDialog.xaml
    /// </summary>
    public partial class MessageDialog : BaseDialog
    {
        /// <summary>
        /// Starts as None and is changed only by the command handlers below.
        /// </summary>
        private MessageDialogResult messageBoxResult;

        /// <summary>
        /// A plain field-backed property that raises no change notification here, so Show sets it
        /// before ShowDialog.
        /// </summary>
        private MessageDialogType messageBoxType;
        public MessageDialogType MessageBoxType {
            get { return messageBoxType; }
            set { messageBoxType = value; }
        }

        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// DataContext is the window itself, so bindings in its XAML resolve against
        /// MessageBoxType, Text and the commands.
        /// </summary>
        public MessageDialog()
        {
            InitializeComponent();
            messageBoxResult = MessageDialogResult.None;
            messageBoxType = MessageDialogType.None;
            text = string.Empty;
            this.DataContext = this;
        }

        public MessageDialogResult MessageBoxResult
        {
            get
            {
                return this.messageBoxResult;
            }
        }

        /// <summary>
        /// Centres the window on the owner when one is given and on the screen when owner is null.
        /// It returns only after the window closes.
        /// </summary>
        public static MessageDialogResult Show(Window owner, MessageDialogType dialogType, string text)
        {
            MessageDialog dialog = new MessageDialog();
            dialog.MessageBoxType = dialogType;
            dialog.Text = text;
            if (owner != null)
            {
                dialog.Owner = owner;
            }
            if (dialog.Owner != null)
            {
                dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            dialog.ShowDialog();
            return dialog.MessageBoxResult;
        }

        /// <summary>
        /// The out parameter refers to the caller's own variable and is assigned before ShowDialog.
        /// Code the caller runs while the window is open, such as an event handler, can therefore
        /// already reach the window, for example to close it.
        /// </summary>
        public static MessageDialogResult Show(Window owner, MessageDialogType dialogType, string text, out MessageDialog dialog)
        {
            MessageDialog newDialog = new MessageDialog();
            newDialog.MessageBoxType = dialogType;
            newDialog.Text = text;
            if (owner != null)
            {
                newDialog.Owner = owner;
            }
            if (newDialog.Owner != null)
            {
                newDialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            }
            else
            {
                newDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            dialog = newDialog;
            dialog.ShowDialog();
            return dialog.MessageBoxResult;
        }

        /// <summary>
        /// Each getter builds a new RelayCommand on every read. Each command records its own
        /// result, such as StopDownload here, and then closes the window; Show returns that value.
        /// </summary>
        public RelayCommand StopDownloadCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    messageBoxResult = MessageDialogResult.StopDownload;
                    this.Close();
                });
            }
        }
        public RelayCommand CancelCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    messageBoxResult = MessageDialogResult.Cancel;
                    this.Close();
                });
            }
        }
        public RelayCommand OKCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    messageBoxResult = MessageDialogResult.OK;
                    this.Close();
                });
            }
        }

        public RelayCommand RepairCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    messageBoxResult = MessageDialogResult.Repair;
                    this.Close();
                });
            }
        }

        public RelayCommand ShareCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    messageBoxResult = MessageDialogResult.Share;
                    this.Close();
                });
            }
        }

        /// <summary>
        /// Opens the iTunes address that VersionManager supplies.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            TS.Common.Helper.WebSiteHelper.OpenWebSite(VersionManager.GetInstance().GetiTunesURL());
        }

        /// <summary>
        /// Lets the user drag the window by pressing the left button anywhere that raises this
        /// handler.
        /// </summary>
        private void reiboot_messageDialog_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        /// <summary>
        /// Applies the language update to message_presenter, whatever control is passed in.
        /// </summary>
        protected override void ChangeLanguage(FrameworkElement control)
        {
            base.ChangeLanguage(message_presenter);
        }

        /// <summary>
        /// Opens Text as a web address, so it only suits messages whose text is a URL.
        /// </summary>
        private void link_home_Click(object sender, RoutedEventArgs e)
        {
            TS.Common.Helper.WebSiteHelper.OpenWebSite(Text);
        }
    }
}
