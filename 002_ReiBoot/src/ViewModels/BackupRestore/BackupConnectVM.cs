/*
 * Drives the backup setup page by showing the connected device's title and storage figures,
 * choosing where the backup will be saved and starting the backup. On activation it subscribes to
 * device mode and language events, and OnDeactivate removes them. It also works out the save
 * folder, using the saved config value unless that is unusable, else a default folder on the
 * largest free disk, and writes the result back to config. The start command checks device
 * encryption and gets a password, or on iOS 13 and above has one set if none exists. It then
 * creates a UTC-timestamped subfolder, verifies write access and navigates to the progress page,
 * sending analytics events along the way.
 */
namespace ReiBoot.ViewModels.BackupRestore
{
    using AppService.Component;
    using AppService.Core;
    using AppService.VVM;
    using ReiBoot.Controls;
    using ReiBoot.Dialog;
    using ReiBoot.Helper;
    using ReiBoot.Interface;
    using ReiBoot.Manager;
    using ReiBoot.ViewModels.DialogVM;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Windows;
    using TS.UI.Controls;
    using TS.UI.Presentations;
    using WinForm = System.Windows.Forms;

    internal class BackupConnectVM : ViewModelBase, INavigationBack
    {
        protected string _connectDeviceTitle = string.Empty;
        protected string _backupDownloadPath = string.Empty;
        /// <summary>
        /// The start command treats UsedDeviceSpace as bytes when it reports megabytes to
        /// analytics.
        /// </summary>
        protected long _deviceStorageSpace;
        protected long _usedDeviceSpace;
        /// <summary>
        /// Resolved once from the IoC container, so the same service instance is used to subscribe
        /// in OnActivate and unsubscribe in OnDeactivate.
        /// </summary>
        ILanguageService _lanSer = IoC.Get<ILanguageService>();

        public string ConnectDeviceTitle
        {
            get
            {
                return this._connectDeviceTitle;
            }
            set
            {
                this._connectDeviceTitle = value;
                this.RaisePropertyChanged("ConnectDeviceTitle");
            }
        }
        public long DeviceStorageSpace
        {
            get
            {
                return this._deviceStorageSpace;
            }
            set
            {
                _deviceStorageSpace = value;
                this.RaisePropertyChanged("DeviceStorageSpace");
            }
        }

        public long UsedDeviceSpace
        {
            get
            {
                return this._usedDeviceSpace;
            }
            set
            {
                _usedDeviceSpace = value;
                this.RaisePropertyChanged("UsedDeviceSpace");
            }
        }

        /// <summary>
        /// Read live from the current device with no change notification, so it reflects whichever
        /// device is current when the binding or title code reads it.
        /// </summary>
        public string DeviceType
        {
            get
            {
                return DeviceManager.Instance.CurrentDevice.DeviceType;
            }
        }

        public string CurrentDeviceSystemVersion
        {
            get
            {
                return DeviceManager.Instance.CurrentDevice.OSVersion;
            }
        }

        public string BackupDownloadPath
        {
            get
            {
                return _backupDownloadPath;
            }
            set
            {
                _backupDownloadPath = value;
                this.RaisePropertyChanged("BackupDownloadPath");
            }
        }

