/*
 * Shows the progress and the outcome of a system repair by swapping the ContentTemplate of
 * root_present among named DataTemplate resources. The constructor subscribes to the shared
 * RepairSystem view model's result, no-device and step callbacks and to language changes,
 * marshalling view-model callbacks onto the UI thread before touching controls. The button and
 * link handlers work out which outcome is on screen by comparing the current template with
 * FindResource results, send a matching analytics event, then navigate, open a link or show the
 * feedback dialog. The view model's DeviceRepairState (true, false or null) lets
 * UserControl_Loaded rebuild the right template when the page is shown again. parentControl is
 * only set in UserControl_Loaded, so every handler that uses it expects the page to have loaded
 * first.
 */
using ReiBoot.Dialog;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.ViewModel;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TSCommon;
using RegistryKey = Microsoft.Win32.RegistryKey;
using Path=System.IO.Path;
using Microsoft.Win32;

namespace ReiBoot.Pages.RepairSystem
{
    /// <summary>
    /// page_repair_repairing.xaml 的交互逻辑
    /// </summary>
    public partial class page_repair_repairing : UserControl
    {
        /// <summary>
        /// Found in UserControl_Loaded by walking up the visual tree to the element named
        /// "repair_main"; it stays null until then, and the result, no-device and most button
        /// handlers dereference it.
        /// </summary>
        private page_repair_modules_main parentControl = null;

