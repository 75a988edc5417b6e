/*
 * Backs the restore page's backup list. On activation it scans each user folder under the profile
 * root for iTunes MobileSync backups, adds the imported backups stored in TS_backups.json, sorts
 * them newest first and fills in folder sizes in the background. One shared BackupInfoHelper
 * parses each backup folder, and its getters are read right after a successful Parse. The import,
 * delete and restore commands all act on CurrentSelectBackupFile and keep BackupFileInfoList, the
 * JSON repository and IsHavedata in step. Starting a restore runs registration, device,
 * backup-validity, version, confirmation and device-tracking checks in that order, then stores the
 * chosen backup in BackupRestoreMgr and navigates to the progress page.
 */
#region
using log4net;
using ReiBoot.Controls;
using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Manager;
using ReiBoot.Models;
using ReiBoot.ViewModels.DialogVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TS.UI.Presentations;
using AppService.Component;
using TS.UI.Controls;
using TS.Common.iOSUtil;
using TS.Common.Helper;
using WinForms=System.Windows.Forms;
using MessageBoxResult = TS.UI.Controls.MessageBoxResult;
#endregion

namespace ReiBoot.ViewModels.BackupRestore
{
    /// <summary>
    /// Implements INavigationBack, so the back action always returns to SelectFunctionView.
    /// </summary>
    internal class BackupFileListVM : AppService.VVM.ViewModelBase, ReiBoot.Interface.INavigationBack
    {
        /// <summary>
        /// The getters of this parser report on the folder passed to the most recent Parse call.
        /// Scan, import and restore all reuse this one instance, so each Parse is followed directly
        /// by the getters it needs.
        /// </summary>
        private BackupInfoHelper _backupInfoAnalysiser = new BackupInfoHelper();
        /// <summary>
        /// Keeps imported backups so they appear again on the next scan. Entries are removed by
        /// matching their Path.
        /// </summary>
        private BackupFileRepository _backupFileRepository = new BackupFileRepository("TS_backups.json");

        public bool IsEnableRestore
        {
            get
            {
                // The value is derived from the selection on every read, so the field only mirrors
                // whether CurrentSelectBackupFile is non-null, and a value set through the setter
                // is replaced at the next get.
                isEnableRestore = CurrentSelectBackupFile != null ? true : false;
                return isEnableRestore;
            }
            set
            {
                isEnableRestore = value;
                RaisePropertyChanged("IsEnableRestore");
            }
        }
        protected bool isEnableRestore;

        public bool CheckState
        {
            get { return _checkState; }
            set
            {
                _checkState = value;
                RaisePropertyChanged("CheckState");
            }
        }
        /// <summary>
        /// True while a restore attempt is in progress. StartRestoreCommand sets it first, and each
        /// branch that ends the attempt, including those inside its background task, sets it back
        /// to false.
        /// </summary>
        protected bool _checkState = false;

        public BackuFileListState IsHavedata
        {
            get { return _isHavedata; }
            set { _isHavedata = value; RaisePropertyChanged("IsHavedata"); }
        }
        /// <summary>
        /// Starts as Nodata and becomes Havedata only when the list ends up non-empty.
        /// </summary>
        protected BackuFileListState _isHavedata = BackuFileListState.Nodata;

        public ObservableCollection<BackupFileInfo> BackupFileInfoList
        {
            get { return _backupFileInfoList; }
            set { _backupFileInfoList = value; RaisePropertyChanged("BackupFileInfoList"); }
        }
        private ObservableCollection<BackupFileInfo> _backupFileInfoList = new ObservableCollection<BackupFileInfo>();
        public BackupFileInfo CurrentSelectBackupFile
        {
            get { return _currentSelectBackupFile; }
            set { _currentSelectBackupFile = value; RaisePropertyChanged("CurrentSelectBackupFile"); }
        }
        /// <summary>
        /// Starts as an empty placeholder rather than null, so IsEnableRestore reads true before
        /// any list has loaded. GetiTunesList replaces it with the newest backup when any exist.
        /// </summary>
        private BackupFileInfo _currentSelectBackupFile = new BackupFileInfo();

