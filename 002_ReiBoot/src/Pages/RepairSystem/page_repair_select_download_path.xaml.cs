/*
 * Lets the user choose where repair firmware is saved and then start the firmware download, after
 * checking that the folder is writable, the drive has room and the network is up. The constructor
 * restores the last save path from app config, or builds a default on the drive with the most free
 * space, and registers a firmware-check callback on the shared RepairSystem view model.
 * UserControl_Loaded finds the parent navigation host, stores the default text brush and fills in
 * the connected-device text. CheckFirmwareCallBack must wait for Loaded to set parentControl
 * before it dispatches UI updates. Navigation always goes through the parent
 * page_repair_modules_main, passing the target page and this page as the return path.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ReiBoot.Dialog;
using ReiBoot.Helper;
using ReiBoot.Helper.Network;
using ReiBoot.Manager;
using ReiBoot.ViewModel;

namespace ReiBoot.Pages.RepairSystem
{
    /// <summary>
    /// page_repair_select_download_path.xaml 的交互逻辑
    /// </summary>
    public partial class page_repair_select_download_path : UserControl
    {
        /// <summary>
        /// Becomes true only on CheckFirmwareState_Succeed. Instance_ChangeLanguageEvent reads it
        /// to decide whether the version box should show the failed-address text again.
        /// </summary>
        private bool isFirmwareInfoOK = false;
        /// <summary>
        /// Assigned in UserControl_Loaded. It stays null until then, and every navigation call
        /// needs it.
        /// </summary>
        private page_repair_modules_main parentControl = null;
        /// <summary>
        /// The version text's original foreground, captured on load. Start and Succeed restore it
        /// after Failed has painted the text OrangeRed.
        /// </summary>
        private Brush firmwareTextBrush;

        public page_repair_select_download_path()
        {
            InitializeComponent();
            DataContext = ViewModelLocator.GetInstance().RepairSystem;
            // The config path must be set from the executable path before GetAppConfig and
            // SaveConfig are called.
            ConfigHelper.SetConfigPath(System.Windows.Forms.Application.ExecutablePath);
            var firmwarePath = ConfigHelper.GetAppConfig("firmware_lastSavePath");
            if (string.IsNullOrEmpty(firmwarePath))
            {
                // Used only when no path has been saved yet. The default is two subfolders under
                // the result of GetHardDiskLargestFreeSpace.
                firmwarePath = Path.Combine(Common.GetHardDiskLargestFreeSpace(), "Fabrikam", "Firmware");
            }
            ViewModelLocator.GetInstance().RepairSystem.FirmwareDownloadPath = firmwarePath;
            // The path is written back right away, so a default built on first run is reused on
            // later launches.
            ConfigHelper.SaveConfig("firmware_lastSavePath", firmwarePath);
            // The view model calls this delegate as the firmware check moves through its states.
            // The delegate then updates this page's version text.
            ViewModelLocator.GetInstance().RepairSystem.CheckFirmwareCallBack = CheckFirmwareCallBack;
            LanguageHelper.GetInstance().ChangeLanguageEvent += Instance_ChangeLanguageEvent;
        }

        private void btn_openSavePath_Click(object sender, RoutedEventArgs e)
        {
            DllWrapper.Weblog.PostGA(Helper.GAAction.R_DownloadPathBrowseButton);
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = ViewModelLocator.GetInstance().RepairSystem.FirmwareDownloadPath;
            // The path is changed, and the R_DownloadPathChange event posted, only when the dialog
            // returns OK with a different folder. Cancelling or picking the same folder changes
            // nothing.
            if (System.Windows.Forms.DialogResult.OK == folderBrowserDialog.ShowDialog() &&
                folderBrowserDialog.SelectedPath != ViewModelLocator.GetInstance().RepairSystem.FirmwareDownloadPath)
            {
                ViewModelLocator.GetInstance().RepairSystem.FirmwareDownloadPath = folderBrowserDialog.SelectedPath;
                DllWrapper.Weblog.PostGA(Helper.GAAction.R_DownloadPathChange);
            }
        }

        private void btn_selectFrimware_Click(object sender, RoutedEventArgs e)
        {
            // NavigateForward takes the target page first and this page second as the page to
            // return to.
            parentControl.NavigateForward("/Pages/RepairSystem/page_repair_import_firmware.xaml", "/Pages/RepairSystem/page_repair_select_download_path.xaml");
            DllWrapper.Weblog.PostGA(Helper.GAAction.R_SelectTheFirmware002);
        }

        private void btn_downloadFirmware_Click(object sender, RoutedEventArgs e)
        {
            DllWrapper.Weblog.PostGA(Helper.GAAction.R_ClickDownload);
            // Free space is measured before the folder is probed. It is in the same units as
            // firmware_filesize and is compared with it below.
            long freeSpace = Common.GetSpecifyDirectoryFreeSpace(ViewModelLocator.GetInstance().RepairSystem.FirmwareDownloadPath);
            // This 4 GiB default stays in force if FirmwareVersion.Size is missing or does not
            // parse as a number. The empty catch swallows any parse error.
            double firmware_filesize = 4.0 * 1024 * 1024 * 1024;
            try
            {
                firmware_filesize = double.Parse(ViewModelLocator.GetInstance().RepairSystem.FirmwareVersion.Size);
            }
            catch { }

            bool pathCanRead = false;
            try
            {
                var tempPath = ViewModelLocator.GetInstance().RepairSystem.FirmwareDownloadPath;
                // A missing folder is created first, so a new path can pass the write probe below.
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                // Write probe: the code creates a file with a GUID name, flushes it, closes it and
                // deletes it. pathCanRead is set only if every step succeeds. Any exception, such
                // as access denied or an invalid path, leaves it false.
                var tempFileName = Path.Combine(tempPath, Guid.NewGuid().ToString());
                var fs = File.Create(tempFileName);
                fs.Flush();//强制写入 Disk
                fs.Close();
                File.Delete(tempFileName);
                pathCanRead = true;
            }
            catch
            {

            }
            if (!pathCanRead)
            {
                MessageDialog.Show(Application.Current.MainWindow, MessageDialogType.CommonOKExclamationTemplate, LanguageHelper.GetInstance().GetString("unable_to_access_file_tip"));
                return;
            }
            // The required space is 2.5 times the firmware size. With the 4 GiB default this is 10
            // GiB, and the message shows Math.Ceiling(10) = 10. A Size of 3221225472 (3 GiB) needs
            // 7.5 GiB, which the message shows as 8.
            double needSpace = firmware_filesize * 2.5;
            if (freeSpace < needSpace)
            {
                MessageDialog.Show(Application.Current.MainWindow,
                    MessageDialogType.DownloadLowDiskSpacDialog,
                    string.Format(LanguageHelper.GetInstance().GetString("page_repair_download_downloading_LowDiskSpac"), Math.Ceiling(needSpace / 1024 / 1024 / 1024)));
                // The OrangeRed border marks the path box as the problem. It is reset to LightGray
                // once the check passes, and again on each load.
                tb_savePath.BorderBrush = new SolidColorBrush(Colors.OrangeRed);
                return;
            }

            tb_savePath.BorderBrush = new SolidColorBrush(Colors.LightGray);
            var state = NetworkStatus.IsAvailable;
            LogHelper.WriteLog("network：" + state.ToString());
            if (!NetworkStatus.IsAvailable)
            {//已断网
                LogHelper.WriteLog("No network：" + (!NetworkStatus.IsAvailable).ToString());
                // With no network the code goes to the failed page first and then shows the
                // network-broken dialog over it. No download command is run.
                parentControl.NavigateForward("/Pages/RepairSystem/page_repair_download_failed.xaml", "/Pages/RepairSystem/page_repair_select_download_path.xaml");
                MessageDialog.Show(Application.Current.MainWindow,
                    MessageDialogType.NetworkBrokenDialog,
                    LanguageHelper.GetInstance().GetString("page_repair_download_downloading_FirmwareFailed"));
            }
            else
            {
                parentControl.NavigateForward("/Pages/RepairSystem/page_repair_download.xaml", "/Pages/RepairSystem/page_repair_select_download_path.xaml");
                // Navigation happens before the download command runs, so the download page is
                // already showing when the view model starts work.
                ViewModelLocator.GetInstance().RepairSystem.DownloadFirmwareCommand.Execute(null);
                DllWrapper.Weblog.PostGA(Helper.GAAction.R_DownloadFirmware002);
                if (DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.Normal ||
                    DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.DFU ||
                    DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.Recovery)
                {
                    //--取设备类型和设备状态，在GA上传进入下载固件页面时候拼接
                    string message = Enum.GetName(typeof(DeviceService.DeviceState), DeviceManager.GetInstance().CurrentDevice.State);
                    // Keeps the text after the last underscore and lowercases it. The three states
                    // allowed here have no underscore, so LastIndexOf returns -1 and the whole
                    // name is kept, for example "DFU" becomes "dfu".
                    message = message.Substring(message.LastIndexOf('_') + 1).ToLower();
                    DllWrapper.Weblog.PostGA(Helper.GAAction.R_DownloadFirmwarePage, message);
                }
            }
        }

        private void btn_refresh_Click(object sender, RoutedEventArgs e)
        {
            // Only clears the flag. A later language change will then show the failed-address text
            // until a check succeeds again.
            isFirmwareInfoOK = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing before subscribing keeps one handler attached even when Loaded fires
            // more than once, for example on navigating back to this page.
            DeviceManager.GetInstance().DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
            DeviceManager.GetInstance().DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
            tb_savePath.BorderBrush = new SolidColorBrush(Colors.LightGray);
            // Once this is set, any CheckFirmwareCallBack call waiting in its sleep loop can go
            // on.
            parentControl = Helper.VisualTreeHelper.GetParentObject<page_repair_modules_main>(this, "repair_main");
            firmwareTextBrush = tb_firmwareModel.Foreground;
            // Firmware info is fetched again on each load unless an earlier firmware update
            // already succeeded.
            if (!(ViewModelLocator.GetInstance().RepairSystem.UpdateFirmwareSucceed))
            {
                ViewModelLocator.GetInstance().RepairSystem.RefreshFirmwareInfo.Execute(null);
            }
            ViewModelLocator.GetInstance().RepairSystem.IsDownLoadPage = false;
            // Normal mode shows the device name with the type in brackets. Recovery and DFU show
            // only the type. Other states leave both text blocks unchanged.
            if (DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.Normal)
            {
                tb_connected_device.Text = DeviceManager.GetInstance().CurrentDevice.DeviceName + "(" +
                    DeviceManager.GetInstance().CurrentDevice.DeviceType + ")";
                tb_connected_tip.Text = LanguageHelper.GetInstance().GetString("page_repair_select_download_path_connected_normal");
            }
            else if (DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.Recovery)
            {
                tb_connected_device.Text = DeviceManager.GetInstance().CurrentDevice.DeviceType;
                tb_connected_tip.Text = LanguageHelper.GetInstance().GetString("page_repair_select_download_path_connected_recovery");
            }
            else if (DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.DFU)
            {
                tb_connected_device.Text = DeviceManager.GetInstance().CurrentDevice.DeviceType;
                tb_connected_tip.Text = LanguageHelper.GetInstance().GetString("page_repair_select_download_path_connected_DFU");
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DeviceManager.GetInstance().DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
        }

        /// <summary>
        /// Events whose sender is not a DeviceInfo are ignored.
        /// </summary>
        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            var wrapper = sender as DeviceInfo;
            if (wrapper == null)
                return;
            switch (e.State)
            {
                // Disconnect, DFU and DFUUPDATE all show the same disconnected dialog. It is
                // queued on the UI thread because the event may come from another thread.
                // Recovery, Normal and DFU_DISCONNECT do nothing here.
                case DeviceService.DeviceState.Disconnect:
                case DeviceService.DeviceState.DFU:
                case DeviceService.DeviceState.DFUUPDATE:
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            // The name and type come from the view model, not from the sender.
                            // This makes the dialog name the device this repair flow was started
                            // for.
                            var messagebody = string.Format(LanguageHelper.GetInstance().GetString("page_all_device_DeviceDisconnected"), ViewModelLocator.GetInstance().RepairSystem.CurrentDeviceName + "(" + ViewModelLocator.GetInstance().RepairSystem.CurrentDeviceType + ")");
                            MessageDialog.Show(Application.Current.MainWindow,
                                MessageDialogType.DisconnectMessageDialog, messagebody);
                        });
                        break;
                    }
                case DeviceService.DeviceState.Recovery:
                    {

                        break;
                    }
                case DeviceService.DeviceState.Normal:
                    {

                        break;
                    }
                case DeviceService.DeviceState.DFU_DISCONNECT:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// May be called off the UI thread. It blocks the calling thread, polling every 10 ms, and
        /// then queues all control updates on the UI thread.
        /// </summary>
        private void CheckFirmwareCallBack(CheckFirmwareState p)
        {
            while (parentControl == null)   // 如果该控件还未返回，会出现空指针异常
                System.Threading.Thread.Sleep(10);
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                switch (p)
                {
                    case CheckFirmwareState.CheckFirmwareState_Start:
                        isFirmwareInfoOK = false;
                        tb_firmwareVersion.Foreground = firmwareTextBrush;
                        tb_firmwareVersion.Text = LanguageHelper.GetInstance().GetString("page_repair_select_download_path_GettingFirmwareVersion");
                        break;
                    case CheckFirmwareState.CheckFirmwareState_Failed:
                        isFirmwareInfoOK = false;
                        tb_firmwareVersion.Foreground = new SolidColorBrush(Colors.OrangeRed);
                        tb_firmwareVersion.Text = LanguageHelper.GetInstance().GetString("page_repair_download_downloading_FirmwareFailed_address");
                        break;
                    case CheckFirmwareState.CheckFirmwareState_Succeed:
                        isFirmwareInfoOK = true;
                        tb_firmwareVersion.Foreground = firmwareTextBrush;
                        // The device state is read when the dispatched code runs, not when the
                        // callback was raised. States other than Normal, Recovery and DFU post no
                        // event.
                        tb_firmwareVersion.Text = ViewModelLocator.GetInstance().RepairSystem.FirmwareVersion.Version;
                        if (DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.Normal)
                        {
                            DllWrapper.Weblog.PostGA(Helper.GAAction.R_GetFirmwareVersionOK002, "Normal");
                        }
                        else if (DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.Recovery)
                        {
                            DllWrapper.Weblog.PostGA(Helper.GAAction.R_GetFirmwareVersionOK002, "Recovery");
                        }
                        else if (DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.DFU)
                        {
                            DllWrapper.Weblog.PostGA(Helper.GAAction.R_GetFirmwareVersionOK002, "DFU");
                        }
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Loads the localized strings again for the current language. Unless the last check
        /// succeeded, the version box is set to the failed-address string, even if a check is still
        /// running.
        /// </summary>
        private void Instance_ChangeLanguageEvent(object p, EventArgs q)
        {
            if (!isFirmwareInfoOK)
            {
                tb_firmwareVersion.Text = LanguageHelper.GetInstance().GetString("page_repair_download_downloading_FirmwareFailed_address");
            }
            // Follows the same state-to-text mapping as UserControl_Loaded, but only
            // tb_connected_tip is updated. The device name text is not language-dependent.
            if (DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.Normal)
            {
                tb_connected_tip.Text = LanguageHelper.GetInstance().GetString("page_repair_select_download_path_connected_normal");
            }
            else if (DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.Recovery)
            {
                tb_connected_tip.Text = LanguageHelper.GetInstance().GetString("page_repair_select_download_path_connected_recovery");
            }
            else if (DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.DFU)
            {
                tb_connected_tip.Text = LanguageHelper.GetInstance().GetString("page_repair_select_download_path_connected_DFU");
            }
        }
    }
}
