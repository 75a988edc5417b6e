/*
 * Lets the user pick a local .ipsw firmware file and start a system repair from it, sharing the
 * RepairSystem view model with the other repair pages. The file dialog writes the chosen path into
 * the text box and the view model, and remembers it in config for the next time the dialog opens.
 * The start button runs a chain of gates: free disk space, registration, device limit and, for a
 * standard repair, downgrade confirmation. If none of them stops it, it marks the firmware as
 * local and executes the view model's repair command. Loaded and Unloaded attach and detach a
 * device-mode handler that shows a disconnect dialog while the page is shown.
 */
using DllWrapper;
using DllWrapper.Register;
using ReiBoot.Dialog;
using ReiBoot.Helper;
using ReiBoot.ViewModel.RepairSystem;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.IO;
using ReiBoot.Manager.Model;
using DeviceService;
using ReiBoot.Manager;
using ReiBoot.ViewModel;

namespace ReiBoot.Pages.RepairSystem
{
    /// <summary>
    /// Interaction logic for page_repair_import_firmware.xaml
    /// </summary>
    public partial class page_repair_import_firmware : UserControl
    {
        public page_repair_import_firmware()
        {
            InitializeComponent();
            DataContext = ViewModelLocator.GetInstance().RepairSystem;
            // The view model raises this callback; the handler marshals to the UI thread so it can
            // be raised from any thread. It moves to the repairing page only if the enclosing
            // control named repair_main is a page_repair_modules_main, passing this page's path as
            // the back target.
            ViewModelLocator.GetInstance().RepairSystem.StartRepairSystemCallBack += delegate
            {
                DispatcherHelper.CheckBeginInvokeOnUI(delegate
                {
                    UserControl uc = ReiBoot.Helper.VisualTreeHelper.GetParentObject<UserControl>(this, "repair_main");
                    if (uc is page_repair_modules_main)
                    {
                        (uc as page_repair_modules_main).
                            NavigateForward("/Pages/RepairSystem/page_repair_repairing.xaml", "/Pages/RepairSystem/page_repair_import_firmware.xaml");
                    }
                });
            };
        }
        /// <summary>
        /// Any non-empty text enables start. The download path is updated only when the text names
        /// an existing directory, and then it is set to that directory's parent, e.g. "C:\fw\iOS"
        /// gives "C:\fw"; a file path chosen in the dialog fails Directory.Exists and leaves it
        /// unchanged.
        /// </summary>
        private void tb_localPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(tb_localPath.Text))
            {
                btn_start.IsEnabled = false;
            }
            else
            {
                btn_start.IsEnabled = true;
                if (Directory.Exists(tb_localPath.Text))
                {
                    ViewModelLocator.GetInstance().RepairSystem.FirmwareDownloadPath = System.IO.Path.GetDirectoryName(tb_localPath.Text);
                }
            }
        }

        private void btn_selectFirmware_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            // The starting folder falls back in order: the folder of the current text, then the
            // folder of the last saved file, then the user's Documents folder.
            if (!string.IsNullOrEmpty(tb_localPath.Text))
            {
                fileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(tb_localPath.Text);
            }
            else
            {
                string folderPath = ConfigHelper.GetAppConfig("LastOpenFilePath");
                if (string.IsNullOrEmpty(folderPath))
                {
                    fileDialog.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                else
                {
                    // The saved value is a full file name (see the SaveConfig call below), so its
                    // directory is taken, e.g. "D:\fw\a.ipsw" gives "D:\fw".
                    string fileFolder = System.IO.Path.GetDirectoryName(folderPath);
                    fileDialog.InitialDirectory = fileFolder;
                }
            }
            fileDialog.Filter = "ipsw files (*.ipsw)|*.ipsw";
            fileDialog.FilterIndex = 2;
            // RestoreDirectory puts the process's current directory back after the dialog closes,
            // so browsing does not change relative-path resolution elsewhere.
            fileDialog.RestoreDirectory = true;
            fileDialog.Multiselect = false;
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Setting the text raises TextChanged, which enables the start button.
                tb_localPath.Text = fileDialog.FileName;
                ViewModelLocator.GetInstance().RepairSystem.ImportLocalFirmwareFileName = fileDialog.FileName;
                //  记录所用，让再次选择目录时上一次选择的目录
                ConfigHelper.SaveConfig("LastOpenFilePath", fileDialog.FileName);

                // 统计
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Action = GAAction.R_SelectTheFirmware007,
                    IsTrial = Weblog.CreateInstance().IsRegsitered(),
                    Message = ""
                });
            }
        }

        private void btn_start_Click(object sender, RoutedEventArgs e)
        {
            //iOS13降级说明
            try
            {
                // This first block only sends analytics: the device and firmware versions when the
                // firmware is older, or "0" otherwise. The empty catch keeps a missing or
                // unparsable version string (System.Version throws on one) from blocking the
                // repair.
                var deviceVersion = DeviceManager.GetInstance().GetDeviceVersion();
                var firmVersion = new System.Version(ViewModelLocator.GetInstance().RepairSystem.FirmwareVersion.Version);

                if (deviceVersion > firmVersion)
                {
                    GA.GetInstance().SendMessageToGA(new GAMessage
                    {
                        Action = GAAction.IfElseDowngrade,
                        IsTrial = Weblog.CreateInstance().IsRegsitered(),
                        Message = deviceVersion.ToString() + "-" + firmVersion.ToString()
                    });
                }
                else
                {
                    GA.GetInstance().SendMessageToGA(new GAMessage
                    {
                        Action = GAAction.IfElseDowngrade,
                        IsTrial = Weblog.CreateInstance().IsRegsitered(),
                        Message = "0"
                    });
                }
            }
            catch { }

            // Any exception from the checks below is logged, and the repair is then not started.
            try
            {
                FileInfo firmwareFileInfo = new FileInfo(ViewModelLocator.GetInstance().RepairSystem.ImportLocalFirmwareFileName);

                // The drive holding the file needs 1.5 times the file size free. For a 4 GiB file,
                // needSize is 6 GiB and the message shows Math.Ceiling(6.0) = 6.
                double needSize = firmwareFileInfo.Length * 1.5;
                if (Common.GetHardDiskFreeSpace(System.IO.Path.GetPathRoot(firmwareFileInfo.FullName)) < needSize)
                {
                    MessageDialog.Show(Application.Current.MainWindow, MessageDialogType.DownloadLowDiskSpacDialog, string.Format(LanguageHelper.GetInstance().GetString("page_repair_download_downloading_LowDiskSpac"), Math.Ceiling(needSize / 1024 / 1024 / 1024)));
                    return;
                }

                // An unregistered copy never repairs. Yes on the prompt opens registration, No
                // only records an analytics event, and both return.
                if (!DllWrapper.Weblog.CreateInstance().IsRegsitered())  // 是否是试用
                {
                    GA.GetInstance().SendMessageToGA(new GAMessage
                    {
                        Action = GAAction.R_RepairNowButton002,
                        IsTrial = false,
                        Message = "Select",
                    });
                    GA.GetInstance().SendMessageToGA(new GAMessage
                    {
                        Action = GAAction.LimitRepair,
                        IsTrial = false,
                        Message = "",
                    });
                    MessageBoxResult result = NotifyRegisterDialog.Show(Application.Current.MainWindow, false);
                    if(result == MessageBoxResult.Yes)
                    {
                        RegisterDialog.ShowRegisterDialog();
                    }
                    else if (MessageBoxResult.No == result)
                    {
                        GA.GetInstance().SendMessageToGA(new GAMessage
                        {
                            Action = GAAction.UpgradeToProFrom,
                            IsTrial = Weblog.CreateInstance().IsRegsitered(),
                            Message = "Repair"
                        });
                    }
                    
                    return;
                }

                // 是否已经超过了试用次数
                string uniqueChipID = DeviceManager.GetInstance().CurrentDevice.UniqueChipID;
                // Only a device not yet recorded against the licence is checked. The dialog is
                // skipped when a licence key exists and its DeviceLimit is 0 or above the used
                // count, e.g. limit 3 with 2 used passes, while 3 used shows the dialog and
                // aborts. With no key the dialog always shows.
                if (!Weblog.CreateInstance().ExistDeviceID(uniqueChipID))
                {
                    LicenceInfo licenceInfo = Weblog.CreateInstance().GetLicenceInfo();
                    bool isShow = true;
                    if (licenceInfo.Key != null && licenceInfo.Key.Length > 0)
                    {
                        int deviceLimit = Weblog.CreateInstance().GetLicenceInfo().DeviceLimit;
                        if (deviceLimit == 0)
                        {
                            isShow = false;
                        }
                        else
                        {
                            int usedCount = Weblog.CreateInstance().GetUsedDeviceCount();
                            if (usedCount < deviceLimit)
                            {
                                isShow = false;
                            }
                        }
                    }

                    if (isShow)
                    {
                        // 显示
                        RegisterModelDialog dialog = new RegisterModelDialog("DeviceLimtDialogTemplate");
                        dialog.Owner = Application.Current.MainWindow;
                        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        dialog.ShowDialog();
                        return;
                    }
                }


                //高级修复不检查降级
                if (!ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair)
                {
                    //(ios13降级新增)选择降级固件检查
                    var deviceVersion = DeviceManager.GetInstance().GetDeviceVersion();
                    var firmVersion = new System.Version(ViewModelLocator.GetInstance().RepairSystem.FirmwareVersion.Version);

                    if (deviceVersion > firmVersion)
                    {
                        var result = MessageDialog.Show(System.Windows.Application.Current.MainWindow,
                            MessageDialogType.CommonOKCancelTemplate,
                            LanguageHelper.GetInstance().GetString("IOS13_Downgrade_Tip"));
                        if (result != MessageDialogResult.OK)
                        {
                            GA.GetInstance().SendMessageToGA(new GAMessage
                            {
                                Action = GAAction.DowngradeYesOrNo,
                                IsTrial = Weblog.CreateInstance().IsRegsitered(),
                                Message = "0"
                            });
                            return;
                        }
                        else
                        {
                            GA.GetInstance().SendMessageToGA(new GAMessage
                            {
                                Action = GAAction.DowngradeYesOrNo,
                                IsTrial = Weblog.CreateInstance().IsRegsitered(),
                                Message = "1"
                            });
                        }

                        ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair = true;
                    }
                }

                // The local-firmware flag is set before the command runs. Navigation to the
                // repairing page happens only when the view model raises
                // StartRepairSystemCallBack, subscribed in the constructor.
                ViewModelLocator.GetInstance().RepairSystem.IsFirmwareFormLocal = true;
                ViewModelLocator.GetInstance().RepairSystem.RepairSystemCommand.Execute(null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("import firmware repair:" + ex.Message);
            }
        }

        /// <summary>
        /// Loaded can fire more than once. Removing the handler before adding it keeps a single
        /// subscription, so the disconnect dialog is not shown twice per event.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            //当设备链接模式改变时
            DeviceManager.GetInstance().DeviceModePropertyChanged -= new ModeChangeEventHandler(Instance_DeviceModePropertyChanged);
            DeviceManager.GetInstance().DeviceModePropertyChanged += new ModeChangeEventHandler(Instance_DeviceModePropertyChanged);

            // This sets the button state directly because assigning an empty string to an already
            // empty box raises no TextChanged.
            btn_start.IsEnabled = string.IsNullOrEmpty(tb_localPath.Text) ? false : true;
            // A firmware path remembered for the current device is reused only if the file still
            // exists. Otherwise the box is cleared and the stale config entry, keyed by the
            // device's ProductVersion, is removed.
            var path = ViewModelLocator.GetInstance().RepairSystem.GetCurrentDeviceFirmwarePath();
            if (File.Exists(path))
            {
                ViewModelLocator.GetInstance().RepairSystem.ImportLocalFirmwareFileName = path;
                tb_localPath.Text = path;
            }
            else
            {
                tb_localPath.Text = string.Empty;
               
                ViewModelLocator.GetInstance().RepairSystem.RemoveFirmwareConfigItem(DeviceManager.GetInstance().CurrentDevice.ProductVersion);
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            UserControl uc = ReiBoot.Helper.VisualTreeHelper.GetParentObject<UserControl>(this, "repair_main");
            // The link steps back one page through the parent navigation control, and does nothing
            // if that parent is not found.
            if (uc is page_repair_modules_main)
            {
                (uc as page_repair_modules_main).NavigateBack(1, true);
            }
        }
        
        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // A new delegate instance removes the earlier one because delegates compare equal by
            // target and method.
            DeviceManager.GetInstance().DeviceModePropertyChanged -= new ModeChangeEventHandler(Instance_DeviceModePropertyChanged);
        }
        
        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            // Events whose sender is not a DeviceInfo are ignored.
            DeviceInfo info = sender as DeviceInfo;
            if (info == null)
                return;
            switch (e.State)
            {
                //恢复模式 - 非通知正常模式
                case DeviceState.Device_Mode_Recovery:
                //DFU模式
                case DeviceState.Device_Model_DFU:
                //正常模式 引导 && (状态 == 设备异常)
                case DeviceState.Device_Mode_Normal:
                    {
                        // Entering recovery, DFU or normal mode while this page is open is
                        // reported as a disconnect. The dialog names the device as "name(type)"
                        // and is shown on the UI thread. Every other state is ignored.
                        DispatcherHelper.CheckBeginInvokeOnUI(delegate
                        {
                            string content = string.Format(LanguageHelper.GetInstance().GetString("page_all_device_DeviceDisconnected"), ViewModelLocator.GetInstance().RepairSystem.CurrentDeviceName + "(" + ViewModelLocator.GetInstance().RepairSystem.CurrentDeviceType + ")");
                            MessageDialog.Show(Application.Current.MainWindow, MessageDialogType.DisconnectMessageDialog, content);
                        });
                        return;
                    }
                case DeviceState.Device_Normal:
                case DeviceState.Device_Model_DFU_FIRMWARE:
                case DeviceState.Device_Model_DFU_CONNECTION_LOST:
                case DeviceState.Device_Model_UNKNOWN:
                case DeviceState.Device_UnKnown_State:
                default:
                    break;
            }
        }
    }
}