        public BackupFileListVM()
        {
           
        }
        public override void OnActivate()
        {
            // Marks the current product function as Restore before loading. GotoBackup switches it
            // to Backup when it leaves for the function selection page.
            ProductFunctionHelper.CurFunctionType = ProductFunction.Restore;
            // OnDeactivate clears the list, so each activation rebuilds it from scratch instead of
            // appending the same backups again.
            GetiTunesList();
        }
        public override void OnDeactivate()
        {
            BackupFileInfoList?.Clear();
        }

        void GetiTunesList()
        {
            List<BackupFileInfo> bfis = new List<BackupFileInfo>();
            // Load failures are already logged inside LoadiTunesList. Any exception that escapes
            // is ignored here, and the entries added before it stay in bfis.
            try
            {
                LoadiTunesList(ref bfis);
            }
            catch (Exception)
            {
            }

            List<BackupFileInfo> sortedBfis = new List<BackupFileInfo>();
            if (bfis.Count > 0)
            {
                foreach (BackupFileInfo bfi in bfis)
                {
                    try
                    {
                        // Only validates the date. A value that does not parse with the invariant
                        // culture is replaced by the minimum date, so the sort below cannot throw
                        // and such backups land at the end of the newest-first order.
                        DateTime.Parse(bfi.Date, DateTimeFormatInfo.InvariantInfo);
                    }
                    catch (Exception)
                    {
                        bfi.Date = "0001-01-01 00:00:00";
                    }

                    sortedBfis.Add(bfi);
                }
                // Example: a backup from this month, one from last year and one with an unreadable
                // date sort as this month, last year, then the minimum date.
                sortedBfis = sortedBfis.OrderByDescending(r => DateTime.Parse(r.Date, DateTimeFormatInfo.InvariantInfo)).ToList<BackupFileInfo>();
            }
            if (sortedBfis.Count > 0)
            {
                foreach (BackupFileInfo bfi in sortedBfis)
                {
                    BackupFileInfoList.Add(bfi);
                }

                IsHavedata = BackuFileListState.Havedata;
                // The newest backup becomes the selection, which enables restore.
                CurrentSelectBackupFile = BackupFileInfoList[0];
            }
            else
            {
                IsHavedata = BackuFileListState.Nodata;
            }

            // Folder sizes are summed on a thread-pool thread after the list is filled. Entries
            // whose IsGetSize is already true keep their size.
            Task task = new Task(() =>
            {
                foreach (var item in BackupFileInfoList)
                {
                    if (item.IsGetSize == false)
                    {
                        try
                        {
                            item.Size = DiskHelper.GetFolderSize(item.Path);
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteLog("BackupFileListVM : Failed to Calculate Backup File Size. {0}", e);
                        }
                        // Set even when measuring failed, so a folder that fails is not measured
                        // again and keeps size 0.
                        item.IsGetSize = true;
                    }
                }
            });
            // Started on the default scheduler and not awaited, so GetiTunesList returns while
            // sizes are still being filled in.
            task.Start(TaskScheduler.Default);
        }

