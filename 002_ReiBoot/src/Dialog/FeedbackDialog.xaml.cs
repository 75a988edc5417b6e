/*
 * Collects an email address and a feedback text, checks both, then sends them with an archive of
 * the logs folder and shows the stages in PART_MessageBox by swapping in one of three content
 * templates. ShowFeedbackDialog closes any dialog it opened before and shows a new modal one over
 * the main window. MetroWindow_Loaded resolves the storyboards and templates that submitting and
 * retrying use. Submitting hands the archive and mail work to a background task and routes every
 * template change back through DispatcherHelper.
 */
using DllWrapper.FeedBack;
using log4net;
using Newtonsoft.Json;
using ReiBoot.Helper;
using ReiBoot.Helper.Network;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Windows.Media.Animation;
using RegisterAndLog;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// Interaction logic for FeedbackDialog.xaml
    /// </summary>
    public partial class FeedbackDialog : BaseDialog
    {
        /// <summary>
        /// Holds the dialog last opened by ShowFeedbackDialog, which closes that dialog before it
        /// creates a new one.
        /// </summary>
        public static FeedbackDialog Instance;

        /// <summary>
        /// Resolved in MetroWindow_Loaded and left null if the resource key is absent.
        /// </summary>
        Storyboard msgStartstoryboard = null;
        Storyboard msgEndstoryboard = null;

        /// <summary>
        /// Templates for the submitting, succeeded and failed states, all taken from
        /// PART_MessageBox's resources on load.
        /// </summary>
        DataTemplate submitTemplate = null;
        DataTemplate submitSucceedTemplate = null;
        DataTemplate submitFailedTemplate = null;

        public FeedbackDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Submit starts disabled and becomes enabled when either input box is edited.
        /// TryFindResource returns null for a missing key, and so does the as cast for a resource
        /// of another type.
        /// </summary>
        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            btn_submit.IsEnabled = false;
            tb_contentEmpty.Visibility = Visibility.Hidden;

            msgStartstoryboard = TryFindResource("MessageBeginBoxStoryboard") as Storyboard;
            msgEndstoryboard = TryFindResource("MessageCloseBoxStoryboard") as Storyboard;

            submitTemplate = PART_MessageBox.TryFindResource("SubmitTemplate") as DataTemplate;
            submitSucceedTemplate = PART_MessageBox.TryFindResource("SubmitSucceed") as DataTemplate;
            submitFailedTemplate = PART_MessageBox.TryFindResource("SubmitFailed") as DataTemplate;
        }

        /// <summary>
        /// Centres the dialog on the application's main window and blocks the caller until it
        /// closes, because ShowDialog is modal.
        /// </summary>
        public static void ShowFeedbackDialog()
        {
            if (Instance != null)
            {
                Instance.Close();
                Instance = null;
            }

            Instance = new FeedbackDialog();
            Instance.Owner = Application.Current.MainWindow;
            Instance.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Instance.ShowDialog();
        }

        /// <summary>
        /// Any edit puts the notice back to the normal text colour and the require-email prompt,
        /// which clears the red error from a failed check, and re-enables submit.
        /// </summary>
        private void tb_email_TextChanged(object sender, TextChangedEventArgs e)
        {
            tb_notify.Foreground = new SolidColorBrush(SystemColors.ControlTextColor);
            tb_notify.Text = LanguageHelper.GetInstance().GetString("FeedBackDialog_requireEmail");
            btn_submit.IsEnabled = true;
        }

        /// <summary>
        /// Disables submit first so a second click cannot start another send while one is running.
        /// It is enabled again by editing either box or by Retry. The email is checked before the
        /// content, so when both are invalid only the email error shows.
        /// </summary>
        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            btn_submit.IsEnabled = false;
            tb_contentEmpty.Visibility = Visibility.Hidden;
            var email = tb_email.Text;
            if (!Verify.IsEmail(email))
            {
                tb_notify.Foreground = new SolidColorBrush(Colors.Red);
                tb_notify.Text = LanguageHelper.GetInstance().GetString("FeedBackDialog_correctEmail");
                tb_notify.Visibility = Visibility.Visible;
                return;
            }

            // Reads the rich text box through a range that spans its whole document and trims it,
            // so content made only of whitespace counts as empty.
            TextRange textRange = new TextRange(tb_content.Document.ContentStart, tb_content.Document.ContentEnd);
            string content = textRange.Text.Trim();
            if (string.IsNullOrEmpty(content))
            {
                tb_contentEmpty.Visibility = Visibility.Visible;
                return;
            }

            // Without the opening storyboard the submitting template is not shown either, but the
            // send still goes ahead.
            if (msgStartstoryboard != null)
            {
                msgStartstoryboard.Begin();
                PART_MessageBox.ContentTemplate = submitTemplate;
            }

            int res = -1;
            if (textRange != null)
            {
                // The outer task only posts back through DispatcherHelper. The network check and
                // template changes run there, and the slow archive and mail work runs in the inner
                // task.
                Task.Factory.StartNew(() =>
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (res == 0)
                        {
                            PART_MessageBox.ContentTemplate = submitSucceedTemplate;
                        }
                        else
                        {
                            // With no network the failed template is shown and nothing is sent;
                            // otherwise the result is shown after zipping and sending.
                            if (!NetworkStatus.IsAvailable)
                            {
                                PART_MessageBox.ContentTemplate = submitFailedTemplate;
                            }
                            else
                            {
                                Task.Factory.StartNew(() =>
                                {
                                    // Runs the bundled 7z.exe with "a -t7z" to add everything
                                    // under logs to attachment.zip. The working directory is the
                                    // application base directory, so both relative paths resolve
                                    // there.
                                    string fileName = "attachment.zip";
                                    System.Diagnostics.Process pro = new System.Diagnostics.Process();
                                    pro.StartInfo.Arguments = " a -t7z " + "\"" + fileName + "\" " + @"""logs\*""";
                                    pro.StartInfo.CreateNoWindow = true;
                                    pro.StartInfo.FileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z", "7z.exe");
                                    pro.StartInfo.UseShellExecute = false;
                                    pro.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                                    pro.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;

                                    // Start can throw, for example when the executable is missing.
                                    // The exception is logged and handled like a false return: the
                                    // failed template is shown and nothing is sent.
                                    var isStartRet = false;
                                    try
                                    {
                                        isStartRet = pro.Start();
                                    }
                                    catch (Exception ex)
                                    {
                                        LogHelper.WriteLog(ex.Message, ex);
                                    }
                                    if (!isStartRet)
                                    {
                                        DispatcherHelper.CheckBeginInvokeOnUI(() => PART_MessageBox.ContentTemplate = submitFailedTemplate);
                                        return;
                                    }

                                    // Blocks this worker thread until the archiver exits, so the
                                    // archive is written before it is attached.
                                    pro.WaitForExit();
                                    string attachmentPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
                                    // Tries the send up to three times and stops at the first
                                    // success, which shows the success template. If all three
                                    // fail, the failed template is shown.
                                    for (int i = 0; i < 3; i++)
                                    {
                                        // The attempts follow each other without any delay between
                                        // them.
                                        var ret = DllWrapper.FeedBack.FeedBack.SendMail(4, email, content, attachmentPath);
                                        if (ret)
                                        {
                                            DispatcherHelper.CheckBeginInvokeOnUI(() => PART_MessageBox.ContentTemplate = submitSucceedTemplate);
                                            return;
                                        }
                                    }
                                    DispatcherHelper.CheckBeginInvokeOnUI(() => PART_MessageBox.ContentTemplate = submitFailedTemplate);
                                });
                            }
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Sets the box back to checked on every click, so the user cannot clear it.
        /// </summary>
        private void cb_attach_Click(object sender, RoutedEventArgs e)
        {
            cb_attach.IsChecked = true;
        }

        /// <summary>
        /// Does nothing while tb_contentEmpty is still null. Otherwise it hides the empty-content
        /// warning and re-enables submit.
        /// </summary>
        private void tb_content_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tb_contentEmpty != null)
            {
                tb_contentEmpty.Visibility = Visibility.Hidden;
                if (!btn_submit.IsEnabled)
                    btn_submit.IsEnabled = true;
            }
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Plays the closing storyboard over the message box and re-enables submit, so the user can
        /// send again with the same inputs.
        /// </summary>
        private void btn_retry_Click(object sender, RoutedEventArgs e)
        {
            msgEndstoryboard.Begin();
            btn_submit.IsEnabled = true;
        }

        /// <summary>
        /// Ignores the control it is given and always applies the language update to
        /// Feedback_content.
        /// </summary>
        protected override void ChangeLanguage(FrameworkElement control)
        {
            base.ChangeLanguage(Feedback_content);
        }
    }
}
