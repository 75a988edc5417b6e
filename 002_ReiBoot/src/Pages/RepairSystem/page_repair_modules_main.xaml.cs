/*
 * Hosts the system-repair flow in a frame and keeps its own back history as a stack of from/to
 * page pairs. NavigateForward pushes a pair and navigates, NavigateBack pops pairs and returns to
 * the recorded source page, and arriving on the main or deep-mode page empties the stack. The
 * frame's Navigated handler sets, for each page, the window's close-blocking reason, the back
 * button's state and the title. Events from the device manager, network monitor and repair view
 * model are moved to the UI thread and become navigation or modal dialogs, chosen by the file name
 * of the page on top of the stack. Three dialog fields let a later event close a dialog that an
 * earlier event opened.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using DeviceService;
using DllWrapper.Weblog;
using ReiBoot.Dialog;
using ReiBoot.Helper;
using ReiBoot.Helper.Network;
using ReiBoot.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ReiBoot.Manager;
using Tenorshare.UI.Command;
using Tenorshare.UI.Controls;
using Tenorshare.UI.Navigation;
using Tenorshare.UI.Navigation.LinkCommands;
using TS.Common.Helper;

namespace ReiBoot.Pages.RepairSystem
{
    public partial class page_repair_modules_main : UserControl
    {
        /// <summary>
        /// Holds the last value SetEnableNavigateBack applied to the back button, together with
        /// btn_back.IsEnabled.
        /// </summary>
        private bool canNavigateBack;

        /// <summary>
        /// Each entry records the page navigated to (CurrentUI) and the page it was reached from
        /// (LastUI). NavigateBack and btn_back_Click compare CurrentUI with full paths such as
        /// /Pages/RepairSystem/page_repair_download.xaml, while the event handlers compare only the
        /// file name. Entries must therefore be pushed with the full path for both kinds of check
        /// to match.
        /// </summary>
        private Stack<UIInfo> uiStack = new Stack<UIInfo>();
        /// <summary>
        /// Opened by a device-state event during a download. It is closed and set to null by a
        /// later device-state event or by any change in network availability.
        /// </summary>
        private MessageDialog disconnectDialog = null;
        /// <summary>
        /// The dialog shown when the network drops on the download page; it is closed and reset to
        /// null when the network comes back.
        /// </summary>
        private MessageDialog networkBrokenDialog = null;
        /// <summary>
        /// Replaced each time a download timeout is reported on the download page. It is closed by
        /// a successful ping or by a false timeout event.
        /// </summary>
        private MessageDialog downloadOutTimeDialog = null;

        public page_repair_modules_main()
        {
            InitializeComponent();

            // The timer exists only inside the two lambdas that capture it. A true DownloadOutTime
            // on the download page starts it. Every 5 seconds it pings the host, and the first
            // success closes the timeout dialog, restarts the firmware download and stops the
            // polling.
            DispatcherTimer networkTimer = new DispatcherTimer();
            networkTimer.Interval = new TimeSpan(0, 0, 5);
            networkTimer.Tick += (p, q) =>
            {
              // While the ping fails, the tick does nothing and the timer keeps running, so the
              // download is retried only once the host answers.
              if (NetworkStatus.NetworkPing(@"www.apple.com"))
              {
                    if (downloadOutTimeDialog !=null && downloadOutTimeDialog.IsActive)
                    {
                        downloadOutTimeDialog.Close();
                    }
                    ViewModelLocator.GetInstance().RepairSystem.DownloadFirmwareCommand.Execute(null);
                    networkTimer.IsEnabled = false;
                    networkTimer.Stop();
              }
            };

            DeviceManager.GetInstance().DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
            NetworkStatus.AvailabilityChanged += NetworkStatus_AvailabilityChanged;

            // The work is handed to the UI thread because it touches the timer and opens windows.
            ViewModelLocator.GetInstance().RepairSystem.DownloadOutTime += (p) =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // A false argument means the stall has cleared, so any open timeout dialog is
                    // closed and the timer stops polling.
                    if (!p)
                    {
                        networkTimer.IsEnabled = false;
                        networkTimer.Stop();
                        if(downloadOutTimeDialog != null && downloadOutTimeDialog.IsActive)
                        {
                            downloadOutTimeDialog.Close();
                        }
                    }
                    else
                    {
                        // Only the file name after the last slash of the top entry is compared.
                        // Full paths and bare names both match. If the stack is empty, the event
                        // is ignored.
                        if (uiStack.Count == 0)
                        {
                            return;
                        }
                        string currentUIName =
                            uiStack.Peek().CurrentUI.Substring(uiStack.Peek().CurrentUI.LastIndexOf("/") + 1);
                        if (currentUIName.Equals("page_repair_download.xaml"))
                        {
                            // The timer is started before the dialog is shown, so polling is
                            // already running while the dialog is on screen. A successful tick is
                            // one of the two ways it gets closed.
                            networkTimer.IsEnabled = true;
                            networkTimer.Start();
                            // A new dialog is created on every timeout and the field is
                            // overwritten. Only the newest one can be closed by the timer or by a
                            // false event.
                            downloadOutTimeDialog = new MessageDialog();
                            downloadOutTimeDialog.MessageBoxType = MessageDialogType.NetworkBrokenDialog;
                            downloadOutTimeDialog.Text = LanguageHelper.GetInstance().GetString(@"page_repair_download_downloading_FirmwareFailed");
                            downloadOutTimeDialog.Owner = Application.Current.MainWindow;
                            downloadOutTimeDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            downloadOutTimeDialog.ShowDialog();
                        }
                    }
                   
                });
            };

            // A false result means the firmware check failed. The error is shown, and
            // NavigateBack(2) drops two stack entries and lands on the LastUI of the second one.
            // For example, with main→A and then A→B on top, it pops A→B, then main→A, and shows
            // main.
            ViewModelLocator.GetInstance().RepairSystem.VerifyFirmwareCallBack += (p) =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {

                    if (!p)
                    {
                        MessageDialog.Show(Application.Current.MainWindow,
                            MessageDialogType.FirmwareErrorDialog,
                            LanguageHelper.GetInstance().GetString(@"page_repair_repairing_CheckFirmwareFailed"));
                        NavigateBack(2);
                    }
                });
            };

            // The pause command runs at once on the raising thread, before any dialog. The stop
            // command runs on the UI thread after MessageDialog.Show returns.
            ViewModelLocator.GetInstance().RepairSystem.LowDiskSpacCallBack += (p, q) =>
            {
                ((CommandBase)ViewModelLocator.GetInstance().RepairSystem.PauseDonloadCommand).Execute(null);

                // p is divided by 1024 three times, doubled and rounded for the message. For
                // example, p = 1610612736 gives 1.5, which doubles to 3. Math.Round rounds halves
                // to even, so p = 1342177280 gives 2.5, which becomes 2.
                double size = Math.Round(Convert.ToDouble(p) / 1024 / 1024 / 1024 * 2);

                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    MessageDialog.Show(Application.Current.MainWindow,
                    MessageDialogType.DownloadLowDiskSpacDialog , string.Format(LanguageHelper.GetInstance().GetString("page_repair_download_downloading_LowDiskSpac"),size));
                    ((CommandBase)ViewModelLocator.GetInstance().RepairSystem.StopDownloadCommand).Execute(null);
                });
            };

            // Keeps the header in the current language, using the same choice between deep-repair
            // and standard titles that repair_frame_Navigated makes.
            LanguageHelper.GetInstance().ChangeLanguageEvent += (p, q) =>
            {
                if (ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair)
                {
                    tb_title.Text = LanguageHelper.GetInstance().GetString("deep_repair_tip");
                }
                else
                {
                    tb_title.Text = LanguageHelper.GetInstance().GetString("main_device_all_repair");
                }
            };
        }

        /// <summary>
        /// The stack top is read before switching to the UI thread, and the try guards that read.
        /// An empty stack means nothing has been pushed since the last root page, so the event is
        /// ignored.
        /// </summary>
        private void NetworkStatus_AvailabilityChanged(object sender, NetworkStatusChangedArgs e)
        {
          try
          {
            if (uiStack.Count == 0)
            {
                return;
            }
            string currentUIName = uiStack.Peek().CurrentUI.Substring(uiStack.Peek().CurrentUI.LastIndexOf("/") + 1);

            DispatcherHelper.CheckBeginInvokeOnUI((() =>
                                                   {
                                                       // Any change in availability, up or down, closes the
                                                       // device-disconnect dialog first.
                                                       if (disconnectDialog != null)
                                                       {
                                                           disconnectDialog.Close();
                                                           disconnectDialog = null;
                                                       }

                                                       // Network dialogs apply only while the download page
                                                       // is on top and the view model does not report the
                                                       // download-complete state.
                                                       if (currentUIName.Equals("page_repair_download.xaml")
                                                           && !ViewModelLocator.GetInstance()
                                                                              .RepairSystem.IsDownLoadCompletePage)
                                                       {
                                                           if (e.IsAvailable)
                                                           {
                                                               if (networkBrokenDialog != null)
                                                               {
                                                                   networkBrokenDialog.Close();
                                                                   networkBrokenDialog = null;
                                                               }
                                                           }
                                                            else
                                                            {
                                                                // Each drop opens a new dialog and overwrites the
                                                                // field. When the network returns, only the one
                                                                // stored last is closed.
                                                                networkBrokenDialog = new MessageDialog();
                                                                networkBrokenDialog.MessageBoxType = MessageDialogType.NetworkBrokenDialog;
                                                                networkBrokenDialog.Text = LanguageHelper.GetInstance().GetString(@"page_repair_download_downloading_FirmwareFailed");
                                                                networkBrokenDialog.Owner = Application.Current.MainWindow;
                                                                networkBrokenDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                                                networkBrokenDialog.ShowDialog();
                                                            }
                                                       }
                                                   }
                                               ));
          }
          catch (Exception ex)
          {
            // The log text is the fixed prefix joined directly to the exception message.
            LogHelper.WriteLog(string.Format("NetworkStatus change" + ex.Message, ex));
          }            
        }

        /// <summary>
        /// The sender is compared with the file name of the top entry, and the button changes only
        /// on a match. A call for a page that is not on top, or a call made while the stack is
        /// empty, leaves the button unchanged.
        /// </summary>
        public void SetEnableNavigateBack( string sender, bool enable)
        {
            if (uiStack.Count == 0)
            {
                return;
            }
                string currentUIName = uiStack.Peek().CurrentUI;
               
                if (currentUIName.Substring(currentUIName.LastIndexOf("/") + 1).Equals(sender))
                {
                    canNavigateBack = enable;
                    btn_back.IsEnabled = enable;
                }
            
        }

        /// <summary>
        /// All work runs on the UI thread. With an empty stack (nothing pushed since the last root
        /// page), any listed state reloads the deep-mode or main page, chosen by IsDeepRepair, and
        /// any other state does nothing.
        /// </summary>
        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI((() =>
                                                   {
                                                       if (uiStack.Count == 0)
                                                       {

                                                           if (e.State == DeviceState.Normal ||
                                                               e.State == DeviceState.NotPaired)
                                                           {
                                                               if (ViewModelLocator.GetInstance()
                                                                                   .RepairSystem.IsDeepRepair)
                                                               {
                                                                   NavigateLink.Execute("/Pages/RepairSystem/page_repair_deep_mode.xaml",
                                                                                        repair_frame);
                                                               }
                                                               else
                                                               {
                                                                   NavigateLink.Execute("/Pages/RepairSystem/page_repair_main.xaml",
                                                                                        repair_frame);
                                                               }
                                                           }

                                                           if (e.State == DeviceState.WaitPasscode ||
                                                               e.State == DeviceState.Recovery ||
                                                               e.State == DeviceState.Pwned ||
                                                               e.State == DeviceState.Restored ||
                                                               e.State == DeviceState.WtfMode ||
                                                               e.State == DeviceState.Restoring)
                                                           {
                                                               if (ViewModelLocator.GetInstance()
                                                                                   .RepairSystem.IsDeepRepair)
                                                               {
                                                                   NavigateLink.Execute("/Pages/RepairSystem/page_repair_deep_mode.xaml",
                                                                                        repair_frame);
                                                               }
                                                               else
                                                               {
                                                                   NavigateLink.Execute("/Pages/RepairSystem/page_repair_main.xaml",
                                                                                        repair_frame);
                                                               }
                                                           }
                                                       }
                                                       else
                                                       {
                                                           // Recovery and Pwned are in both state lists below,
                                                           // so for those two states both blocks run, in order.
                                                           string currentUIName = uiStack.Peek().CurrentUI.Substring(uiStack.Peek().CurrentUI.LastIndexOf("/") + 1);

                                                           if (e.State == DeviceState.Normal ||
                                                               e.State == DeviceState.NotPaired ||
                                                               e.State == DeviceState.Pwned || e.State == DeviceState.Recovery)
                                                           {
                                                               // On the mode-entry pages and the root pages, the
                                                               // root page is reloaded, which also empties the
                                                               // stack through repair_frame_Navigated.
                                                               if (currentUIName.Equals("page_repair_DFU.xaml")
                                                                   || currentUIName.Equals("page_repair_recovery.xaml")
                                                                   ||
                                                                   currentUIName.Equals("page_repair_main.xaml")
                                                                   ||
                                                                   currentUIName.Equals("page_repair_deep_mode.xaml"))
                                                               {
                                                                   if (ViewModelLocator.GetInstance()
                                                                                       .RepairSystem.IsDeepRepair)
                                                                   {
                                                                       NavigateLink.Execute(
                                                                           "/Pages/RepairSystem/page_repair_deep_mode.xaml",
                                                                           repair_frame);
                                                                   }
                                                                   else
                                                                   {
                                                                       NavigateLink.Execute(
                                                                           "/Pages/RepairSystem/page_repair_main.xaml",
                                                                           repair_frame);
                                                                   }
                                                               }

                                                               // On the download page, a device returning to one of
                                                               // these states closes an open disconnect dialog.
                                                               // Recovery and Pwned also reach the next block, so a
                                                               // Recovery event during a download closes the old
                                                               // dialog and may open a new one.
                                                               if (currentUIName.Equals("page_repair_download.xaml") &&
                                                                   disconnectDialog != null &&
                                                                   disconnectDialog.IsActive)
                                                               {
                                                                   disconnectDialog.Close();
                                                                   disconnectDialog = null;
                                                               }
                                                           }

                                                           if (e.State == DeviceState.WaitPasscode ||
                                                               e.State == DeviceState.Recovery ||
                                                               e.State == DeviceState.Pwned ||
                                                               e.State == DeviceState.Restored ||
                                                               e.State == DeviceState.WtfMode ||
                                                               e.State == DeviceState.Restoring)
                                                           {
                                                               
                                                               
                                                               // The disconnect dialog appears only while the view
                                                               // model reports an active download. The state and
                                                               // page are logged first.
                                                               if (currentUIName.Equals("page_repair_download.xaml") && ViewModelLocator.GetInstance().RepairSystem.DownloadState == DownloadStatus.Downloading)
                                                               {
                                                                   LogHelper.WriteLog(@"State" +e.State+ @"currentUIName" + currentUIName +@"DownloadState"+ViewModelLocator.GetInstance().RepairSystem.DownloadState );
                                                                   disconnectDialog = new MessageDialog();
                                                                   disconnectDialog.MessageBoxType = MessageDialogType.DisconnectMessageDialog;
                                                                   disconnectDialog.Owner = Application.Current.MainWindow;
                                                                   disconnectDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                                                   disconnectDialog.ShowDialog();
                                                               }

                                                               // On the deep-mode, import-firmware or select-path
                                                               // page, any of these states restarts the flow from
                                                               // the matching root page.
                                                               if (currentUIName.Equals("page_repair_deep_mode.xaml") ||
                                                                   currentUIName.Equals("page_repair_import_firmware.xaml") ||
                                                                   currentUIName.Equals("page_repair_select_download_path.xaml"))
                                                               {
                                                                   if (ViewModelLocator.GetInstance()
                                                                                       .RepairSystem.IsDeepRepair)
                                                                   {
                                                                       NavigateLink.Execute(
                                                                           "/Pages/RepairSystem/page_repair_deep_mode.xaml",
                                                                           repair_frame);
                                                                   }
                                                                   else
                                                                   {
                                                                       NavigateLink.Execute(
                                                                           "/Pages/RepairSystem/page_repair_main.xaml",
                                                                           repair_frame);
                                                                   }
                                                               }
                                                           }
                                                       }
                                                   }));
        }

        /// <summary>
        /// The pair is pushed before navigating, so repair_frame_Navigated and
        /// SetEnableNavigateBack see the new page on top. Exceptions are swallowed, and if the
        /// navigation itself throws, the pushed entry stays.
        /// </summary>
        public void NavigateForward(string dest, string from)
        {
            
                try
                {
                    uiStack.Push(new UIInfo { LastUI = from, CurrentUI = dest });
                    NavigateLink.Execute(dest, repair_frame);
                }
                catch (Exception)
                {

                }
                
        }

        /// <summary>
        /// level counts the stack entries to discard, and the last one popped supplies the page to
        /// show. With an empty stack, the page leaves the repair flow for the window's start page.
        /// Pop on a stack with fewer entries than level throws, and the catch below absorbs it.
        /// </summary>
        public void NavigateBack(int level = 1,bool careDeviceState = true)
        {

            
                try
                {
                if (uiStack.Count > 0)
                {
                    // With careDeviceState false, the device-state check and the repairing-page
                    // case are skipped.
                    if (!careDeviceState)
                    {
                        for (int i = 1; i < level; i++)
                        {
                            uiStack.Pop();
                        }
                        NavigateLink.Execute(uiStack.Pop().LastUI, repair_frame);
                        return;
                    }

                    // If the device is Restored, Pwned or in WtfMode while the download page is on
                    // top, the history is discarded. Instead of going back, the user is sent
                    // forward to the select-path page, recorded as reached from the current root
                    // page.
                    if ((DeviceManager.GetInstance().CurrentDevice.State == DeviceState.Restored || DeviceManager.GetInstance().CurrentDevice.State ==  DeviceState.Pwned || DeviceManager.GetInstance().CurrentDevice.State == DeviceState.WtfMode) && uiStack.Peek().CurrentUI.Equals("/Pages/RepairSystem/page_repair_download.xaml"))
                    {
                        uiStack.Clear();

                        if (ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair)
                        {
                            NavigateForward("/Pages/RepairSystem/page_repair_select_download_path.xaml",
                                            "/Pages/RepairSystem/page_repair_deep_mode.xaml");
                        }
                        else
                        {
                            NavigateForward("/Pages/RepairSystem/page_repair_select_download_path.xaml",
                                            "/Pages/RepairSystem/page_repair_main.xaml");
                        }
                    } else
                    {

                        // One step back from the repairing page goes to the main page. The entry
                        // that NavigateForward pushes is cleared right after, so the stack ends
                        // empty as on any root page.
                        if (level == 1 && uiStack.Peek().CurrentUI.Equals(@"/Pages/RepairSystem/page_repair_repairing.xaml"))
                        {
                            NavigateForward("/Pages/RepairSystem/page_repair_main.xaml", "/Pages/RepairSystem/page_repair_repairing.xaml");
                            uiStack.Clear();
                        }
                        else
                        {
                            // Discards level − 1 entries; the final Pop removes the last one and
                            // supplies its LastUI.
                            for (int i = 1; i < level; i++)
                            {
                                uiStack.Pop();
                            }
                            NavigateLink.Execute(uiStack.Pop().LastUI, repair_frame);
                        }
                  }
                }
                else
                {
                    // With no history left, the repair flags are reset and the window goes to
                    // page1 when WebLog reports registration, or page4 otherwise. Nothing happens
                    // unless the parent window found under the name mainWindow is a MainWindow.
                    MetroWindow mainWindow = VisualTreeHelper.GetParentObject<MetroWindow>(this, "mainWindow");
                    if (mainWindow is MainWindow)
                    {
                        ViewModelLocator.GetInstance().RepairSystem.MenuReset = false;

                        ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair = false;
                        if (WebLog.Instance().IsRegsitered())
                            (mainWindow as MainWindow).NavigateTo(@"/Pages/page1.xaml");
                        else
                            (mainWindow as MainWindow).NavigateTo(@"/Pages/page4.xaml");
                    }


                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The repairing page returns straight to the main page and clears DeviceRepairState. The
        /// deep-mode page leaves the flow for page1 without the registration check that
        /// NavigateBack makes. Every other page goes one step back through NavigateBack with device
        /// checks.
        /// </summary>
        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
            if (uiStack.Count > 0 && uiStack.Peek().CurrentUI.Equals(@"/Pages/RepairSystem/page_repair_repairing.xaml"))
            {
                ViewModelLocator.GetInstance().RepairSystem.DeviceRepairState = null;
                uiStack.Clear();
                NavigateLink.Execute(@"/Pages/RepairSystem/page_repair_main.xaml", repair_frame);
            } else if (uiStack.Count > 0 && uiStack.Peek().CurrentUI.Equals(@"/Pages/RepairSystem/page_repair_deep_mode.xaml"))
            {
                uiStack.Clear();
                MetroWindow mainWindow = VisualTreeHelper.GetParentObject<MetroWindow>(this, "mainWindow");
                if (mainWindow is MainWindow)
                {
                    ViewModelLocator.GetInstance().RepairSystem.MenuReset = false;
                    ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair = false;
                    (mainWindow as MainWindow).NavigateTo(@"/Pages/page1.xaml");
                }
            } else
            {
                NavigateBack(1);
            }


        }

        /// <summary>
        /// Runs after every frame navigation, including those made without a push. The
        /// close-blocking reason is reset first, so only the download and repairing pages leave one
        /// set.
        /// </summary>
        private void repair_frame_Navigated(object sender, NavigationEventArgs e)
        {
            ((MainWindow) Application.Current.MainWindow).StopReason = StopClosingReason.REASON_NONE;

            // Pages are matched by the file name after the last slash of the navigated source.
            string uiName = e.Source.OriginalString.Substring(e.Source.OriginalString.LastIndexOf("/") + 1);

              switch (uiName)
            {
                // Reaching either root page sets the repair mode and empties the history, so
                // pressing back from there leaves the flow.
                case "page_repair_deep_mode.xaml":
                    ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair = true;
                    uiStack.Clear();
                    break;
                case "page_repair_DFU.xaml":
                    break;
                case "page_repair_download.xaml":
                    // Back is disabled while downloading or repairing and enabled on the import,
                    // recovery and select-path pages, in each case only if that page is on top of
                    // the stack.
                    SetEnableNavigateBack("page_repair_download.xaml",false);
                    ((MainWindow)Application.Current.MainWindow).StopReason = StopClosingReason.REASON_DOWNLOADING;
                    break;
                case "page_repair_import_firmware.xaml":
                    SetEnableNavigateBack("page_repair_import_firmware.xaml", true);
                    break;
                case "page_repair_main.xaml":
                    ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair = false;
                    uiStack.Clear();
                    break;
                case "page_repair_modules_main.xaml":
                    break;
                case "page_repair_recovery.xaml":
                    SetEnableNavigateBack("page_repair_recovery.xaml", true);
                    break;
                case "page_repair_repairing.xaml":
                    SetEnableNavigateBack("page_repair_repairing.xaml", false);
                    ((MainWindow)Application.Current.MainWindow).StopReason = StopClosingReason.REASON_REPAIRING;
                    break;
                case "page_repair_select_download_path.xaml":
                    SetEnableNavigateBack("page_repair_select_download_path.xaml", true);
                    break;
            }

            // The title is picked after the switch so that it reflects the IsDeepRepair value the
            // root pages have just set.
            if (ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair)
            {
                tb_title.Text = LanguageHelper.GetInstance().GetString("deep_repair_tip");
            }
            else
            {
                tb_title.Text = LanguageHelper.GetInstance().GetString("main_device_all_repair");
            }
        }

        /// <summary>
        /// Subscribes to the menu reset event, then opens the deep-mode page when MenuReset is set,
        /// or the main page otherwise.
        /// </summary>
        private void repair_main_Loaded(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow.DataContext as MainWindowViewModel).MenuResetSystemEvent += Page_repair_modules_main_RaiseMenuResetSystemEvent;


            if (ViewModelLocator.GetInstance().RepairSystem.MenuReset)
            {
                NavigateLink.Execute(@"/Pages/RepairSystem/page_repair_deep_mode.xaml", repair_frame);
            }
            else
            {
                NavigateLink.Execute(@"/Pages/RepairSystem/page_repair_main.xaml", repair_frame);
            }
        }

        /// <summary>
        /// A menu reset always opens the deep-mode page, which sets IsDeepRepair and clears the
        /// stack when it arrives.
        /// </summary>
        private void Page_repair_modules_main_RaiseMenuResetSystemEvent(object sender, EventArgs args)
        {
            NavigateLink.Execute(@"/Pages/RepairSystem/page_repair_deep_mode.xaml", repair_frame);
        }

        private void link_iCareFone_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // The link's URL is opened through WebSiteHelper, and marking the event handled keeps
            // the hyperlink from also navigating by itself.
            WebSiteHelper.OpenWebSite(e.Uri.AbsoluteUri);
            e.Handled = true;
        }
    }
}