        /// <summary>
        /// Message Text displayed when repairing
        /// </summary>
        private String msgText;
        /// <summary>
        /// Every handler attached here goes on the singleton view model or LanguageHelper, so
        /// constructing another instance of this page adds another set of handlers to the same
        /// events.
        /// </summary>
        public page_repair_repairing()
        {
            this.InitializeComponent();
            // The page binds to the same RepairSystem instance whose callbacks it handles, so
            // template bindings and code read the same state.
            this.DataContext = ViewModelLocator.GetInstance().RepairSystem;
            // The result callback can arrive from outside the UI thread, which is why all of its
            // work is posted through DispatcherHelper before any control or resource is touched.
            ViewModelLocator.GetInstance().RepairSystem.RepairResultCallBack += (p) =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // The restore log code is looked up for the device ECID kept in app config; it
                    // is reported for success and failure alike, and on failure it also picks the
                    // no-space templates when it equals -1002.
                    var ecid = ConfigHelper.GetAppConfig("RepairDeviceEcid");
                    var code = DeviceManager.GetInstance().GetRestoreLogCode(ecid);
                    GA.GetInstance().SendMessageToGA(new GAMessage { Action = GAAction.FlashCode, IsTrial = true, Message = String.Format("{0}", code) });


                    if (p == true)
                    {
                        // Recording true lets UserControl_Loaded show the success template again
                        // if the page is reloaded before Done resets the state.
                        ViewModelLocator.GetInstance().RepairSystem.DeviceRepairState = true;
                        root_present.ContentTemplate = (DataTemplate)FindResource("RepairSucceedTemplate");

                        #region GA

                        // Only the action differs between deep and standard repair; the message is
                        // "Sta" in both cases.
                        GA.GetInstance().SendMessageToGA(new GAMessage()
                        {
                            Action = ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair ? GAAction.Pro_Repairing_005 : GAAction.Sta_Repairing_005,
                            IsTrial = true,
                            Message = "Sta"
                        });

                        #endregion
                    }
                    else
                    {
                        // False makes UserControl_Loaded show one of the failure templates on
                        // reload.
                        ViewModelLocator.GetInstance().RepairSystem.DeviceRepairState = false;

                        String templateName = "";

                        // Left unassigned on purpose: each of the six branches below sets it,
                        // which satisfies definite assignment before the send at the end.
                        GAAction action;
                        string gaMessage = string.Empty;

                        // An available app upgrade outranks the restore code: with a new version
                        // and code -1002 the page still shows FailedNotNewVersionTemplate, and
                        // only without an upgrade does -1002 lead to a no-space template.
                        if (UpgradeHelper.HasNewVersion())
                        {
                            templateName = "FailedNotNewVersionTemplate";
                            if (ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair)
                            {
                                action = GAAction.ProRepairFailed007;
                                gaMessage = "DeepTooLowVersion";
                            }
                            else
                            {
                                action = GAAction.StaRepairFailed007;
                                gaMessage = "StdTooLowVersion";
                            }
                        }
                        else if (code == -1002)
                        {
                            if (ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair)
                            {
                                templateName = "AdvFailedWithNoSpaceTemplate";
                                action = GAAction.ProRepairFailed007;
                                gaMessage = "DeepNoEnoughSpace";
                            }
                            else
                            {
                                templateName = "StaFailedWithNoSpaceTemplate";
                                action = GAAction.StaRepairFailed007;
                                gaMessage = "StdNoEnoughSpace";
                            }
                        }
                        else
                        {
                            // Any code other than -1002, with no upgrade pending, falls through to
                            // the generic failure template for the current repair mode.
                            if (ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair)
                            {
                                templateName = "AdvFailedTemplate";
                                action = GAAction.ProRepairFailed007;
                                gaMessage = "DeepRepairFailed";
                            }
                            else
                            {
                                templateName = "StaFailedWithOtherTemplate";
                                action = GAAction.StaRepairFailed007;
                                gaMessage = "StaRepairFailed";
                            }
                        }
                        // FindResource throws if no resource has this key, so each templateName
                        // set above must exist in the page's resources.
                        root_present.ContentTemplate = (DataTemplate)FindResource(templateName);

                        GA.GetInstance().SendMessageToGA(new GAMessage
                        {
                            Action = action,
                            IsTrial = true,
                            Message = gaMessage
                        });
                    }

                    // Restore the back button to Enable
                    this.parentControl.SetEnableNavigateBack("page_repair_repairing.xaml", true);

                    // reset the reason that blocks closing the window
                    MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                    mainWindow.StopReason = StopClosingReason.REASON_NONE;
                });
            };

            // Raised when the device disappears during the run; the handler sends the user one
            // page back.
            ViewModelLocator.GetInstance().RepairSystem.NoDeviceCallBack += OnRemoveDeviceAtVerifyFirmware;

            // Progress callback: step says which phase is running and msg carries the view model's
            // text for it, which is shown as-is for any step not listed below.
            ViewModelLocator.GetInstance().RepairSystem.RepairSystemCallBack += (ReiBoot.ViewModel.RepairSystemStep step, String msg) =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // The text blocks live inside whichever template root_present currently shows,
                    // so they are looked up by name on every update rather than held as fields.
                    TextBlock title = VisualTreeHelper.GetChildObject<TextBlock>(this.root_present, "tb_title");
                    TextBlock txt_msg = VisualTreeHelper.GetChildObject<TextBlock>(this.root_present, "tb_msg");
                    // If the shown template lacks either block, the update is only logged and
                    // dropped.
                    if (title != null && txt_msg != null)
                    {
                        txt_msg.Text = msg;
                        switch (step)
                        {
                            // Verification reports an analytics event once per callback and
                            // replaces msg with localized text, so the raw message is not shown
                            // for this step.
                            case ReiBoot.ViewModel.RepairSystemStep.STEP_VERIFY:
                                GA.GetInstance().SendMessageToGA(new GAMessage
                                {
                                    Action = GAAction.R_FirmwareCheck002003,
                                    IsTrial = true,
                                    Message = ""
                                });

                                title.Text = LanguageHelper.GetInstance().GetString("page_repair_repairing_notify_verifyinganddecompressing");
                                txt_msg.Text = LanguageHelper.GetInstance().GetString("page_repair_repairing_notify_verifying");
                                break;
                            case ReiBoot.ViewModel.RepairSystemStep.STEP_DECOMPRESSION:
                                title.Text = LanguageHelper.GetInstance().GetString("page_repair_repairing_notify_verifyinganddecompressing");
                                // Kept so a later language change can rebuild the decompression
                                // line with the same value in the {0} slot.
                                this.msgText = msg;
                                // msg fills the {0} placeholder of the localized decompressing
                                // text.
                                txt_msg.Text = string.Format(LanguageHelper.GetInstance().GetString("page_repair_repairing_notify_decompressing"), msg);
                                break;
                            case ReiBoot.ViewModel.RepairSystemStep.STEP_REPAIR:
                                title.Text = LanguageHelper.GetInstance().GetString("page_repair_repairing_notify_Repairing");
                                // Saves whatever the message block shows at this moment, normally
                                // the last formatted decompression line, before it is replaced by
                                // the wait-time text.
                                this.msgText = txt_msg.Text;
                                txt_msg.Text = LanguageHelper.GetInstance().GetString("page_repair_repairing_notify_wait_time");
                                break;
                        }
                    }
                    else
                    {
                        LogHelper.WriteLog("tb_title or tb_msg is null!");
                    }
                });
            };

            // Runs directly on the thread raising the language event, without the dispatcher, and
            // rebuilds the texts from the view model's current RepairStep rather than from the
            // last callback.
            LanguageHelper.GetInstance().ChangeLanguageEvent += (object p, EventArgs q) =>
             {
                 TextBlock title = VisualTreeHelper.GetChildObject<TextBlock>(this.root_present, "tb_title");
                 TextBlock txt_msg = VisualTreeHelper.GetChildObject<TextBlock>(this.root_present, "tb_msg");
                 // Only the title is checked; txt_msg is assumed to be present whenever tb_title
                 // is.
                 if (title != null)
                 {
                     switch (ViewModelLocator.GetInstance().RepairSystem.RepairStep)
                     {
                         case ReiBoot.ViewModel.RepairSystemStep.STEP_VERIFY:
                             title.Text = LanguageHelper.GetInstance().GetString("page_repair_repairing_notify_verifyinganddecompressing");
                             txt_msg.Text = LanguageHelper.GetInstance().GetString("page_repair_repairing_notify_verifying");
                             break;
                         case ReiBoot.ViewModel.RepairSystemStep.STEP_DECOMPRESSION:
                             title.Text = LanguageHelper.GetInstance().GetString("page_repair_repairing_notify_verifyinganddecompressing");
                             // Uses the value saved during STEP_DECOMPRESSION, because the
                             // callback's msg is not available here.
                             txt_msg.Text = string.Format(LanguageHelper.GetInstance().GetString("page_repair_repairing_notify_decompressing"), this.msgText);
                             break;
                         case ReiBoot.ViewModel.RepairSystemStep.STEP_REPAIR:
                             title.Text = LanguageHelper.GetInstance().GetString("page_repair_repairing_notify_Repairing");
                             txt_msg.Text = LanguageHelper.GetInstance().GetString("page_repair_repairing_notify_wait_time");
                             break;
                     }
                 }
             };
        }

        /// <summary>
        /// Opens the social link keyed "FacebookShareReiboot" through ProductLink.
        /// </summary>
        private void btn_share_Click(object sender, RoutedEventArgs e)
        {
            TSCommon.ProductLink.Instance().JumpLink(TSCommon.ProductLinkType.DeviceSocialLink, "FacebookShareReiboot");
        }

        /// <summary>
        /// Try again goes back to the main repair page, naming this page as the origin; unlike
        /// Done, it leaves DeviceRepairState as it is.
        /// </summary>
        private void btn_repair_Click(object sender, RoutedEventArgs e)
        {
            this.parentControl.NavigateForward("/Pages/RepairSystem/page_repair_main.xaml", "/Pages/RepairSystem/page_repair_repairing.xaml");
            GA.GetInstance().SendMessageToGA(new GAMessage
            {
                Action = GAAction.R_RepairFailedTryagainButton,
                IsTrial = true,
                Message = "repair failed and try again"
            });

        }

        private void btn_feedback_Click(object sender, RoutedEventArgs e)
        {
            // Reference comparison works because FindResource returns the same template instance
            // that was assigned to ContentTemplate; both no-space templates map to one event.
            if (this.FindResource("StaFailedWithNoSpaceTemplate") == this.root_present.ContentTemplate ||
                this.FindResource("AdvFailedWithNoSpaceTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.NoEnoughSpaceToFailed,
                    IsTrial = true,
                    Message = "ToContactus001"
                });
            }
            else if (this.FindResource("StaFailedWithOtherTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.StandardRepairFailedSituation,
                    IsTrial = true,
                    Message = "ToContactus"
                });
            }
            else if (this.FindResource("AdvFailedTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.DeepRepairFailedSituation,
                    IsTrial = true,
                    Message = "ToContactus001"
                });
            }

            // The dialog opens whatever template is shown, even when no analytics branch matched;
            // ShowDialog blocks until it closes and, owned by the main window, it is centred on
            // it.
            FeedbackDialog dialog = new FeedbackDialog();
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();
        }

        private void link_report_ermail_Click(object sender, RoutedEventArgs e)
        {
            // When no .eml handler is registered, the feedback dialog is used in place of a mail
            // client. The key is opened read-only.
            RegistryKey root = Microsoft.Win32.Registry.ClassesRoot;
            // A missing .eml class key is taken to mean no mail handler is registered.
            RegistryKey key = root.OpenSubKey(".eml");
            if (key == null)
            {
                // Reuses the feedback handler; its sender and args are not read, so passing null
                // is harmless.
                btn_feedback_Click(null, null);
            }
            else
            {
                // The address is read from the first Run inside the clicked hyperlink, so the
                // link's first inline must be a Run holding the address text.
                Hyperlink hyperlink = e.Source as Hyperlink;
                string email = ((hyperlink.Inlines.FirstInline as Run).Text);
                string subject = string.Empty;
                string body = string.Empty;
                string CC = string.Empty;
                string BCC = string.Empty;
                // All optional fields are empty, giving for example
                // "mailto:<address>?subject=&body=&cc=&bcc=", which is handed to the Windows Open
                // With dialog.
                ShowOpenWithDialog(string.Format("mailto:{0}?subject={1}&body={2}&cc={3}&bcc={4}", email, subject, body, CC, BCC));
            }
        }

        /// <summary>
        /// Builds "&lt;System folder&gt;\shell32.dll,OpenAs_RunDLL &lt;path&gt;" and starts
        /// rundll32.exe with it, which asks Windows to show its Open With dialog for path; the path
        /// is appended without quoting.
        /// </summary>
        public static void ShowOpenWithDialog(string path)
        {
            string openAsDialog = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "shell32.dll");
            openAsDialog = openAsDialog + ",OpenAs_RunDLL " + path;

            Process.Start("rundll32.exe", openAsDialog);
        }

        /// <summary>
        /// Done logs an event chosen by the outcome on screen, then clears the result and returns
        /// to the main repair page.
        /// </summary>
        private void btn_done_Click(object sender, RoutedEventArgs e)
        {
            if (this.FindResource("RepairSucceedTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.RepairCompleteSituation,
                    IsTrial = true,
                    Message = "Done"
                });
            }
            else if (this.FindResource("StaFailedWithNoSpaceTemplate") == this.root_present.ContentTemplate ||
                 this.FindResource("AdvFailedWithNoSpaceTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.NoEnoughSpaceToFailed,
                    IsTrial = true,
                    Message = "ToRetry001"
                });
            }
            else if (this.FindResource("StaFailedWithOtherTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.StandardRepairFailedSituation,
                    IsTrial = true,
                    Message = "ToRetry"
                });
            }
            else if (this.FindResource("AdvFailedTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.DeepRepairFailedSituation,
                    IsTrial = true,
                    Message = "ToRetry001"
                });
            }
            else if (this.FindResource("FailedNotNewVersionTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.RepairFailedToUpgrade,
                    IsTrial = true,
                    Message = "ToComplete"
                });
            }

            // Null makes UserControl_Loaded show commonDataTemplate next time instead of an old
            // success or failure view.
            ViewModelLocator.GetInstance().RepairSystem.DeviceRepairState = null;
            this.parentControl.NavigateForward("/Pages/RepairSystem/page_repair_main.xaml", "/Pages/RepairSystem/page_repair_repairing.xaml");
        }

        /// <summary>
        /// Offered after a standard repair fails: it switches the view model to deep mode before
        /// navigating, so the deep-mode page and a later result use the deep-repair path.
        /// </summary>
        private void btn_Advance_Click(object sender, RoutedEventArgs e)
        {
            GA.GetInstance().SendMessageToGA(new GAMessage
            {
                Action = GAAction.StandardRepairFailedSituation,
                IsTrial = true,
                Message = "ToDeepRepair"
            });
            ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair = true;
            // Clearing the old result keeps a reload of this page from showing the standard
            // failure again.
            ViewModelLocator.GetInstance().RepairSystem.DeviceRepairState = null;
            this.parentControl.NavigateForward("/Pages/RepairSystem/page_repair_deep_mode.xaml", "/Pages/RepairSystem/page_repair_repairing.xaml");
        }

        /// <summary>
        /// Logs only from the success and deep-failure templates, then always opens the "UltData"
        /// link.
        /// </summary>
        private void hlink_data_Click(object sender, RoutedEventArgs e)
        {
            if (this.FindResource("RepairSucceedTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.RepairCompleteSituation,
                    IsTrial = true,
                    Message = "ToUltData"
                });
            }
            else if (this.FindResource("AdvFailedTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.DeepRepairFailedSituation,
                    IsTrial = true,
                    Message = "ToUltDtaa001"
                });
            }

            ProductLink.Instance().JumpLink(ProductLinkType.DeviceSocialLink, "UltData");
        }

        /// <summary>
        /// Logs for every outcome except the deep-repair failure, then always opens the "iCareFone"
        /// link.
        /// </summary>
        private void hlink_icarefone_Click(object sender, RoutedEventArgs e)
        {
            if (this.FindResource("RepairSucceedTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.RepairCompleteSituation,
                    IsTrial = true,
                    Message = "ToiCareFone"
                });
            }
            else if (this.FindResource("StaFailedWithNoSpaceTemplate") == this.root_present.ContentTemplate ||
                 this.FindResource("AdvFailedWithNoSpaceTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.NoEnoughSpaceToFailed,
                    IsTrial = true,
                    Message = "ToBackup001"
                });
            }
            else if (this.FindResource("StaFailedWithOtherTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.StandardRepairFailedSituation,
                    IsTrial = true,
                    Message = "ToiCarFone001"
                });
            }
            else if (this.FindResource("FailedNotNewVersionTemplate") == this.root_present.ContentTemplate)
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.RepairFailedToUpgrade,
                    IsTrial = true,
                    Message = "ToBackup"
                });
            }

            ProductLink.Instance().JumpLink(ProductLinkType.DeviceSocialLink, "iCareFone");

        }

        /// <summary>
        /// Finds the host container and picks the template from the three-state DeviceRepairState:
        /// true shows success, false rebuilds a failure view from IsDeepRepair and the restore
        /// code, null shows the running view.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.parentControl = VisualTreeHelper.GetParentObject<page_repair_modules_main>(this, "repair_main");
            // This must run before any result arrives in the constructor's handlers, because they
            // call parentControl.
            if (ViewModelLocator.GetInstance().RepairSystem.DeviceRepairState == true)
            {
                root_present.ContentTemplate = (DataTemplate)FindResource("RepairSucceedTemplate");
            }
            else if (ViewModelLocator.GetInstance().RepairSystem.DeviceRepairState == false)
            {
                // Unlike the result handler, this path does not check UpgradeHelper.HasNewVersion,
                // so a failure first shown as FailedNotNewVersionTemplate reloads as one of the
                // mode-specific failure templates.
                if (ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair == false)
                {
                    var ecid = ConfigHelper.GetAppConfig("RepairDeviceEcid");
                    var code = DeviceManager.GetInstance().GetRestoreLogCode(ecid);
                    // Same rule as the result handler: -1002 selects the no-space variant, any
                    // other code the generic failure.
                    if (code == -1002)
                    {
                        root_present.ContentTemplate = (DataTemplate)FindResource("StaFailedWithNoSpaceTemplate");
                    }
                    else
                    {
                        root_present.ContentTemplate = (DataTemplate)FindResource("StaFailedWithOtherTemplate");
                    }
                }
                else
                {
                    var ecid = ConfigHelper.GetAppConfig("RepairDeviceEcid");
                    var code = DeviceManager.GetInstance().GetRestoreLogCode(ecid);
                    if (code == -1002)
                    {
                        root_present.ContentTemplate = (DataTemplate)FindResource("AdvFailedWithNoSpaceTemplate");
                    }
                    else
                    {
                        root_present.ContentTemplate = (DataTemplate)FindResource("AdvFailedTemplate");
                    }
                }
            }
            else
            {
                // Null means no result is recorded yet, either before a repair ends or after Done
                // or the switch to deep repair reset it.
                root_present.ContentTemplate = (DataTemplate)FindResource("commonDataTemplate");
            }
        }
        /// <summary>
        /// Called by the view model from outside the UI, so navigation is posted to the dispatcher;
        /// it steps back one page and re-enables back navigation for the page keyed
        /// "page_repair_download.xaml".
        /// </summary>
        private void OnRemoveDeviceAtVerifyFirmware()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                this.parentControl.NavigateBack(1, false);
                this.parentControl.SetEnableNavigateBack("page_repair_download.xaml", true);
            });
        }

        /// <summary>
        /// Shown with the upgrade-required failure: logs the event, then opens the product download
        /// link with no extra key.
        /// </summary>
        private void Btn_download_Click(object sender, RoutedEventArgs e)
        {
            GA.GetInstance().SendMessageToGA(new GAMessage
            {
                Action = GAAction.RepairFailedToUpgrade,
                IsTrial = true,
                Message = "ToUpgrade"
            });
            ProductLink.Instance().JumpLink(ProductLinkType.DownLoadLink, string.Empty);
        }

        /// <summary>
        /// Opens the same modal feedback dialog as btn_feedback_Click, but sends no analytics event
        /// first.
        /// </summary>
        private void Hlink_feedBack_Click(object sender, RoutedEventArgs e)
        {
            FeedbackDialog dialog = new FeedbackDialog();
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();
        }
    }
}
