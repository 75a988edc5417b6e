/*
 * Drives the page that runs a device backup or restore and shows its progress and outcome.
 * Activation reads the chosen mode, resets the shown figures, creates the service, subscribes to
 * its start, progress and finish events and starts it; deactivation detaches those handlers and
 * calls ResetData on the shared manager. On finish it either records the new backup and switches
 * to a success state, or maps the error code to a message and navigates away. The stop command,
 * closing the window and unplugging the device each stop the run and set the stop flag.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using ReiBoot.BackupAndRestore.Implementation;
using ReiBoot.BackupAndRestore.Message;
using ReiBoot.Controls;
using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Manager;
using ReiBoot.Models;
using TS.Common;
using TS.Common.Helper;
using TS.Common.iOSUtil;
using TS.UI.Controls;
using TS.UI.Presentations;
namespace ReiBoot.ViewModels.BackupRestore
{
    class BackuporRestoreProcessVM : ViewModelBase, INavigationBack
    {
        /// <summary>
        /// Stamped when the service reports the start; the finish handler subtracts it from the
        /// current time to get the duration sent in the completion analytics message.
        /// </summary>
        DateTime _startBackupResetTime;
        /// <summary>
        /// Set once the run is stopped by the user or by a disconnect; while the state is still in
        /// progress, CanNavigationBack allows leaving only when this is true. OnActivate clears it
        /// for each new run.
        /// </summary>
        bool _isStop = false;
        private BackupInfoHelper _backupInfoAnalysiser = new BackupInfoHelper();
        /// <summary>
        /// Receives an entry for each successful backup whose info can be parsed; the entry is
        /// added from a background task after its folder size is measured.
        /// </summary>
        private BackupFileRepository _backupFileRepository = new BackupFileRepository("TS_backups.json");
        ILanguageService _lanSer = IoC.Get<ILanguageService>();
        /// <summary>
        /// Built anew in each OnActivate for the current mode; it stays null until the first
        /// activation, which OnDeactivate checks for.
        /// </summary>
        private IBackupRestoreService _backupRestoreService;
        /// <summary>
        /// Bound state that the progress-page template selector maps to a template, so setting it
        /// switches the visible layout.
        /// </summary>
        protected BackupAndRestoreState _currentBackupAndRestoreState;
        protected string _currentFileSize;
        protected long _totalSize;
        protected double _progress;
        protected bool _isBackup = true;
        protected string _connectDeviceTitle = string.Empty;
        protected string _restoreconnectDeviceTitle = string.Empty;

        public BackupAndRestoreState CurrentBackupAndRestoreState
        {
            get { return _currentBackupAndRestoreState; }
            set { this._currentBackupAndRestoreState = value; this.RaisePropertyChanged("CurrentBackupAndRestoreState"); }
        }
        public string CurrentFileSize
        {
            get { return _currentFileSize; }
            set { this._currentFileSize = value; this.RaisePropertyChanged("CurrentFileSize"); }
        }
        public long TotalSize
        {
            get { return _totalSize; }
            set { this._totalSize = value; this.RaisePropertyChanged("TotalSize"); }
        }
        public double Progress
        {
            get { return _progress; }
            set { this._progress = value; this.RaisePropertyChanged("Progress"); }
        }
        public bool IsBackup
        {
            get { return _isBackup; }
            set { this._isBackup = value; this.RaisePropertyChanged("IsBackup"); }
        }

        public string ConnectDeviceTitle
        {
            get { return _connectDeviceTitle; }
            set { this._connectDeviceTitle = value; this.RaisePropertyChanged("ConnectDeviceTitle"); }
        }
        public string RestoreconnectDeviceTitle
        {
            get { return _restoreconnectDeviceTitle; }
            set { this._restoreconnectDeviceTitle = value; this.RaisePropertyChanged("RestoreconnectDeviceTitle"); }
        }

        public override void OnActivate()
        {
            var mwvm = Application.Current.MainWindow.DataContext as MainWindowVM;
            if (mwvm != null)
            {
                mwvm.BackBtnEnable = false;
            }

            _isStop = false;
            Progress = 0;
            TotalSize = ReiBoot.Manager.DeviceManager.Instance.CurrentDevice.ExpectedBackupSize;
            CurrentFileSize = "0 Byte";
            // The mode chosen on the function selection page decides whether this run backs up or
            // restores; any value other than Backup means restore.
            IsBackup = ProductFunctionHelper.CurFunctionType == Enum.ProductFunction.Backup ? true : false;
            // The manager keeps the device UUID; on a successful backup it is combined with the
            // backup folder to locate the new backup.
            BackupRestoreMgr.Instance.CurrentUuid = DeviceManager.Instance.CurrentDevice?.UUID;
            // Starting in the in-progress state shows the progress template and makes OnClosing
            // ask for confirmation.
            CurrentBackupAndRestoreState = BackupAndRestoreState.BackupAndRestoreIng;

            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
            _lanSer.LanguageChangedEvent += OnLanguageChanged;

            // A fresh service is built per activation, and its handlers are attached before
            // StartBackupOrRestore so that events it raises reach this view model.
            _backupRestoreService = new BackuporRestoreImpl(IsBackup);
            _backupRestoreService.BackupRestoreStaredEvent += BackupRestoreStared;
            _backupRestoreService.BackupRestoreProgressEvent += BackupRestoreProgress;
            _backupRestoreService.BackupRestoreFinishedEvent += BackupRestoreFinished;
            _backupRestoreService.StartBackupOrRestore();
        }
        private void OnLanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            UpdateConnectDeviceTitle();
        }
        /// <summary>
        /// Undoes OnActivate: detaches every handler attached there, so repeated activations do not
        /// stack handlers on the device and language events, then re-enables the main window's back
        /// button.
        /// </summary>
        public override void OnDeactivate()
        {
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
            _lanSer.LanguageChangedEvent -= OnLanguageChanged;
            if (_backupRestoreService != null)
            {
                _backupRestoreService.BackupRestoreStaredEvent -= BackupRestoreStared;
                _backupRestoreService.BackupRestoreProgressEvent -= BackupRestoreProgress;
                _backupRestoreService.BackupRestoreFinishedEvent -= BackupRestoreFinished;
            }
            BackupRestoreMgr.Instance.ResetData();

            var mwvm = Application.Current.MainWindow.DataContext as MainWindowVM;
            if (mwvm != null)
            {
                mwvm.BackBtnEnable = true;
            }
        }

        #region INavigationBack
        public override void OnClosing(ref bool isCancel)
        {
            // Only a run in progress needs confirmation; otherwise isCancel is left as the caller
            // passed it.
            if (CurrentBackupAndRestoreState == BackupAndRestoreState.BackupAndRestoreIng)
            {
                // In backup mode the prompt is a single line; in restore mode the ternary's else
                // branch joins two lines with a newline.
                TS.UI.Controls.MessageBoxResult messageBoxResult = CustomMessageDialog.ShowMessage<Controls.CloseCancelDialog>(
                                        string.Format("{0}", IsBackup
                                         ? Components.LanSer.GetString("this_operation_will_abort_the_current_backup")
                                         : Components.LanSer.GetString("this_operation_will_abort_the_current")
                                         + "\n" + Components.LanSer.GetString("performing_the_restore_again_will_restart"))
                                         , MainAssemblyHelper.Instance.Title, MessageBoxImage.Question, Application.Current.MainWindow
                                         );
                // None keeps the window open; Yes stops the service, marks the run stopped and
                // lets the close go on; any other answer keeps the window open too.
                if (messageBoxResult == TS.UI.Controls.MessageBoxResult.None)
                {
                    isCancel = true;
                    return;
                }
                else if (messageBoxResult == TS.UI.Controls.MessageBoxResult.Yes)
                {
                    if (_backupRestoreService != null)
                    {
                        _backupRestoreService.StopBackupOrRestore();
                    }
                    isCancel = false;
                    _isStop = true;
                    return;
                }
                else
                {
                    isCancel = true;
                    return;
                }
            }
        }
        #endregion

        protected void UpdateConnectDeviceTitle()
        {
            // Backup titles take only the device name; the restore format is filled with two
            // arguments, the restored size in GB and then the device name.
            string format = IsBackup
            ? Components.LanSer.GetString("the_data_backup_for_0_is_complete")
            : Components.LanSer.GetString("32gb_of_data_has_been_fully_restored");

            var devName = DeviceManager.Instance.CurrentDevice.DeviceName;

            // The bound title is set through Execute.OnUIThread, as the finish handler that calls
            // this also marshals its other UI work.
            Execute.OnUIThread(() =>
            {
                ConnectDeviceTitle = IsBackup
                    ? string.Format(format, devName)
                    : string.Format(format, GetBackupSizeGB(BackupRestoreMgr.Instance.BackupFileSize), devName);
            });
        }
        /// <summary>
        /// On success it re-enables the back button, reports duration and size, records the new
        /// backup in backup mode, refreshes the title and switches to a success state. On failure
        /// it explains the error on the UI thread, sends an analytics event and navigates away
        /// unless the code is -1.
        /// </summary>
        void BackupRestoreFinished(object sender, BackuporRestoreFinishedEventArgs args)
        {
            LogHelper.WriteLog("BackupRestore Finished");

            if (args.IsSuccess)
            {
                Execute.OnUIThread(() =>
                {
                    var mwvm = Application.Current.MainWindow.DataContext as MainWindowVM;
                    if (mwvm != null)
                    {
                        mwvm.BackBtnEnable = true;
                    }
                });

                // Formatted below with the TimeSpan's default text plus an s suffix, so exactly 90
                // seconds becomes 00:01:30s.
                var duration = DateTime.Now.Subtract(_startBackupResetTime);

                if (IsBackup)
                {
                    // The new backup is looked for in a folder named by the device UUID under the
                    // backup folder; if its info can't be parsed no record is added, but the page
                    // still reports success.
                    string path = System.IO.Path.Combine(ReiBoot.Manager.BackupRestoreMgr.Instance.BackupFile, BackupRestoreMgr.Instance.CurrentUuid);
                    if (_backupInfoAnalysiser.Parse(path))
                    {
                        BackupFileInfo bfi = new BackupFileInfo();
                        string product = this._backupInfoAnalysiser.GetProductType();
                        product = iOSDeviceNameHelper.GetDeviceName(product);
                        bfi.Model = String.Format("{0} (iOS {1})", product, _backupInfoAnalysiser.GetProductVersion());
                        bfi.Name = _backupInfoAnalysiser.GetName();
                        bfi.Date = TimeHelper.ToStr(_backupInfoAnalysiser.GetDate());
                        bfi.Version = _backupInfoAnalysiser.GetProductVersion();
                        bfi.Path = path;
                        bfi.IsCustomized = true;
                        // Size starts at 0 and is filled in on the background task below before
                        // the record is stored.
                        bfi.IsGetSize = false;
                        bfi.Size = 0;
                        bfi.IsEncrypted = _backupInfoAnalysiser.IsEncrypted();
                        bfi.Uuid = _backupInfoAnalysiser.GetUuid();
                        bfi.Password = BackupRestoreMgr.Instance.Password;
                        // Measuring the folder runs on a background task; the record is added to
                        // the repository only after its size is set and the analytics message is
                        // sent.
                        Task.Run(
                            () =>
                            {
                                bfi.Size = (ulong)DiskHelper.GetFolderSize(bfi.Path);
                                // Size is reported in MB with 1024-based steps, so 1,073,741,824
                                // bytes gives 1024MB.
                                ReiBoot.Helper.GA.GetInstance().SendMessageToGA(new GAMessageEx()
                                {
                                    EnumAction = GAAction.BkupDone,
                                    Labels = new Dictionary<string, string>
                                    {
                                        { "Label0", String.Format("{0}s", duration)},
                                        { "Label1", String.Format("{0}MB", bfi.Size/1024.0/1024.0)},
                                        { "Label2", DeviceManager.Instance.CurrentDevice?.OSVersion ?? string.Empty},
                                        { "Label3", DeviceManager.Instance.CurrentDevice?.DeviceType ?? string.Empty},
                                    }
                                });
                                _backupFileRepository.AddBackup(bfi);
                            });
                    }
                }
                else
                {
                    // Restore reports the size of the backup that was restored, converted to MB
                    // the same way.
                    ReiBoot.Helper.GA.GetInstance().SendMessageToGA(new GAMessageEx()
                    {
                        EnumAction = GAAction.RestoreDone,
                        Labels = new Dictionary<string, string>
                            {
                                    { "Label0", String.Format("{0}s", duration)},
                                    { "Label1", String.Format("{0}MB", ReiBoot.Manager.BackupRestoreMgr.Instance.BackupFileSize/1024.0/1024.0)},
                                    { "Label2", DeviceManager.Instance.CurrentDevice?.OSVersion ?? string.Empty},
                                    { "Label3", DeviceManager.Instance.CurrentDevice?.DeviceType ?? string.Empty},
                            }
                    });
                }
                // Refreshes the completion title, then switches to the success state for the
                // current mode, which changes the shown template.
                UpdateConnectDeviceTitle();

                CurrentBackupAndRestoreState =
                            IsBackup
                            ? BackupAndRestoreState.BackupSuccess
                            : BackupAndRestoreState.RestoreSuccess;
            }
            else
            {
                Dictionary<string, string> gaLabels = new Dictionary<string, string>();
                Execute.OnUIThread(() =>
                {
                    var label = string.Empty;
                    ReiBoot.Helper.LogHelper.WriteLog($"BackupRestore ErrorCode:{args.ErrorCode}");
                    // Each known code gets an analytics label and most also show an explanatory
                    // dialog; -1 and 107 show none. Codes 111, 1203, 112 and 113 always use
                    // restore labels, and any other code shows a generic failure message
                    // containing the code.
                    switch (args.ErrorCode)
                    {
                        case -1:
                            label = IsBackup ? "UserClosed" : "UserClosed_R";
                            break;
                        case 107: //0x6B
                            label = IsBackup ? "DevDisconnect" : "DevDisconnect_R";
                            break;
                        case 111:
                        case 1203:
                            label = "BkupNotFound_R";
                            CustomMessageDialog.ShowMessage<NoPermissionsMessageDialog>(Components.LanSer.GetString("the_selected_backup_data_could_not_be"),
                                MainAssemblyHelper.Instance.Title,
                                MessageBoxImage.Asterisk, Application.Current.MainWindow);
                            break;
                        case 112:
                        case 113:
                            label = "BkupInvalid_R ";
                            CustomMessageDialog.ShowMessage<NoPermissionsMessageDialog>(Components.LanSer.GetString("the_current_backup_is_invalid_please_check"),
                               MainAssemblyHelper.Instance.Title,
                               MessageBoxImage.Asterisk, Application.Current.MainWindow);
                            break;
                        case -4:
                            var corruptedMessage = Components.LanSer.GetString("backup_data_is_corrupted_please_check_the");
                            label = "PathError";
                            CustomMessageDialog.ShowMessage<NoPermissionsMessageDialog>(corruptedMessage,
                                MainAssemblyHelper.Instance.Title,
                                MessageBoxImage.Asterisk, Application.Current.MainWindow);
                            break;
                        case -105:
                            label = "LowDiskSpace";
                            // The drive named in the message is the root of the backup folder
                            // path.
                            var title = string.Format(Components.LanSer.GetString("drive_0_has_insufficient_space"), DiskHelper.GetPathRoot(BackupRestoreMgr.Instance.BackupFile, false));
                            // ExpectedBackupSize is in bytes; the message gives it in GB.
                            var msg = string.Format(Components.LanSer.GetString("the_current_device_backup_requires_0_gb_of"), GetBackupSizeGB(DeviceManager.Instance.CurrentDevice.ExpectedBackupSize));
                            CustomMessageDialog.ShowMessage<NoPermissionsMessageDialog>(title + "\n" + msg,
                                MainAssemblyHelper.Instance.Title,
                                MessageBoxImage.Asterisk, Application.Current.MainWindow);
                            break;
                        default:
                            label = string.Format("{0}", args.ErrorCode);
                            CustomMessageDialog.ShowMessage<NoPermissionsMessageDialog>(IsBackup ?
                                string.Format(Components.LanSer.GetString("backup_failed_please_try_again0"), args.ErrorCode) :
                                string.Format(Components.LanSer.GetString("data_restoration_failed_please_retry_0"), args.ErrorCode),
                                MainAssemblyHelper.Instance.Title,
                                MessageBoxImage.Asterisk, Application.Current.MainWindow);
                            break;
                    }

                    gaLabels.Add("Lable0", label);
                    gaLabels.Add("Label2", DeviceManager.Instance.CurrentDevice?.OSVersion ?? string.Empty);
                    gaLabels.Add("Label3", DeviceManager.Instance.CurrentDevice?.DeviceType ?? string.Empty);
                    ReiBoot.Helper.GA.GetInstance().SendMessageToGA(new GAMessageEx()
                    {
                        EnumAction = IsBackup ? GAAction.BkupFail : GAAction.RestoreFail,
                        Labels = gaLabels
                    });
                    // For code -1 only the analytics message is sent; every other code goes on to
                    // the navigation below.
                    if (args.ErrorCode == -1)
                        return;
                    // Backup failures return to the connect page while a device is still attached
                    // and to function selection otherwise; restore failures go back to the backup
                    // file list.
                    if (IsBackup)
                    {
                        if (DeviceManager.CheckHasDeviceConnected())
                        {
                            NavigationHelper.BrowseBack("/ReiBoot;component/View/BackupRestore/BackupConnectView.xaml");
                        }
                        else
                        {
                            NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml");
                        }
                    }
                    else
                    {
                        NavigationHelper.BrowseBack("/ReiBoot;component/View/BackupRestore/BackupFileListView.xaml");
                    }
                });
            }
        }
        /// <summary>
        /// True for any finite value; NaN and both infinities are rejected.
        /// </summary>
        bool IsValidDouble(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value) && !double.IsNegativeInfinity(value);
        }
        /// <summary>
        /// Converts bytes to GB with 1024-based steps, rounded to two decimals: 1,610,612,736 bytes
        /// gives 1.5 and 5,000,000,000 gives 4.66. Non-finite or negative input gives 0, and input
        /// above the fixed threshold returns double.MaxValue without dividing.
        /// </summary>
        private double GetBackupSizeGB(double fileSizeBytes)
        {
            if (!IsValidDouble(fileSizeBytes))
                return 0;
            if (fileSizeBytes > 1.6740647755086697E+299)
                return double.MaxValue;

            var gb = fileSizeBytes / 1024.0 / 1024.0 / 1024.0;
            return gb < 0 ? 0 : Math.Round(gb, 2);
        }
        /// <summary>
        /// In a self-encryption run, a total that rounds to 100 is held at 99 while the backup
        /// password is turned off on the device in a background task, and after a three-second wait
        /// on the UI thread a dialog asks for the screen lock password; every other event shows the
        /// reported total directly.
        /// </summary>
        void BackupRestoreProgress(object sender, BackuporRestoreProgressEventArgs args)
        {
            // Rounding to two decimals means 99.996 already counts as 100 and takes this branch,
            // while 99.994 does not.
            if (Math.Round(args.ProgressTotal, 2) == 100 && BackupRestoreMgr.Instance.IsSelfEncryption)
            {
                Progress = 99;
                Task.Run(
                    () =>
                    {
                        //Disabling Backup Password...
                        DeviceManager.Ibk_disable_backup_pw(DeviceManager.Instance.CurrentDevice?.UUID, "1");
                    });
                Execute.OnUIThread(() =>
                {
                    Thread.Sleep(3000);
                    var title = Components.LanSer.GetString("enter_the_devices_screen_lock_password_on");
                    var msg = Components.LanSer.GetString("default_password_1");
                    CustomMessageDialog.ShowMessage<NoPermissionsMessageDialog>(title + "\n" + msg,
                                MainAssemblyHelper.Instance.Title,
                                MessageBoxImage.Asterisk, Application.Current.MainWindow);
                });
            }
            else
            {
                Progress = args.ProgressTotal;
            }
            LogHelper.WriteLog(string.Format("Progress:{0}", Progress));
            // The size text comes from the backup or the restore field of the event, matching the
            // mode.
            CurrentFileSize = this.IsBackup ? args.BackupAdditionalData : args.RestoreAdditionalData;

        }
        /// <summary>
        /// Records when the run starts so the finish handler can compute its duration.
        /// </summary>
        void BackupRestoreStared(object sender, EventArgs args)
        {
            _startBackupResetTime = DateTime.Now;
            LogHelper.WriteLog("BackupRestore start");
        }
        /// <summary>
        /// Each read of a command property builds a new RelayCommand; none of them keeps state of
        /// its own.
        /// </summary>
        public RelayCommand GotoBackuplistPage
        {
            get
            {
                return new RelayCommand(
                    (p) =>
                    {
                        NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/BackupFileListView.xaml");
                    });
            }
        }
        /// <summary>
        /// Asks with the same text as OnClosing. On Yes it sets the stop flag so CanNavigationBack
        /// lets the page go, stops the service and leaves: restore to the file list, backup to the
        /// connect page if a device is attached or function selection if not. None or any other
        /// answer does nothing.
        /// </summary>
        public RelayCommand StopCommand
        {
            get
            {
                return new RelayCommand(
                    (p) =>
                    {
                        TS.UI.Controls.MessageBoxResult messageBoxResult = CustomMessageDialog.ShowMessage<Controls.YesOKDialog>(
                                        string.Format("{0}", IsBackup
                                         ? Components.LanSer.GetString("this_operation_will_abort_the_current_backup")
                                         : Components.LanSer.GetString("this_operation_will_abort_the_current") + "\n" + Components.LanSer.GetString("performing_the_restore_again_will_restart"))
                                         , MainAssemblyHelper.Instance.Title, MessageBoxImage.Question, Application.Current.MainWindow);
                        if (messageBoxResult == TS.UI.Controls.MessageBoxResult.None)
                        {
                            return;
                        }
                        else if (messageBoxResult == TS.UI.Controls.MessageBoxResult.Yes)
                        {
                            _isStop = true;

                            _backupRestoreService.StopBackupOrRestore();
                            if (!IsBackup)
                            {
                                NavigationHelper.BrowseBack("/ReiBoot;component/View/BackupRestore/BackupFileListView.xaml");
                                return;
                            }
                            if (DeviceManager.CheckHasDeviceConnected())
                            {
                                NavigationHelper.BrowseBack("/ReiBoot;component/View/BackupRestore/BackupConnectView.xaml");
                            }
                            else
                            {
                                NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml");
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Leaves a finished page the same way a stopped backup does: connect page while a device
        /// is attached, function selection otherwise.
        /// </summary>
        public RelayCommand GotoOk
        {
            get
            {
                return new RelayCommand(
                    (p) =>
                    {
                        if (DeviceManager.CheckHasDeviceConnected())
                        {
                            NavigationHelper.BrowseBack("/ReiBoot;component/View/BackupRestore/BackupConnectView.xaml");
                        }
                        else
                        {
                            NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml");
                        }
                    });
            }
        }

        public RelayCommand GotoBack
        {
            get
            {
                return new RelayCommand(
                   (p) =>
                   {
                       NavigationHelper.BrowseBack("/ReiBoot;component/View/BackupRestore/BackupFileListView.xaml");
                   });
            }
        }


        /// <summary>
        /// Acts only when no device remains connected and a run is in progress. The service is
        /// stopped at once on the event's thread, while the flag, message and navigation are queued
        /// to the UI thread; backup goes to function selection rather than the connect page, since
        /// no device is attached.
        /// </summary>
        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            if (!DeviceManager.CheckHasDeviceConnected() && CurrentBackupAndRestoreState == BackupAndRestoreState.BackupAndRestoreIng)
            {
                _backupRestoreService.StopBackupOrRestore();

                Execute.UIThreadBeginInvoke(
                    () =>
                    {
                        _isStop = true;
                        var title = Components.LanSer.GetString("device_disconnection_detected");
                        var msg = Components.LanSer.GetString("please_reconnect_the_device_before");
                        CustomMessageDialog.ShowMessage<OkMessageDialog>(title + "\n" + msg,
                                                MainAssemblyHelper.Instance.Title,
                                                MessageBoxImage.Asterisk, Application.Current.MainWindow);

                        if (!IsBackup)
                        {
                            NavigationHelper.BrowseBack("/ReiBoot;component/View/BackupRestore/BackupFileListView.xaml");
                            return;
                        }
                        NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml");

                    });
            }
        }

        #region 接口实现
        /// <summary>
        /// Back navigation is refused only while a run is in progress and has not been stopped.
        /// </summary>
        public bool CanNavigationBack()
        {
            return CurrentBackupAndRestoreState != BackupAndRestoreState.BackupAndRestoreIng || _isStop;
        }

        /// <summary>
        /// Gives the same destinations as the failure and stop paths: for backup, the connect page
        /// or function selection depending on whether a device is attached; for restore, the backup
        /// file list.
        /// </summary>
        string INavigationBack.BackTarget
        {
            get
            {
                var backTarget = string.Empty;
                if (IsBackup)
                {
                    backTarget = DeviceManager.CheckHasDeviceConnected() ?
                        "/ReiBoot;component/View/BackupRestore/BackupConnectView.xaml" :
                        "/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml";
                }
                else
                {
                    backTarget = "/ReiBoot;component/View/BackupRestore/BackupFileListView.xaml";
                }
                return backTarget;
            }
        }

        #endregion
    }
}
