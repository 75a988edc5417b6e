/*
 * Provides a modal message dialog that binds to itself. Show builds a fresh instance, sets its
 * type and text, blocks in ShowDialog and then returns the result a command recorded. Each command
 * stores its own result value and closes the window. If the window closes any other way, the
 * result stays None. The dialog can be dragged with the left mouse button, and its hyperlink opens
 * a web address taken from the version manager.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ReiBoot.Helper;
using TS.Common;
using ReiBoot.Manager;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// MessageNewDialog.xaml 的交互逻辑
    /// </summary>
    public partial class MessageNewDialog : BaseDialog
    {
        /// <summary>
        /// Last instance created by Show; replaced on each call.
        /// </summary>
        private static MessageNewDialog s_MessageBoxNew;
        private MessageDialogNewResult messageBoxNewResult;
        private MessageDialogNewType messageBoxNewType;
        private string text;

        public MessageNewDialog()
        {
            this.InitializeComponent();
            // These defaults are what Show returns when no command closes the dialog.
            this.messageBoxNewResult = MessageDialogNewResult.None;
            this.messageBoxNewType = MessageDialogNewType.None;
            this.text = string.Empty;
            // Binding to itself lets the XAML reach Text, MessageBoxNewType and the commands
            // below.
            this.DataContext = this;
        }

        /// <summary>
        /// Read-only from outside; only the commands below assign the backing field.
        /// </summary>
        public MessageDialogNewResult MessageBoxNewResult
        {
            get { return this.messageBoxNewResult; }
        }

        public MessageDialogNewType MessageBoxNewType
        {
            get { return this.messageBoxNewType; }
            set { this.messageBoxNewType = value; }
        }

        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }

        public static MessageDialogNewResult Show(Window owner, MessageDialogNewType dialogType, string text)
        {
            s_MessageBoxNew = new MessageNewDialog();
            s_MessageBoxNew.MessageBoxNewType = dialogType;
            s_MessageBoxNew.Text = text;

            if (owner != null)
            {
                s_MessageBoxNew.Owner = owner;
            }
            if (s_MessageBoxNew.Owner != null)
            {
                s_MessageBoxNew.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                s_MessageBoxNew.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            s_MessageBoxNew.ShowDialog();
            // Read after ShowDialog returns, by which point any command that closed the window has
            // stored its value.
            return s_MessageBoxNew.MessageBoxNewResult;
        }

        public Tenorshare.UI.Command.RelayCommand StopDownloadCommand
        {
            get
            {
                // Each getter returns a new command object. All five commands follow the same
                // pattern: set one result value, then close.
                return new Tenorshare.UI.Command.RelayCommand(p =>
                {
                    this.messageBoxNewResult = MessageDialogNewResult.StopDownload;
                    this.Close();
                });
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public Tenorshare.UI.Command.RelayCommand CancelCommand
        {
            get
            {
                return new Tenorshare.UI.Command.RelayCommand(p =>
                {
                    this.messageBoxNewResult = MessageDialogNewResult.Cancel;
                    this.Close();
                });
            }
        }

        public Tenorshare.UI.Command.RelayCommand OKCommand
        {
            get
            {
                return new Tenorshare.UI.Command.RelayCommand(p =>
                {
                    this.messageBoxNewResult = MessageDialogNewResult.OK;
                    this.Close();
                });
            }
        }

        public Tenorshare.UI.Command.RelayCommand RepairCommand
        {
            get
            {
                return new Tenorshare.UI.Command.RelayCommand(p =>
                {
                    this.messageBoxNewResult = MessageDialogNewResult.Repair;
                    this.Close();
                });
            }
        }

        public Tenorshare.UI.Command.RelayCommand ShareCommand
        {
            get
            {
                return new Tenorshare.UI.Command.RelayCommand(p =>
                {
                    this.messageBoxNewResult = MessageDialogNewResult.Share;
                    this.Close();
                });
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The address comes from VersionManager, not from the dialog text.
            TS.Common.Helper.WebSiteHelper.OpenWebSite(VersionManager.GetInstance().GetiTunesURL());
        }

        private void reiboot_messageDialog_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is only valid while the left button is held down, hence the check.
                this.DragMove();
            }
        }

        protected override void ChangeLanguage(FrameworkElement control)
        {
            // Language changes are applied to message_presenter instead of the passed control.
            base.ChangeLanguage(message_presenter);
        }
    }
}