        /// <summary>
        /// Appends to the caller's list instead of returning a new one, so entries added before an
        /// exception survive it.
        /// </summary>
        void LoadiTunesList(ref List<BackupFileInfo> bfiws)
        {
            try
            {
                // Candidate folders from all profiles are collected first and parsed afterwards.
                List<string> UserDirList = new List<string>();

                string user = Environment.UserName;
                string path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

                if (path.Length > 0)
                {
                    // Takes the parent of the current profile, so C:\Users\Name gives C:\Users.
                    // Every subfolder there is then treated as a user profile, so backups of all
                    // local users are listed.
                    int last = path.LastIndexOf(@"\");
                    string userRoot = path.Substring(0, last);

                    DirectoryInfo dir = new DirectoryInfo(userRoot);

                    foreach (DirectoryInfo d in dir.GetDirectories())
                    {
                        var userName = d.Name;

                        // Two MobileSync locations are checked per profile: the roaming AppData
                        // one and the Apple folder directly in the profile. Each subfolder of a
                        // Backup folder is one candidate backup.
                        var path1 = userRoot + @"\" + userName + @"\AppData\Roaming\Apple Computer\MobileSync\Backup";
                        if (Directory.Exists(path1))
                        {
                            string[] dirs1 = Directory.GetDirectories(path1);
                            if (dirs1 != null && dirs1.Length != 0)
                            {
                                foreach (var d1 in dirs1)
                                {
                                    UserDirList.Add(d1);
                                }
                            }
                        }

                        var path2 = userRoot + @"\" + userName + @"\Apple\MobileSync\Backup";
                        if (Directory.Exists(path2))
                        {
                            string[] dirs2 = Directory.GetDirectories(path2);
                            if (dirs2 != null && dirs2.Length != 0)
                            {
                                foreach (var d1 in dirs2)
                                {
                                    UserDirList.Add(d1);
                                }
                            }
                        }
                    }
                }
                
                if (UserDirList.Count > 0)
                {
                    foreach (var backup in UserDirList)
                    {
                        // Folders that fail to parse are skipped without a message, so stray
                        // folders under Backup never appear in the list.
                        if(!_backupInfoAnalysiser.Parse(backup))
                        {
                            //处理 itunes 备份中的无效文件
                            continue;
                        }

                        {
                            BackupFileInfo bfiw = new BackupFileInfo();
                            string sProductType = _backupInfoAnalysiser.GetProductType();
                            string sDeviceName = TS.Common.iOSUtil.iOSDeviceNameHelper.GetDeviceName(sProductType);
                            // Shown as the device name looked up from the product type, followed
                            // by the iOS version in parentheses.
                            bfiw.Model = $"{sDeviceName} (iOS {_backupInfoAnalysiser.GetProductVersion()})";
                            bfiw.Name = _backupInfoAnalysiser.GetName();
                            bfiw.Date = _backupInfoAnalysiser.GetDate().ToStr();
                            bfiw.Version = _backupInfoAnalysiser.GetProductVersion();
                            bfiw.Path = backup;
                            // Size starts at 0 and IsGetSize at false, so the background task in
                            // GetiTunesList measures this entry.
                            bfiw.Size = 0;
                            bfiw.IsCustomized = false;
                            bfiw.IsGetSize = false;
                            bfiw.IsEncrypted = _backupInfoAnalysiser.IsEncrypted();
                            bfiw.Uuid = _backupInfoAnalysiser.GetUuid();

                            bfiws.Add(bfiw);
                        }
                    }
                }

                List<BackupFileInfo> customBackups = new List<BackupFileInfo>();
                // Imported backups are appended as stored, without being parsed again, and their
                // size is reset to 0. Whether they are measured again depends on the IsGetSize
                // value they were saved with.
                customBackups = _backupFileRepository?.GetAllBackups();
                if (customBackups.Count > 0)
                {
                    foreach (var backup in customBackups)
                    {
                        backup.Size = 0;
                        bfiws.Add(backup);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a profile folder that cannot be read, is logged and ends
                // the scan with the entries collected so far.
                LogHelper.WriteLog("BackupFileListVM : Failed to Load iTunes Backup File Info.", ex);
            }
        }

        /// <summary>
        /// Lets the user pick a backup folder, validates it, adds it to the list and the
        /// repository, and reports the outcome in a message dialog. Each outcome also sends an
        /// analytics event.
        /// </summary>
        public void importBackupInList()
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.StartImport, Label = string.Empty });
            WinForms.FolderBrowserDialog folderBrowserDialog = new WinForms.FolderBrowserDialog();
            folderBrowserDialog.ShowNewFolderButton = false;

            // Cancelling the folder dialog ends the import without any message.
            if (folderBrowserDialog.ShowDialog() != WinForms.DialogResult.OK)
            {
                return;
            }

            string folderpath = "";
            try
            {
                folderpath = folderBrowserDialog.SelectedPath;
            }
            catch (Exception)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(folderpath))
            {
                return;
            }