        public override void OnActivate()
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.EnterDataPage, Label = string.Empty });

            ProductFunctionHelper.CurFunctionType = ReiBoot.Enum.ProductFunction.Backup;
            // Each activation adds one subscription to each event, so activation and deactivation
            // must stay paired or handlers accumulate.
            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
            _lanSer.LanguageChangedEvent += OnLanguageChanged;

            this.UpdateConnectDeviceTitle();

            DeviceStorageSpace = DeviceManager.Instance.GetDeviceStorageSpace();
            UsedDeviceSpace = DeviceManager.Instance.GetUsedDeviceSpace();

            // A saved path is discarded when its drive root no longer exists, is a removable
            // drive, or the checks throw, so a later session does not target an unplugged or
            // removable disk.
            string lastSavePath = ConfigHelper.GetAppConfig("backup_lastSavePath");
            if (!string.IsNullOrEmpty(lastSavePath))
            {
                try
                {
                    string root = TS.Common.Helper.DiskHelper.GetPathRoot(lastSavePath, true);
                    if (!System.IO.Directory.Exists(root))
                    {
                        lastSavePath = string.Empty;
                    }
                    else
                    {
                        var drive = new DriveInfo(root);
                        if (drive.DriveType == DriveType.Removable)
                        {
                            lastSavePath = string.Empty;
                        }
                    }
                }
                catch
                {
                    lastSavePath = string.Empty;
                }
            }
            // Fallback path is brand folder plus TS_BackupFile under the disk with the most free
            // space. For example, a disk root of D:\ with brand X gives D:\X\TS_BackupFile, and a
            // missing Brand setting uses the fixed default name.
            if (string.IsNullOrEmpty(lastSavePath))
            {
                string brandName = ConfigHelper.GetAppConfig("Brand");
                if (string.IsNullOrEmpty(brandName))
                {
                    brandName = "Peldabex";
                }
                lastSavePath = Path.Combine(TS.Common.Helper.DiskHelper.GetHardDiskLargestFreeSpace(false), brandName, "TS_BackupFile");

                if (!Directory.Exists(lastSavePath))
                {
                    // A creation failure is only logged; the path is still shown and saved, and
                    // the start command re-checks that it can be written before any backup begins.
                    try
                    {
                        Directory.CreateDirectory(lastSavePath);
                        LogHelper.WriteLog("文件夹已创建: " + lastSavePath);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog("创建失败: " + ex.Message);
                    }
                }
            }
            BackupDownloadPath = lastSavePath;
            // Saved even when unchanged, so a default chosen here becomes the remembered path for
            // the next activation.
            ConfigHelper.SaveConfig("backup_lastSavePath", BackupDownloadPath);
        }

        /// <summary>
        /// The template takes the device type as {0} and the device name as {1}. Names longer than
        /// 30 characters are cut: a 35-character name becomes its first 30 characters plus "...",
        /// 33 in all.
        /// </summary>
        protected void UpdateConnectDeviceTitle()
        {
            string connectTemplet = Components.LanSer.GetString("Sam_lee_iPhone_6s_is_Connected_Now");
            string deviceName = DeviceManager.Instance.CurrentDevice.DeviceName;
            if (deviceName.Length > 30)
            {
                deviceName = deviceName.Substring(0, 30) + "...";
            }
            ConnectDeviceTitle = string.Format(connectTemplet, DeviceType, deviceName);
        }

        /// <summary>
        /// Rebuilds the title so it uses the template text of the newly selected language.
        /// </summary>
        void OnLanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            UpdateConnectDeviceTitle();
        }

        public override void OnDeactivate()
        {
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
            _lanSer.LanguageChangedEvent -= OnLanguageChanged;
        }

        /// <summary>
        /// Runs on every device mode change but acts only when no device remains connected. It then
        /// returns to the function selection page and shows the reconnect message through
        /// Execute.OnUIThread.
        /// </summary>
        void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            if (!DeviceManager.CheckHasDeviceConnected())
            {
                Execute.OnUIThread(() =>
                {
                    NavigationHelper.BrowseBack("/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml");
                    CustomMessageDialog.ShowMessage<ConfirmMessageDialog>(Components.LanSer.GetString("Device_not_recognized_Please_reconnect_the_device_"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, System.Windows.Application.Current.MainWindow);
                });
            }
        }

        #region INavigationBack 成员

        /// <summary>
        /// Back navigation is always allowed; BackTarget supplies the destination, the same page
        /// the disconnect handler returns to.
        /// </summary>
        public bool CanNavigationBack()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// The dialog opens at the current path. Only an OK with a different folder updates the
        /// displayed path, the saved config and BackupRestoreMgr.BackupFile; cancelling or picking
        /// the same folder changes nothing.
        /// </summary>
        public RelayCommand SelectBackupFileCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    WinForm.FolderBrowserDialog folderBrowserDialog = new WinForm.FolderBrowserDialog();
                    folderBrowserDialog.SelectedPath = BackupDownloadPath;
                    if (WinForm.DialogResult.OK == folderBrowserDialog.ShowDialog() && folderBrowserDialog.SelectedPath != BackupDownloadPath)
                    {
                        BackupDownloadPath = folderBrowserDialog.SelectedPath;
                        ConfigHelper.SaveConfig("backup_lastSavePath", BackupDownloadPath);
                        BackupRestoreMgr.Instance.BackupFile = BackupDownloadPath;
                    }
                }, null);
            }
        }

        /// <summary>
        /// Each step can abort with a plain return before navigation: a failed password entry, a
        /// cancelled password setup, or an unwritable folder. Only when all pass does the progress
        /// page open.
        /// </summary>
        public RelayCommand StartBackupCommand
        {

            get
            {
                return new RelayCommand(p =>
                {
                    var usedSpaceDic = new Dictionary<string, string>();
                    // Integer division truncates, so 3,221,225,472 bytes reports as 3072MB and
                    // anything under 1 MB reports as 0MB.
                    usedSpaceDic.Add("Label2", string.Format("{0}MB", UsedDeviceSpace / 1024 / 1024));
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.TapStartBkup, Labels = usedSpaceDic });
                    // A result of 1 means the device backup is encrypted, and the user must enter
                    // its password. If the dialog does not report a successful decrypt, the
                    // command stops before any folder is created.
                    var encryptionflag = DeviceManager.Ibk_verify_device_encrypted(DeviceManager.Instance.CurrentDevice?.UUID);
                    Dictionary<string, string> encryptionDic = new Dictionary<string, string>();
                    if (encryptionflag == 1)
                    {
                        using (var passwordVM = new PasswordDlgVM())
                        {
                            DialogManager.ShowDialog<PasswordDialog>(passwordVM, false);
                            if (!passwordVM.IsDecrySuccess)
                            {
                                return;
                            }
                            // The entered password is stored on the shared manager; the iOS 13
                            // check below reads it to decide whether a new password is still
                            // needed.
                            BackupRestoreMgr.Instance.Password = passwordVM.PasswordText;
                            encryptionDic.Add("Label0", "PwdUnlock");
                            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.PwdReady, Labels = encryptionDic });
                        }
                    }
                    else
                    {
                        encryptionDic.Add("Label0", "NoPwd");
                        GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.PwdReady, Labels = encryptionDic });
                    }

                    string iOS13Version = "13.0.0";
                    Dictionary<string, string> iosDic = new Dictionary<string, string>();
                    // A comparison result of zero or more is taken as the device version being at
                    // or above 13.0.0, matching the label sent with the event.
                    if (BuildVersionHelper.IntNumberVersion(DeviceManager.Instance.CurrentDevice?.OSVersion, iOS13Version) >= 0)
                    {
                        iosDic.Add("Label0", "当前设备为iOS13及以上");
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.CheckiOS13, Labels = iosDic });
                        // On iOS 13 and above with no password held yet, the user must set one.
                        // Abandoning that dialog ends the command, and success marks the manager's
                        // IsSelfEncryption flag.
                        if (BackupRestoreMgr.Instance.Password == string.Empty)
                        {
                            using (var setPasswordVM = new SetPasswordDlgVM())
                            {
                                DialogManager.ShowDialog<SetPasswordDialog>(setPasswordVM, false);
                                if (!setPasswordVM.IsSetSuceess)
                                {
                                    return;
                                }
                                BackupRestoreMgr.Instance.IsSelfEncryption = true;
                                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.BkupPwdSet, Label = string.Empty });
                            }
                        }
                    }
                    else
                    {
                        iosDic.Add("Label0", "当前设备低于iOS13");
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.CheckiOS13, Labels = iosDic });
                    }

                    //创建备份文件夹
                    DateTime nowTime = DateTime.UtcNow;
                    // The folder is named from UTC time in invariant culture, so digits are
                    // culture independent. A start at 14:05:09 UTC gives a name ending in 140509.
                    // This overwrites any BackupFile value set by the folder command with a new
                    // subfolder of the chosen path.
                    string nowFolderName = nowTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                    bool canCreateFile = true;
                    BackupRestoreMgr.Instance.BackupFile = Path.Combine(BackupDownloadPath, nowFolderName);
                    try
                    {
                        if (!Directory.Exists(BackupRestoreMgr.Instance.BackupFile))
                        {
                            Directory.CreateDirectory(BackupRestoreMgr.Instance.BackupFile);
                        }
                        // Catches folders that already exist or were just created but cannot be
                        // written; any exception from creation or the check is treated the same
                        // way.
                        if (!TS.Common.Helper.DiskHelper.CheckWritePermissionOnDir(BackupRestoreMgr.Instance.BackupFile))
                        {
                            canCreateFile = false;
                        }
                    }
                    catch (Exception)
                    {
                        canCreateFile = false;     //不能写入该目录
                    }

                    // On failure the analytics event and dialog name only the drive root of the
                    // target, and the command returns without navigating, leaving the user on this
                    // page.
                    if (!canCreateFile)
                    {
                        var dicTips = new Dictionary<string, string>();
                        dicTips.Add("Label0", "NoWritePerm");
                        GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.BkupFail, Labels = dicTips });
                        string root = TS.Common.Helper.DiskHelper.GetPathRoot(BackupRestoreMgr.Instance.BackupFile, false);
                        CustomMessageDialog.ShowMessage<NoPermissionsMessageDialog>(string.Format(Components.LanSer.GetString("no_write_access_to_drive_0"), root), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, System.Windows.Application.Current.MainWindow);
                        return;
                    }

                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.StartBkup, Label = string.Empty });

                    // Reached only after password handling and the write check succeed, with
                    // BackupRestoreMgr already holding the target folder and any password.
                    NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/BackuporRestoreProcessView.xaml");
                }, null);
            }
        }

        #region INavigationBack 成员

        public string BackTarget
        {
            get
            {
                return "/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml";
            }
        }
        #endregion
    }
}
