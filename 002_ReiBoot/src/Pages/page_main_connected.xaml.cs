/*
 * Code-behind for the page shown while a device is attached: it puts the device into recovery mode
 * or takes it out of it, and starts the repair flow. DeviceManager's DeviceModePropertyChanged
 * event, subscribed on Loaded, sets on the UI thread which of btn_Enter and btn_Exit is enabled
 * and swaps the header DataTemplate. The button handlers then read those enabled flags back as the
 * current device state. Enter and exit requests are asynchronous DeviceManager calls whose
 * callbacks marshal UI work through DispatcherHelper. The shared clickFlag keeps the state handler
 * from replacing the progress header while the device briefly drops out, and registration state
 * decides which links are visible and whether an exit is gated by a counter saved under the "Exit"
 * config key.
 */
using DllWrapper;
using ReiBoot.Dialog;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Resource;
using ReiBoot.ViewModel;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Tenorshare.UI.Command;
using Tenorshare.UI.Navigation.LinkCommands;
using log4net;
using Tenorshare.UI;

namespace ReiBoot.Pages
{
    /// <summary>
    /// page_main_connected.xaml 的交互逻辑
    /// </summary>
    public partial class page_main_connected : UserControl
    {
        /// <summary>
        /// True from the start of an enter or exit request until its callback or the next DFU or
        /// EOS state event clears it; while it is true, those events leave the header template
        /// alone.
        /// </summary>
        private bool clickFlag = false;
        /// <summary>
        /// Completed-exit count: loaded from the "Exit" config key on each Exit click, then
        /// incremented and saved after a successful exit by an unregistered user.
        /// </summary>
        int times = 0;
        public page_main_connected()
        {
            this.InitializeComponent();
            // XAML bindings on this page resolve against the RepairSystem view model.
            this.DataContext = ViewModelLocator.GetInstance().RepairSystem;

            // Visibility of the separator and the two links is set from registration at
            // construction; the handler below keeps it in step with later registration checks.
            if (Register.Instance().IsRegsitered())
            {
                border_line.Visibility = System.Windows.Visibility.Visible;
                hlink_iCareFone.Visibility = Visibility.Visible;
                hlink_UltData.Visibility = Visibility.Visible;
            }
            else
            {
                border_line.Visibility = System.Windows.Visibility.Collapsed;
                hlink_iCareFone.Visibility = Visibility.Collapsed;
                hlink_UltData.Visibility = Visibility.Collapsed;
            }
            // Every registration check result is handled on the UI thread: Success shows the three
            // elements and any other result collapses them.
            Register.Instance().CheckRegisterValidEvent += (p, q) =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    switch (q)
                    {
                        case Register.RegisterResult.Success:
                            // On Success the show is queued once more through
                            // Application.Current.Dispatcher at Normal priority, so it runs after
                            // the UI work already in progress.
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                
                                hlink_iCareFone.Visibility = Visibility.Visible;
                                hlink_UltData.Visibility = Visibility.Visible;
                                border_line.Visibility = System.Windows.Visibility.Visible;

                            }));
                            break;
                        default:
                            break;
                    }
                    // Non-Success results collapse the elements directly, inside the lambda that
                    // is already on the UI thread.
                    if (q != Register.RegisterResult.Success)
                    {
                        hlink_iCareFone.Visibility = Visibility.Collapsed;
                        hlink_UltData.Visibility = Visibility.Collapsed;
                        border_line.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }); 
            };
        }

        /// <summary>
        /// Both buttons enabled is the state set for NONE, for EOS, and for DFU without a pending
        /// request, meaning no usable device, so a no-device dialog is shown instead of a request
        /// being sent.
        /// </summary>
        private void btn_Enter_Click(object sender, RoutedEventArgs e)
        {
            if(btn_Enter.IsEnabled && btn_Exit.IsEnabled)
            {
                MessageNewDialog.Show(Application.Current.MainWindow, MessageDialogNewType.NewEnterExitRecoveryModeNoDeviceTemplate, String.Empty);
            }
            else
            {
                GA.GetInstance().SendMessageToGA(new GAMessage()
                {
                    Action = GAAction.EnterRecovery001,
                    IsTrial =Register.Instance().IsRegsitered(),
                    Message = "Enter recovery mode"
                });
            // The progress header is set and the button disabled before the asynchronous call so
            // that a second click cannot start another request; clickFlag makes DFU or EOS events
            // during the transition keep this header.
            head_connected_template.ContentTemplate = this.FindResource("EnterRecoveryTemplate") as DataTemplate;
            btn_Enter.IsEnabled = false;
            clickFlag = true;
            DeviceManager.GetInstance().EnterRecoveryMode((obj, ex) => 
            {
                // Only a boxed false counts as failure; any other obj, including null or a
                // non-bool value, takes the success branch.
                if (obj is bool && (bool)obj == false) 
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                    head_connected_template.ContentTemplate = this.FindResource("EnterFailedTemplate") as DataTemplate;
                        clickFlag = false;
                    // After the failure dialog the header is chosen from the button states at that
                    // moment: both enabled means a no-device event arrived meanwhile, so
                    // NoDeviceTemplate; otherwise NormalTemplate.
                    MessageNewDialog.Show(Application.Current.MainWindow, MessageDialogNewType.NewEnterExitRecoveryModeFailedTemplate, LanguageHelper.GetInstance().GetString("enter_recovery_failed"));

                    if (btn_Enter.IsEnabled && btn_Exit.IsEnabled)
                    {
                        head_connected_template.ContentTemplate = this.FindResource("NoDeviceTemplate") as DataTemplate;
                    }
                    else
                    { 
                        head_connected_template.ContentTemplate = this.FindResource("NormalTemplate") as DataTemplate;
                    }
                    }); 
                }
                else 
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        btn_Enter.IsEnabled = false;
                        // On success the header ends on RecoveryTemplate once the finish dialog
                        // call returns, matching what the RECOVERY state event would show.
                        head_connected_template.ContentTemplate = this.FindResource("EnterSucceedTemplate") as DataTemplate;

                        MessageNewDialog.Show(Application.Current.MainWindow, MessageDialogNewType.NewEnterExitRecoveryModeSucceedTemplate, LanguageHelper.GetInstance().GetString("enter_recovery_finish"));
                        head_connected_template.ContentTemplate = this.FindResource("RecoveryTemplate") as DataTemplate;
                    }); 
                    // This runs on the callback's thread, not inside the dispatched lambda, so
                    // clickFlag can already be false before the UI update above executes.
                    clickFlag = false;
                }
            });
            }
        }

        /// <summary>
        /// Uses the same no-device check as Enter, then decides whether the exit must first pass a
        /// registration prompt.
        /// </summary>
        private void btn_Exit_Click(object sender, RoutedEventArgs e)
        {
            if(btn_Enter.IsEnabled && btn_Exit.IsEnabled)
            {
                MessageNewDialog.Show(Application.Current.MainWindow, MessageDialogNewType.NewEnterExitRecoveryModeNoDeviceTemplate, String.Empty);
            }
            else
            {
                GA.GetInstance().SendMessageToGA(new GAMessage()
                {
                    Action = GAAction.ExitRecovery001,
                    IsTrial = DllWrapper.Register.Instance().IsRegsitered(),
                    Message = "Exit recovery mode"
                });
                // A missing, empty or non-numeric "Exit" value leaves times at 0; for example "3"
                // gives 3 and "abc" fails TryParse and gives 0.
                times = 0;
                String getCount = ConfigHelper.GetAppConfig("Exit");
                if (!string.IsNullOrEmpty(getCount))
                {
                    if (!int.TryParse(getCount, out times))
                    {
                        times = 0;
                    }
                }
                // For these three Release values an unregistered user is prompted before every
                // exit; other builds prompt only after more than four saved exits.
                if (ConfigHelper.GetAppConfig("Release") == "NET" || ConfigHelper.GetAppConfig("Release") == "Bing" || ConfigHelper.GetAppConfig("Release") == "Yahoo")
                {
                    if (!Register.Instance().IsRegsitered())
                    {
                        MessageBoxResult mr2;
                        // Yes opens the registration dialog and exits only if registration then
                        // succeeds; No posts an UpgradeToProFrom GAMessage and does nothing else;
                        // any other result does nothing.
                        mr2 = NotifyRegisterDialog.Show(System.Windows.Application.Current.MainWindow, false);
                        if (mr2 == MessageBoxResult.Yes)
                        {
                            RegisterDialog.ShowRegisterDialog();
                            if (DllWrapper.Register.Instance().IsRegsitered())
                            {
                                ExitRecoveryMode();
                            }
                        }
                        else if (mr2 == MessageBoxResult.No)
                        {
                            GA.GetInstance().SendMessageToGA(new GAMessage()
                            {
                                Action = GAAction.UpgradeToProFrom,
                                IsTrial = Register.Instance().IsRegsitered(),
                                Message = "Recovery"
                            });
                        }
                    }
                    else 
                    {
                        ExitRecoveryMode();
                    }
                }
                else
                {
                    // Example: a saved "Exit" of 4 fails times > 4 and exits without a prompt; at
                    // 5 the prompt appears, and the count stays at 5 because ExitRecoveryMode
                    // stops incrementing there.
                    if (times > 4)
                    {
                        if (!Register.Instance().IsRegsitered())
                        {
                            MessageBoxResult mr2;
                            mr2 = NotifyRegisterDialog.Show(System.Windows.Application.Current.MainWindow, false);
                            if (mr2 == MessageBoxResult.Yes)
                            {
                                RegisterDialog.ShowRegisterDialog();
                                if (DllWrapper.Register.Instance().IsRegsitered())
                                {
                                    ExitRecoveryMode();
                                }
                            }
                            else if (mr2 == MessageBoxResult.No)
                            {
                                GA.GetInstance().SendMessageToGA(new GAMessage()
                                {
                                    Action = GAAction.UpgradeToProFrom,
                                    IsTrial = Register.Instance().IsRegsitered(),
                                    Message = "Recovery"
                                });
                            }
                        }
                        else
                        {
                            ExitRecoveryMode();
                        }
                    }
                    else
                    {
                        ExitRecoveryMode();
                    }
                }
            }
        }

        /// <summary>
        /// Shared by every exit path in btn_Exit_Click and mirrors the enter flow, relying on the
        /// times value that the click handler loaded just before.
        /// </summary>
        void ExitRecoveryMode()
        {
            // The button is disabled and clickFlag set before the asynchronous call for the same
            // reasons as in the enter flow.
            head_connected_template.ContentTemplate = this.FindResource("ExitRecoveryTemplate") as DataTemplate;
            btn_Exit.IsEnabled = false;
            clickFlag = true;
            DeviceManager.GetInstance().ExitRecoveryMode((obj, ex) =>
            {
                // As with entering, only a boxed false from the callback is treated as failure.
                if (obj is bool && (bool)obj == false)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    head_connected_template.ContentTemplate = this.FindResource("ExitFailedTemplate") as DataTemplate;
                    clickFlag = false;
                    MessageNewDialog.Show(Application.Current.MainWindow, MessageDialogNewType.NewEnterExitRecoveryModeFailedTemplate, LanguageHelper.GetInstance().GetString("exit_recovery_failed"));

                    // On failure the header falls back to RecoveryTemplate, since the device is
                    // still in recovery, unless a no-device event left both buttons enabled.
                    if (btn_Enter.IsEnabled && btn_Exit.IsEnabled)
                    {
                        head_connected_template.ContentTemplate = this.FindResource("NoDeviceTemplate") as DataTemplate;
                    }
                    else
                    {
                        head_connected_template.ContentTemplate = this.FindResource("RecoveryTemplate") as DataTemplate;
                    }
                    });
                }
                else
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        btn_Exit.IsEnabled = false;
                        head_connected_template.ContentTemplate = this.FindResource("ExitSucceedTemplate") as DataTemplate;
                        MessageNewDialog.Show(Application.Current.MainWindow, MessageDialogNewType.NewEnterExitRecoveryModeSucceedTemplate, LanguageHelper.GetInstance().GetString("exit_recovery_finish"));
                        // The final header is NormalTemplate once the finish dialog call returns,
                        // matching what an OS state event would show.
                        head_connected_template.ContentTemplate = this.FindResource("NormalTemplate") as DataTemplate;
                    });
                    // Cleared on the callback's thread, as in the enter flow, before the counter
                    // is updated.
                    clickFlag = false;
                    if (!Register.Instance().IsRegsitered())
                    {
                        // For other builds times is incremented up to 5 and saved, e.g. 4 becomes
                        // 5, while 5 is saved unchanged; for the three listed builds the loaded
                        // value is written back unchanged.
                        if (ConfigHelper.GetAppConfig("Release") != "NET" &&
                        ConfigHelper.GetAppConfig("Release") != "Bing" &&
                        ConfigHelper.GetAppConfig("Release") != "Yahoo")
                        {
                            if (times < 5)
                            {
                                times++;
                                ConfigHelper.SaveConfig("Exit", times.ToString());
                            }
                            else
                            {
                                ConfigHelper.SaveConfig("Exit", times.ToString());
                            }
                        }
                        else
                        {
                            ConfigHelper.SaveConfig("Exit", times.ToString());
                        }
                    }
                   

                }
            });
        }

        /// <summary>
        /// Unregistered users are sent to page4 and nothing else happens; for registered users the
        /// route depends on the CheckiTunesEnv result.
        /// </summary>
        private void btn_Fix_Click(object sender, RoutedEventArgs e)
        {
            if (!Register.Instance().IsRegsitered())
            {
                NavigateLink.Execute("/Pages/page4.xaml", null);
                return;
            }
            var dev = DeviceManager.GetInstance().CurrentDevice; 
            // NoInstalliTunes: if components are needed, the install is started unless it is held
            // at a low-disk step and the component dialog is shown; otherwise the repair modules
            // page opens.
            if (DllWrapper.CheckiTunesStore.Instance().CheckiTunesEnv() == DllWrapper.CheckiTunesStore.TunesEnvResult.NoInstalliTunes)
            {
                if (ViewModel.ViewModelLocator.GetInstance().InstallComponent.IsNeedInstall())
                {
                    // && binds tighter than ||, so this reads as (step is neither DownloadLowDisk
                    // nor InstallLowSysDisk) or step is InstallFailed, which means InstallFailed
                    // always restarts the install.
                    if (ViewModel.ViewModelLocator.GetInstance().InstallComponent.Step != ViewModel.InstallComponentStep.DownloadLowDisk && ViewModel.ViewModelLocator.GetInstance().InstallComponent.Step != ViewModel.InstallComponentStep.InstallLowSysDisk
                        || ViewModel.ViewModelLocator.GetInstance().InstallComponent.Step == ViewModel.InstallComponentStep.InstallFailed)
                    {
                        ((CommandBase)ViewModel.ViewModelLocator.GetInstance().InstallComponent.InstallCommand).Execute(null);
                    }
                    ComponentDialog.ShowComponentDialog(App.Current.MainWindow);
                }
                else
                {
                    NavigateLink.Execute("/Pages/RepairSystem/page_repair_modules_main.xaml", null);
                }
            }
            else if (DllWrapper.CheckiTunesStore.Instance().CheckiTunesEnv() == DllWrapper.CheckiTunesStore.TunesEnvResult.Success) 
            {
                // Success goes straight to the repair modules page; a result matching none of the
                // three branches navigates nowhere, though the message below is still sent.
                NavigateLink.Execute("/Pages/RepairSystem/page_repair_modules_main.xaml", null);
            }
            else if (DllWrapper.CheckiTunesStore.Instance().CheckiTunesEnv() == DllWrapper.CheckiTunesStore.TunesEnvResult.MobileConfigFileServicesFailed)//安装组件
            {
                // Uses the same low-disk guard as above, but without the IsNeedInstall check,
                // before showing the component dialog.
                if (ViewModel.ViewModelLocator.GetInstance().InstallComponent.Step != ViewModel.InstallComponentStep.DownloadLowDisk && ViewModel.ViewModelLocator.GetInstance().InstallComponent.Step != ViewModel.InstallComponentStep.InstallLowSysDisk
                    || ViewModel.ViewModelLocator.GetInstance().InstallComponent.Step == ViewModel.InstallComponentStep.InstallFailed)
                {
                    ((CommandBase)ViewModel.ViewModelLocator.GetInstance().InstallComponent.InstallCommand).Execute(null);
                }
                ComponentDialog.ShowComponentDialog(App.Current.MainWindow);
            }
            // Sent for every click by a registered user, whichever branch ran.
            GA.GetInstance().SendMessageToGA(new GAMessage()
            {
                Action = GAAction.R_FixAllButton001002,
                IsTrial = DllWrapper.Register.Instance().IsRegsitered(),
                Message = "Click Fix all iOS Stuck"
            });
        }
         
        /// <summary>
        /// Loaded can fire more than once, so the handler is removed before being added, which
        /// keeps a single subscription per instance.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        { 
            DeviceManager.GetInstance().DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
            DeviceManager.GetInstance().DeviceModePropertyChanged += new ModeChangeEventHandler(Instance_DeviceModePropertyChanged);
        }
 
        /// <summary>
        /// UNKNOWN, NONE, EOS and DFU count as no device; every other state counts as one present.
        /// </summary>
        private bool HasDevice(DeviceService.DeviceState state)
        {
            var flag = true;
            switch (state)
            {
                case DeviceService.DeviceState.DK_DEVICE_STATE_UNKNOWN:
                case DeviceService.DeviceState.DK_DEVICE_STATE_NONE:
                case DeviceService.DeviceState.DK_DEVICE_STATE_EOS:
                case DeviceService.DeviceState.DK_DEVICE_STATE_DFU:
                    flag = false;
                    break;
                default:
                    flag = true;
                    break;
            }
            return flag;
        }

        /// <summary>
        /// Static, so the lock is shared by all page instances; it is taken inside the UI-thread
        /// dispatch.
        /// </summary>
        private static readonly object modeObject = new object();
        /// <summary>
        /// Posts device details once for each newly seen ProductVersion, then posts the state for
        /// three states, then updates the buttons and header on the UI thread.
        /// </summary>
        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {  
            bool hasDevice = HasDevice((sender as DeviceInfo).State);
            // Details are sent only when ProductVersion differs from the saved
            // "LastDeviceProductType" value, a device is present and ProductVersion is not null;
            // saving it afterwards stops a reconnect of the same product from sending again.
            if (ConfigHelper.GetAppConfig("LastDeviceProductType") != (sender as DeviceInfo).ProductVersion && hasDevice && (sender as DeviceInfo).ProductVersion != null)
            {
                string productTypeTemp = (sender as DeviceInfo).ProductVersion;
                // The first four characters pick the family: "iPad8,1" gives "ipad" and maps to
                // "iPad", "ipho" maps to "iPhone", and any prefix other than the three listed maps
                // to "AppleTV".
                string newProductType = productTypeTemp.Substring(0, 4);
                if (newProductType.ToLower() == "ipod")
                {
                    newProductType = "iPod";
                }
                else if (newProductType.ToLower() == "ipad")
                {
                    newProductType = "iPad";
                }
                else if (newProductType.ToLower() =="ipho")
                {
                    newProductType = "iPhone";
                }
                else
                {
                    newProductType = "AppleTV";
                }
                GA.GetInstance().SendMessageToGA(new GAMessage()
                {
                    Action = GAAction.SystemVersion,
                    IsTrial = DllWrapper.Register.Instance().IsRegsitered(),
                    Message = (sender as DeviceInfo).OSVersion
                });
                GA.GetInstance().SendMessageToGA(new GAMessage()
                {
                    Action = GAAction.Type1,
                    IsTrial = DllWrapper.Register.Instance().IsRegsitered(),
                    Message = newProductType
                });
                GA.GetInstance().SendMessageToGA(new GAMessage()
                {
                    Action = GAAction.Model,
                    IsTrial = DllWrapper.Register.Instance().IsRegsitered(),
                    Message = (sender as DeviceInfo).DeviceType
                });
                ConfigHelper.SaveConfig("LastDeviceProductType", (sender as DeviceInfo).ProductVersion);

            }

            // The message is the lowercased suffix after the last underscore of the state name,
            // e.g. DK_DEVICE_STATE_RECOVERY gives "recovery".
            string temp = Enum.GetName(typeof(DeviceService.DeviceState), e.State);
            if(e.State == DeviceService.DeviceState.DK_DEVICE_STATE_OS
                || e.State == DeviceService.DeviceState.DK_DEVICE_STATE_PTESLEEP
                || e.State == DeviceService.DeviceState.DK_DEVICE_STATE_RECOVERY
                )
            {
                GA.GetInstance().SendMessageToGA(new GAMessage()
                {
                    Action = GAAction.State,
                    IsTrial = DllWrapper.Register.Instance().IsRegsitered(),
                    Message = temp.Substring(temp.LastIndexOf('_') + 1).ToLower() 
                });
            }
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                lock (modeObject)
                {
                    // OS and DIAG enable only Enter, RECOVERY enables only Exit, PTESLEEP disables
                    // both with DFUTemplate, and NONE enables both, which the click handlers read
                    // as no device; unlisted states change nothing.
                    switch (e.State)
                    {
                        case DeviceService.DeviceState.DK_DEVICE_STATE_OS:
                        case DeviceService.DeviceState.DK_DEVICE_STATE_DIAG:
                            btn_Enter.IsEnabled = true;
                            btn_Exit.IsEnabled = false;
                            head_connected_template.ContentTemplate = this.FindResource("NormalTemplate") as DataTemplate;
                            break;
                        case DeviceService.DeviceState.DK_DEVICE_STATE_NONE:
                            btn_Enter.IsEnabled = true;
                            btn_Exit.IsEnabled = true;
                            head_connected_template.ContentTemplate = this.FindResource("NoDeviceTemplate") as DataTemplate;
                            break;
                        // While a request is pending, DFU leaves the buttons and header unchanged
                        // and only consumes clickFlag; when none is pending it enables both
                        // buttons and shows NoDeviceTemplate.
                        case DeviceService.DeviceState.DK_DEVICE_STATE_DFU:
                            if (clickFlag == false)
                            {
                                btn_Enter.IsEnabled = true;
                                btn_Exit.IsEnabled = true;
                                head_connected_template.ContentTemplate = this.FindResource("NoDeviceTemplate") as DataTemplate;
                            }
                            clickFlag = false;
                            break;
                        // EOS always enables both buttons, but keeps a pending request's progress
                        // header, and then consumes clickFlag.
                        case DeviceService.DeviceState.DK_DEVICE_STATE_EOS:
                            btn_Enter.IsEnabled = true;
                            btn_Exit.IsEnabled = true;
                            if(clickFlag == false)
                            {
                                head_connected_template.ContentTemplate = this.FindResource("NoDeviceTemplate") as DataTemplate;
                            }
                            clickFlag = false;
                            break;
                        case DeviceService.DeviceState.DK_DEVICE_STATE_PTESLEEP:
                            btn_Enter.IsEnabled = false;
                            btn_Exit.IsEnabled = false;
                            head_connected_template.ContentTemplate = this.FindResource("DFUTemplate") as DataTemplate;
                            break;
                        case DeviceService.DeviceState.DK_DEVICE_STATE_RECOVERY:
                            btn_Enter.IsEnabled = false;
                            btn_Exit.IsEnabled = true;
                            head_connected_template.ContentTemplate = this.FindResource("RecoveryTemplate") as DataTemplate;
                            break;
                        default:
                            break;
                    }
                }
            });
        }

        #region navigate link

        /// <summary>
        /// Opens the guide page for devices that are not connected.
        /// </summary>
        private void hlink_unConnected_Click(object sender, RoutedEventArgs e)
        {
            NavigateLink.Execute("/Pages/RepairSystem/page_unconneted_guide.xaml", null);
        }
        #endregion

        /// <summary>
        /// Passes the literal link key to TSCommon's JumpLink with the InAppPossiblyWeb link type.
        /// </summary>
        private void hlink_UltData_Click(object sender, RoutedEventArgs e)
        {
            TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.InAppPossiblyWeb, "UltData");
        }

        /// <summary>
        /// Same as the other link handler, with a different link key.
        /// </summary>
        private void hlink_iCareFone_Click(object sender, RoutedEventArgs e)
        {
            TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.InAppPossiblyWeb, "iCareFone");
        }
    }
}