            BackupFileInfo bfi = null;
            try
            {
                // A status of -2 from the native check rejects the folder before parsing. Any
                // other status falls through to Parse, and a false Parse also leaves bfi null.
                if (DeviceManager.Ibk_verify_file_status(folderpath, string.Empty) == -2)
                {
                    bfi = null;
                }
                else if (_backupInfoAnalysiser.Parse(folderpath))
                {
                    bfi = new BackupFileInfo();
                    string sProductType = _backupInfoAnalysiser.GetProductType();
                    string sDeviceName = TS.Common.iOSUtil.iOSDeviceNameHelper.GetDeviceName(sProductType);
                    // The model text is the device name with the bare product version in
                    // parentheses.
                    bfi.Model = $"{sDeviceName} ({_backupInfoAnalysiser.GetProductVersion()})";
                    bfi.Name = _backupInfoAnalysiser.GetName();
                    bfi.Date = _backupInfoAnalysiser.GetDate().ToStr();
                    bfi.Path = folderpath;
                    bfi.Version = _backupInfoAnalysiser.GetProductVersion();
                    bfi.IsCustomized = false;
                    bfi.Size = 0;
                    // Imported backups start without a password. StartRestoreCommand tries this
                    // empty value against an encrypted backup before asking the user.
                    bfi.Password = string.Empty;
                    bfi.IsEncrypted = _backupInfoAnalysiser.IsEncrypted();
                    bfi.Uuid = _backupInfoAnalysiser.GetUuid();
                    // Size is measured in the background, and the ImportDone event carries it in
                    // megabytes: 52428800 bytes gives 52428800 / 1024 / 1024 = 50, sent as "50MB".
                    // If measuring throws, no ImportDone is sent, but IsGetSize is still set.
                    Task.Factory.StartNew(() =>
                     {
                         try
                         {
                             bfi.Size = (ulong)DiskHelper.GetFolderSize(bfi.Path);
                             GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.ImportDone, Label = string.Format("{0}MB", bfi.Size / 1024.0 / 1024.0) });
                         }
                         catch (Exception)
                         {
                         }

                         bfi.IsGetSize = true;
                     });
                }
            }

            catch (Exception)
            {
                // An exception from the native check or from the parser is handled like an invalid
                // folder.
                bfi = null;
            }

            if (bfi == null)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.ImportFail, Label = "0MB" });
                // The corrupted-backup message is shown in both cases. Whether Manifest.plist
                // exists only decides which line is logged, which separates non-backup folders
                // from damaged backups.
                string manifestPath = Path.Combine(folderpath, "Manifest.plist");
                string msg_text = Components.LanSer.GetString("backup_data_is_corrupted_please_check_the");
                CustomMessageDialog.ShowMessage<OkMessageDialog>(msg_text, MainAssemblyHelper.Instance.Title, System.Windows.MessageBoxImage.Asterisk, Application.Current.MainWindow);
                if (!File.Exists(manifestPath))
                {
                    LogHelper.WriteLog("File is not itunes file");

                }
                else
                {
                    LogHelper.WriteLog("ItunesFile is error");
                }
                return;
            }
            else
            {
                string directory = string.Empty;

                {
                    // Duplicates are found by exact Path string. A duplicate is reported, and
                    // nothing is added or saved.
                    if (BackupFileInfoList.Any(b => b.Path == bfi.Path))
                    {
                        string msg_text;
                        msg_text = Components.LanSer.GetString("the_selected_backup_already_exists_in_the");
                        CustomMessageDialog.ShowMessage<OkMessageDialog>(msg_text, MainAssemblyHelper.Instance.Title, system_icon: System.Windows.MessageBoxImage.Asterisk, main_window: Application.Current.MainWindow);
                        return;
                    }

                    // The new backup is added at the end of the list without re-sorting and
                    // becomes the selection. It is then saved, so the next scan lists it again.
                    BackupFileInfoList.Add(bfi);
                    CurrentSelectBackupFile = bfi;

                    _backupFileRepository?.AddBackup(bfi);
                }
            }

            // Reached only after an entry was added, so the list is non-empty here and the state
            // becomes Havedata.
            if (BackupFileInfoList.Count > 0)
            {
                IsHavedata = BackuFileListState.Havedata;
            }
            // "导入成功"
            {
                string msg_text;
                msg_text = Components.LanSer.GetString("backup_imported_successfully");
                CustomMessageDialog.ShowMessage<OkMessageDialog>(msg_text, MainAssemblyHelper.Instance.Title, system_icon: System.Windows.MessageBoxImage.None, main_window: Application.Current.MainWindow);
            }
        }


        /// <summary>
        /// Each read of a command property builds a new RelayCommand around the same action.
        /// </summary>
        public RelayCommand ImportBackupInListCommand
        {
            get
            {
                return new RelayCommand((object p) =>
                {
                    importBackupInList();
                });
            }
        }
        public RelayCommand GotoBackup
        {
            get
            {
                return new RelayCommand((object p) =>
                {
                    Dictionary<string, string> results = new Dictionary<string, string>();
                    results.Add("Label0", "RestorePage");
                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.TapBkupRestore, Labels = results });


                    // Unregistered users see the features dialog instead of any navigation.
                    if (CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted == false)
                    {
                        FeaturesDlgVM dialog = new FeaturesDlgVM();
                        GAHelper.SendFeaturesGA();
                        DialogManager.ShowDialog<FeaturesDialog>(dialog, false);
                    }
                    else
                    {
                        // When the device check fails, the function type switches to Backup and
                        // the user goes to function selection. Otherwise the user goes straight to
                        // the backup connect page.
                        if (BackUpRestoreCheckMgr.IsOkDeviceState() == false)
                        {
                            ProductFunctionHelper.CurFunctionType = ProductFunction.Backup;
                            string uri = "/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml";
                            AppService.VVM.NavigationHelper.GoToPage(uri);
                        }
                        else
                        {
                            string uri = "/ReiBoot;component/View/BackupRestore/BackupConnectView.xaml";
                            AppService.VVM.NavigationHelper.GoToPage(uri);
                        }


                    }
                });
            }
        }
        public RelayCommand DeleteBackupFile
        {
            get
            {
                return new RelayCommand((object p) =>
                {
                    // The choices are read from the dialog after ShowMessage returns: IsdeleteFile
                    // confirms the deletion, and IsdeleteSourceFile also removes the folder on
                    // disk.
                    Dialog.DeletebackfileDialog dialog = new DeletebackfileDialog();
                    dialog.ShowMessage();
                    // The answer was ignored and nothing was deleted: OK now removes the selected
                    // backup from the list and TS_backups.json, and with the box checked its folder.
                    var backup = CurrentSelectBackupFile;
                    // Requires a selection that is still in the list, so a stale or placeholder
                    // selection deletes nothing.
                    if (dialog.IsdeleteFile == true && backup != null && BackupFileInfoList.Contains(backup))
                    {
                        _backupFileRepository?.DeleteSingleBackup(item => item.Path == backup.Path);
                        if (dialog.IsdeleteSourceFile)
                        {
                            try
                            {
                                // Recursive delete. A failure is only logged: the repository entry
                                // is already gone and the list entry is still removed.
                                Directory.Delete(backup.Path, true);
                            }
                            catch (Exception e)
                            {
                                LogHelper.WriteLog("BackupFileListVM : Failed to delete the backup folder.", e);
                            }
                        }
                        BackupFileInfoList.Remove(backup);
                        // The selection falls to the first remaining backup, or to null when none
                        // remain, which turns IsEnableRestore off.
                        CurrentSelectBackupFile = BackupFileInfoList.FirstOrDefault();
                        IsHavedata = BackupFileInfoList.Count == 0 ? BackuFileListState.Nodata : BackuFileListState.Havedata;
                    }
                });
            }
        }
        public RelayCommand StartRestoreCommand
        {
            get
            {
                return new RelayCommand((object p) =>
                {
                    // Set before any check. Each exit below resets it.
                    CheckState = true;
                    string msg_text = string.Empty;
                    MessageBoxResult result = MessageBoxResult.Yes;

                    if (CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted == false)
                    {
                        GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.UserUnreg_R, Label = string.Empty });
                        FeaturesDlgVM dialog = new FeaturesDlgVM();
                        ReiBoot.Helper.GAHelper.SendFeaturesGA();
                        DialogManager.ShowDialog<FeaturesDialog>(dialog, false);
                        CheckState = false;
                        return;
                    }
                    // A failed device check ends the attempt here with only an analytics event.
                    if (BackUpRestoreCheckMgr.CheckDeviceState() == false)
                    {
                        GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.DevConnErr_R, Label = string.Empty });
                        CheckState = false;
                        return;
                    }


                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.UserReged_R, Label = string.Empty });
                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.DevReady_R, Label = string.Empty });


                    // The selected backup is parsed again before restoring. A backup that no
                    // longer parses is removed from the repository and from the list, and the
                    // corrupted-backup message is shown.
                    if(!_backupInfoAnalysiser.Parse(CurrentSelectBackupFile.Path))
                    {
                        if (BackupFileInfoList.Count > 0)
                        {                            
                            _backupFileRepository?.DeleteSingleBackup(item => item.Path == CurrentSelectBackupFile.Path);

                            BackupFileInfoList.Remove(CurrentSelectBackupFile);
                        }
                        msg_text = Components.LanSer.GetString("backup_data_is_corrupted_please_check_the");
                        CustomMessageDialog.ShowMessage<OkMessageDialog>(msg_text, MainAssemblyHelper.Instance.Title, system_icon: System.Windows.MessageBoxImage.Question, main_window: Application.Current.MainWindow);
                        // The state is recomputed after the removal, so removing the last backup
                        // switches the view to Nodata.
                        IsHavedata = BackupFileInfoList.Count() == 0 ? BackuFileListState.Nodata : BackuFileListState.Havedata;

                        CheckState = false;
                        return;

                    }

                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.BkupValid, Label = string.Empty });
                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.VersionMismatch, Label = string.Empty });

                    // A positive result from IntNumberVersion, comparing the backup's version with
                    // the connected device's OS version, stops the restore with a message that
                    // names the backup version.
                    if (BuildVersionHelper.IntNumberVersion(CurrentSelectBackupFile.Version, DeviceManager.Instance.CurrentDevice?.OSVersion) > 0)
                    {
                        var text_alert_main_msg = Components.LanSer.GetString("the_current_backup_cannot_be_restored_to");
                        var text_alert_extra_msg = string.Format(Components.LanSer.GetString("the_current_backup_can_only_be_restored"), CurrentSelectBackupFile?.Version);
                        CustomMessageDialog.ShowMessage<OkMessageDialog>(
                            $"{text_alert_main_msg}\n{text_alert_extra_msg}",
                            MainAssemblyHelper.Instance.Title,
                            system_icon: MessageBoxImage.Question,
                            main_window: Application.Current.MainWindow);
                        CheckState = false;
                        return;
                    }

                    // Only Yes or OK continue. Any other result resets CheckState and returns.
                    result = CustomMessageDialog.ShowMessage<RestoreCancelDialog>(Components.LanSer.GetString("restoring_may_overwrite_some_data_on_your"),
                    MainAssemblyHelper.Instance.Title,
                    MessageBoxImage.Question,
                    Application.Current.MainWindow);

                    switch (result)
                    {
                        case MessageBoxResult.Yes: case MessageBoxResult.OK:
                            // A result of 0 from the device-tracking check means tracking is
                            // already off, so the prompt is skipped.
                            if (DeviceManager.Ibk_verify_device_fmip(DeviceManager.Instance.CurrentDevice?.UUID) == 0)
                            {
                                Dictionary<string, string> results = new Dictionary<string, string>();
                                results.Add("Label0", "AlreadyClosed");
                                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.FMiPhoneOff, Labels = results });
                            }
                            else
                            {
                                Dictionary<string, string> results = new Dictionary<string, string>();
                                // The user is prompted again and again until device tracking
                                // reports as off. Closing the prompt leaves the loop, so the check
                                // is repeated only after its button.
                                while (DeviceManager.Ibk_verify_device_fmip(DeviceManager.Instance.CurrentDevice?.UUID) != 0)
                                {
                                    //"开始备份以前，请在您的设备上关闭"查找我的iPhone"。"
                                    string msg1 = Components.LanSer.GetString("before_starting_the_backup_please_turn_off");

                                    //"请进入：“设置”---点击您的姓名---查找我的iPhone---轻触，进行关闭。"
                                    string msg2 = Components.LanSer.GetString("go_to_settings_your_name_find_my_tap_find");
                                    if (CustomMessageDialog.ShowMessage<FindimyfoneMessageDialog>($"{msg1}\n{msg2}",
                                                   MainAssemblyHelper.Instance.Title,
                                                   MessageBoxImage.Question,
                                                   Application.Current.MainWindow) ==
                                                  MessageBoxResult.None)
                                    {
                                        CheckState = false;
                                        return;
                                    }
                                }

                                // Reached only after the loop has seen tracking reported as off.
                                results.Add("Label0", "RecheckPassed");
                                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.FMiPhoneOff, Labels = results });
                            }

                            // The chosen backup and the device UUID are copied into the
                            // BackupRestoreMgr singleton before the task starts. The task reads
                            // BackupFile, IsEncryption and Password back from it, not from the
                            // selection.
                            BackupRestoreMgr.Instance.BackupFile = CurrentSelectBackupFile.Path;
                            BackupRestoreMgr.Instance.CurrentUuid = DeviceManager.Instance.CurrentDevice?.UUID;
                            BackupRestoreMgr.Instance.Password = CurrentSelectBackupFile.Password;
                            BackupRestoreMgr.Instance.BackupFileSize = CurrentSelectBackupFile.Size;
                            BackupRestoreMgr.Instance.BackupFileUuid = CurrentSelectBackupFile.Uuid;
                            BackupRestoreMgr.Instance.IsEncryption = CurrentSelectBackupFile.IsEncrypted;

                            // The password check runs off the UI thread. Navigation and dialogs
                            // are sent back through Execute.OnUIThread.
                            Task.Run(() =>
                          {
                              var backupPath = BackupRestoreMgr.Instance.BackupFile;

                              // Unencrypted backups go straight to the progress page.
                              if (!BackupRestoreMgr.Instance.IsEncryption)
                              {
                                  Dictionary<string, string> results = new Dictionary<string, string>();
                                  results.Add("Label0", "BkupUnencrypted");
                                  GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.BkupUnlocked, Labels = results });
                                  GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.DataRestore, Label = string.Empty });

                                  CheckState = false;
                                  AppService.Core.Execute.OnUIThread(() => AppService.VVM.NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/BackuporRestoreProcessView.xaml"));
                              }
                              else
                              {
                                  // A return of 1 means the stored password opens the backup.
                                  // Imported entries start with an empty password, so that is what
                                  // is tried first.
                                  if (DeviceManager.Ibk_verify_backup_file_password(BackupRestoreMgr.Instance.BackupFile, string.Empty, BackupRestoreMgr.Instance.Password) != 1)
                                  {
                                      // Otherwise the user must enter a password, and only a
                                      // successful decryption in the dialog continues to the
                                      // progress page.
                                      using (PasswordDlgVM vm = new PasswordDlgVM())
                                      {
                                          AppService.Core.Execute.OnUIThread(() =>
                                          {
                                              DialogManager.ShowDialog<PasswordDialog>(vm, false);
                                              if (!vm.IsDecrySuccess)
                                              {
                                                  CheckState = false;
                                                  return;
                                              }

                                              var gaLabels = new Dictionary<string, string>();
                                              gaLabels.Add("Label0", "BkupPwdUnlock");
                                              GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.BkupUnlocked, Labels = gaLabels });
                                              GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.DataRestore, Label = string.Empty });

                                              CheckState = false;
                                              AppService.VVM.NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/BackuporRestoreProcessView.xaml");
                                          });
                                      }
                                  }
                                  else
                                  {

                                      Dictionary<string, string> results = new Dictionary<string, string>();
                                      results.Add("Label0", "DefPwdUnlock");
                                      GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.BkupUnlocked, Labels = results });
                                      GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.DataRestore, Label = string.Empty });

                                      CheckState = false;
                                      AppService.Core.Execute.OnUIThread(() => AppService.VVM.NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/BackuporRestoreProcessView.xaml"));
                                  }
                              }

                          });

                            // The command returns here while the task is still running. CheckState
                            // stays true until the task resets it.
                            break;
                        default:
                            CheckState = false;
                            return;
                    }


                });
            }

        }
        /// <summary>
        /// Back navigation is always allowed from this page.
        /// </summary>
        public bool CanNavigationBack()
        {
            return true;
        }
        string INavigationBack.BackTarget
        {
            get
            {
                return @"/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml";
            }
        }
    }
}
