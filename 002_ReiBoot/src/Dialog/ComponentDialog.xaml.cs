/*
 * Shows a modal dialog bound to the shared install-component view model and reacts to its step
 * changes. A finished download or install reports an event through GA. A successful install also
 * calls iTunesHelper.SetFixdiTunes and starts a one-second countdown. When the countdown ends, the
 * executable is relaunched with a "Restart" argument and the current application shuts down. The
 * static field keeps the shown instance so the closing handler can use it as owner of its
 * confirmation prompt.
 */
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.ViewModel;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// ComponentDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ComponentDialog : BaseDialog
    {
        InstallComponentViewModel vm;
        DispatcherTimer restartTimer;
        /// <summary>
        /// Holds the most recently shown instance; ShowComponentDialog replaces it on every call.
        /// </summary>
        private static ComponentDialog s_MessageBox;
        Storyboard ArrowStoryboard = new Storyboard();
        /// <summary>
        /// Countdown value shown in the restart text; decremented once per tick.
        /// </summary>
        private int Index = 5;

        private ComponentDialog()
        {
            InitializeComponent();
            this.Title = VersionManager.GetInstance().CurrentVersion.ProductName ;
            vm = ViewModelLocator.GetInstance().InstallComponent;
            this.DataContext = vm;
            restartTimer = new DispatcherTimer();
            restartTimer.Interval = new TimeSpan(0, 0, 1);
            restartTimer.Tick += RestartTimer_Tick;
            // The view model comes from the locator, so its step changes drive this dialog; only
            // DownloadFinished and InstallSucceed do anything here.
            vm.StepChangedCallBack += (p) =>
            {
                switch (p)
                {
                    case InstallComponentStep.Downloading:
                        break;
                    case InstallComponentStep.DownloadTimeOut:
                        break;
                    case InstallComponentStep.DownloadFinished:
                        {
                            GA.GetInstance().SendMessageToGA(new GAMessage() { Action = GAAction.iTunesDSuccess,Message= "" });
                        }
                        break;
                    case InstallComponentStep.Installing:
                        break;
                    case InstallComponentStep.InstallSucceed:
                        {
                            GA.GetInstance().SendMessageToGA(new GAMessage() { Action = GAAction.iTunesInstallSuccess,Message="" });
                            iTunesHelper.SetFixdiTunes();
                            // Reset before starting so the countdown always begins at 5.
                            Index = 5;
                            restartTimer.IsEnabled = true;
                            restartTimer.Start();
                        }
                        break;
                    case InstallComponentStep.InstallFailed:
                        break;
                }
            };
        }

        void RestartTimer_Tick(object sender, EventArgs e)
        {
            // Trace from Index 5: ticks one to five show 5, 4, 3, 2, 1 and leave Index at 0, so
            // the sixth tick, about six seconds after start, calls Exit.
            if (Index <= 0)
            {
                //关闭EXE
                Exit();
            }
            // The text block is looked up by name inside root_content on every tick; if it is not
            // found, the countdown still runs but nothing is displayed.
            TextBlock target = Helper.VisualTreeHelper.GetChildObject<TextBlock>(this.root_content, "Restart_ReiBoot_in_5_seconds");
            if (target != null)
            {
                target.Text = String.Format(ReiBoot.Helper.LanguageHelper.GetInstance().GetString("ComponentDialog_restart"), Index);
            }
            Index--;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            Exit();
        }

        void Exit()
        {
            // Stop the timer first so no further ticks run while the new process starts.
            restartTimer.IsEnabled = false;
            restartTimer.Stop();
            // Starts the same executable again with the Restart argument, without the shell,
            // before this instance shuts down.
            System.Diagnostics.ProcessStartInfo ps = new System.Diagnostics.ProcessStartInfo(System.Windows.Forms.Application.ExecutablePath);
            ps.Arguments = "Restart";
            ps.UseShellExecute = false;
            System.Diagnostics.Process.Start(ps);
            Application.Current.Shutdown();
        }

        public static void ShowComponentDialog(Window owner)
        {
            // A new dialog is built on each call; without an owner it is centered on the screen,
            // and ShowDialog blocks until it closes.
            s_MessageBox = new ComponentDialog();
            if (owner != null)
            {
                s_MessageBox.Owner = owner;
            }
            if (s_MessageBox.Owner != null)
            {
                s_MessageBox.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            }
            else
            {
                s_MessageBox.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
            s_MessageBox.ShowDialog();
        }

        protected override void ChangeLanguage(FrameworkElement control)
        {
            // Ignores the passed control and applies the language change to root_content.
            base.ChangeLanguage(root_content);
        }

        private void Reiboot_componentDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only a failed install asks for confirmation: OK lets the window close, and any other
            // answer cancels the close and keeps it open.
            if (ViewModelLocator.GetInstance().InstallComponent.Step == InstallComponentStep.InstallFailed)
            {
                string text = LanguageHelper.GetInstance().GetString("Install_Itunes_Failed_Popup_Tip") + "\n" +
                                LanguageHelper.GetInstance().GetString("Install_Itunes_Failed_Popup_Tip_2");
                if (MessageDialogResult.OK == MessageDialog.Show(s_MessageBox, MessageDialogType.CommonOKCancelTemplate, text))
                {
                    return;
                }
                e.Cancel = true;
            }
        }
    }
}
