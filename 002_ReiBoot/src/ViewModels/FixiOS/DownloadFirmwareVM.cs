/*
 * Drives the firmware download page. On activation it resets the displayed counters and starts a
 * download on a background task. Until deactivation it also watches network availability, device
 * mode and drive removal, and deactivation undoes those subscriptions. StartDownload prepares the
 * save folder, reuses an existing file of the expected length or checks free space, then creates a
 * DownloadManager whose started, progress, completed and cancelled events feed the bound
 * properties. Its early exits call the completion handler directly, so they reach the same
 * analytics and navigation code as a finished download. Cancellation and drive removal both return
 * through NavigaBack, which picks the page from the current product function.
 */
using AppService;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using ReiBoot.Controls;
using ReiBoot.Enum;
using ReiBoot.Helper;
using Network = ReiBoot.Helper.Network;
using ReiBoot.Manager;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TS.Common.Helper;
using TS.Downloader;
using TS.UI.Presentations;
using TS.UI.Controls;
using System.Threading;
using ReiBoot.Helper.Network;
using ReiBoot.Message;
using ReiBoot.View.ProblemGuide;
using ReiBoot.View.Downgrade;
using ReiBoot.View.PreventDataRecovery;

namespace ReiBoot.ViewModels.FixiOS
{
    /// <summary>
    /// Holds the state bound by the download view. Each setter raises a change notification by a
    /// literal name, so that string must match the property name for bindings to update.
    /// </summary>
    class DownloadFirmwareVM : ViewModelBase
    {
        /// <summary>
        /// Shown by default; UpdateFirmwaresVersionState recomputes it on every activation.
        /// </summary>
        protected bool _isShowFirmwaresVersion = true;
        public bool IsShowFirmwaresVersion
        {
            get { return _isShowFirmwaresVersion; }
            set
            {
                _isShowFirmwaresVersion = value;
                RaisePropertyChanged("IsShowFirmwaresVersion");
            }
        }
        protected string _firmwareVersion = string.Empty;
        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
            set
            {
                _firmwareVersion = value;
                RaisePropertyChanged("FirmwareVersion");
            }

        }
        protected String _deviceType = string.Empty;
        public string DeviceType
        {
            get { return _deviceType; }
            set
            {
                _deviceType = value;
                RaisePropertyChanged("DeviceType");
            }
        }

        /// <summary>
        /// Set from the manager's speed truncated to a whole number, and used as the divisor in the
        /// remaining-time estimate after the same bytes-to-megabytes conversion as the remaining
        /// size.
        /// </summary>
        protected long _speed;
        public long Speed
        {
            get { return _speed; }
            set
            {
                _speed = value;
                RaisePropertyChanged("Speed");
            }
        }

        protected long _totalSize;
        public long TotalSize
        {
            get { return _totalSize; }
            set
            {
                _totalSize = value; RaisePropertyChanged("TotalSize");
            }
        }

        /// <summary>
        /// Remaining-time text. It starts at "10min" and goes back to that value whenever computing
        /// the estimate throws.
        /// </summary>
        protected String _remainder = "10min";
        public String Remainder
        {
            get { return _remainder; }
            set
            {
                _remainder = value;

                RaisePropertyChanged("Remainder");
            }

        }

        protected long _currentFileSize;
        public long CurrentFileSize
        {
            get { return _currentFileSize; }
            set
            {
                _currentFileSize = value;

                RaisePropertyChanged("CurrentFileSize");
            }
        }

        protected double _progress;
        public double Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                RaisePropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Set to true when the manager reports a start, and to false on completion or
        /// cancellation.
        /// </summary>
        protected bool _isDownloading = true;
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set
            {
                _isDownloading = value;
                RaisePropertyChanged("IsDownloading");
            }
        }

        /// <summary>
        /// Each read builds a new command. Executing it opens the download URL through
        /// WebSiteHelper and sends two analytics events. The second is tagged BrowserDownload and
        /// carries the function type and the target firmware version, or an empty string when there
        /// is none.
        /// </summary>
        public RelayCommand CopyToDownloadCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    WebSiteHelper.OpenWebSite(DownloadParamesMgr.Instance.DownloadUrl);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_CopyTheFirmware002, Label = string.Empty });
                    var data = new Dictionary<string, string>();
                    data.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
                    data.Add("Label2", "BrowserDownload");
                    data.Add("Label5", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version ?? "");
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Begin_Download, Labels = data });
                }, null);
            }
        }

        /// <summary>
        /// Kept so that a later network or device event can close the dialog it opened; each of the
        /// two handlers also checks the other's dialog.
        /// </summary>
        private Controls.OkMessageDialog _disconnectDialog;
        private Controls.OkMessageDialog _networkBrokenDialog;
        /// <summary>
        /// The running download; replaced only through UpdateDownloadObj, which moves the event
        /// subscriptions with it.
        /// </summary>
        private DownloadManager _downloadMgr;

        /// <summary>
        /// Created when the download starts and cleared on completion. The analytics code reads
        /// null as "no measured duration" and reports "Null" or "NULL" instead of minutes.
        /// </summary>
        private Stopwatch _stopwatch;

        /// <summary>
        /// Reports the suspension before StopDownload asks for confirmation, so the event is sent
        /// even when the user then declines.
        /// </summary>
        public RelayCommand StopDownloadCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    var data = new Dictionary<string, string>();
                    data.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
                    // Integer division yields whole minutes: 150000 ms becomes 150 s, then 2.
                    data.Add("Label3", _stopwatch != null ? (_stopwatch.ElapsedMilliseconds / 1000 / 60).ToString() : "Null");
                    data.Add("Label4", "StopDownloading");
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Suspend_Download, Labels = data });
                    StopDownload();
                }, null);
            }
        }

        /// <summary>
        /// Unsubscribes from the previous manager first, so its later events no longer reach this
        /// view model and no manager's events are handled twice. The argument is dereferenced at
        /// once, so it must not be null.
        /// </summary>
        public void UpdateDownloadObj(DownloadManager downloadMgr)
        {
            if (_downloadMgr != null)
            {
                _downloadMgr.DownloadStaredEvent -= OnDownloadStartedEventHandle;
                _downloadMgr.DownloadProgressEvent -= OnDownloadProgressChangedEventHandle;
                _downloadMgr.DownloadCompletedEvent -= OnDownloadCompletedEventHandle;
                _downloadMgr.DownloadCancelledEvent -= OnDownloadCancelledEventHandle;
            }

            _downloadMgr = downloadMgr;
            _downloadMgr.DownloadStaredEvent += OnDownloadStartedEventHandle;
            _downloadMgr.DownloadProgressEvent += OnDownloadProgressChangedEventHandle;
            _downloadMgr.DownloadCompletedEvent += OnDownloadCompletedEventHandle;
            _downloadMgr.DownloadCancelledEvent += OnDownloadCancelledEventHandle;
        }

       /// <summary>
       /// Created together with the view model, so activation and deactivation only attach and
       /// detach the DeviceRemoved handler.
       /// </summary>
       private DriveDetector _driveDetector = new DriveDetector();

        public override void OnActivate()
        {
            LogHelper.WriteLog("DownloadFirmwareVM OnActivate");

            // Each subscription here is paired with a removal in OnDeactivate; activating twice
            // without a deactivation in between would deliver every event twice.
            Network.NetworkStatus.AvailabilityChanged += NetworkStatus_AvailabilityChanged;
            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;

            FirmwareVersion = ParamesMgr.CurParames.FirmwareVersion;
            DeviceType = ParamesMgr.CurParames.DeviceType;
            // Resets the counters so values from a previous run do not show before the first
            // progress event arrives.
            TotalSize = 0;
            CurrentFileSize = 0;
            Progress = 0;
            Speed = 0;

            // Disables back navigation while this page is active; OnDeactivate re-enables it.
            var mainWindowVM = Application.Current.MainWindow.DataContext as MainWindowVM;
            if (mainWindowVM != null)
            {
                mainWindowVM.BackBtnEnable = false;
            }

            if (_driveDetector!=null)
            {
                _driveDetector.DeviceRemoved += OnDriveRemoved;
            }

            // Runs on a thread-pool task, so folder creation, file checks and early completion
            // calls happen off the UI thread. The completion handlers therefore wait for View
            // before they navigate.
            Task.Factory.StartNew(() =>
            {
                StartDownload();
            });
            UpdateFirmwaresVersionState();

            base.OnActivate();
        }

        /// <summary>
        /// Undoes every subscription made in OnActivate and stops any running download. The
        /// handlers are detached before StopDownload is called, so a cancellation from that call no
        /// longer reaches OnDownloadCancelledEventHandle.
        /// </summary>
        public override void OnDeactivate()
        {
            Network.NetworkStatus.AvailabilityChanged -= NetworkStatus_AvailabilityChanged;
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;

            var mainWindowVM = Application.Current.MainWindow.DataContext as MainWindowVM;
            if (mainWindowVM != null)
            {
                mainWindowVM.BackBtnEnable = true;
            }

            if (_downloadMgr != null)
            {
                _downloadMgr.DownloadStaredEvent -= OnDownloadStartedEventHandle;
                _downloadMgr.DownloadProgressEvent -= OnDownloadProgressChangedEventHandle;
                _downloadMgr.DownloadCompletedEvent -= OnDownloadCompletedEventHandle;
                _downloadMgr.DownloadCancelledEvent -= OnDownloadCancelledEventHandle;

                _downloadMgr.StopDownload();
            }

            if (_driveDetector != null)
            {
                _driveDetector.DeviceRemoved -= OnDriveRemoved;
            }

            base.OnDeactivate();
        }

        /// <summary>
        /// A Yes answer sets isCancel to false so the window closes, after reporting the stop and
        /// stopping any manager. Any other answer sets isCancel to true and keeps the window open.
        /// </summary>
        public override void OnClosing(ref bool isCancel)
        {
            if (CustomMessageDialog.ShowMessage<CloseCancelDialog>(Components.LanSer.GetString("The_program_is_running_are_you_sure_you_want_to_cl"),
                MainAssemblyHelper.Instance.Title, MessageBoxImage.Question, Application.Current.MainWindow) == TS.UI.Controls.MessageBoxResult.Yes)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_DownloadStop, Label = "ExitSteup" });
                isCancel = false;
                if (_downloadMgr != null)
                {
                    var data = new Dictionary<string, string>();
                    data.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
                    data.Add("Label3", _stopwatch != null ? (_stopwatch.ElapsedMilliseconds / 1000 / 60).ToString() : "Null");
                    data.Add("Label4", "CloseProgram");
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Suspend_Download, Labels = data });
                    LogHelper.WriteLog("DownloadResult:StopCloseProgram"); 
                    _downloadMgr.StopDownload();
                }
            }
            else
            {
                isCancel = true;
            }
        }

        /// <summary>
        /// Both paths come from DownloadParamesMgr, and the local file is named after the last
        /// segment of the download URL.
        /// </summary>
        private void StartDownload()
        {
            var mPath = DownloadParamesMgr.Instance.LocalSavePath;
            var downloadUrl = DownloadParamesMgr.Instance.DownloadUrl;
            try
            {
                // A folder that cannot be created ends the attempt through the completion handler
                // with error code -2, before any manager exists.
                if (!Directory.Exists(mPath))
                {
                    Directory.CreateDirectory(mPath);
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(">>?? tom 创建文件夹发生异常",e);
                var args = new DownloadCompletedEventArgs();
                args.IsSuccess = false;
                args.ErrorCode = -2;
                OnDownloadCompletedEventHandle(null, args);
                return;
            }
            // For a URL ending in name.ipsw this is name.ipsw.cfg in the save folder. When it
            // exists, both it and name.ipsw are deleted, so the length check below finds no file
            // and a fresh download starts.
            var cfgPath = Path.Combine(mPath, Path.GetFileNameWithoutExtension(downloadUrl)) + ".ipsw.cfg";
            if (File.Exists(cfgPath))
            {
                File.Delete(cfgPath);
                File.Delete(Path.Combine(mPath, Path.GetFileNameWithoutExtension(downloadUrl)+".ipsw"));
            }
            var downloadFilePath = Path.Combine(mPath, Path.GetFileName(downloadUrl));
            long totalSize = 0;
            // If the size text does not parse, totalSize stays 0. That 0 then serves as both the
            // expected file length and the basis of the space requirement.
            long.TryParse(ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Size, out totalSize);
            if (!File.Exists(downloadFilePath))
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_DownloadFirmware002, Label = string.Empty });
            }
            else
            {
                // An existing file whose length equals the expected size counts as already
                // downloaded, and the completion handler gets success without a manager being
                // created. A file of any other length falls through to a new download.
                var fi = new FileInfo(downloadFilePath);
                if (fi.Length == totalSize)
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.HasExitFirmware, Label = string.Empty });
                    var args = new DownloadCompletedEventArgs();
                    args.IsSuccess = true;
                    OnDownloadCompletedEventHandle(null, args);
                    return;
                }
            }

            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.DownStart, Label = string.Empty });
            // Free space must reach twice the expected size. For a size of 5,000,000,000 the
            // threshold is 10,000,000,000, compared with DiskHelper's figure for the root of the
            // save path. Falling short completes the attempt with error code -801.
            var requireSpace = Convert.ToDouble(totalSize * 2);
            if(DiskHelper.GetHardDiskFreeSpace(Path.GetPathRoot(downloadFilePath))< requireSpace)
            {
                var args = new DownloadCompletedEventArgs();
                args.IsSuccess = false;
                args.ErrorCode = -801;
                OnDownloadCompletedEventHandle(null, args);
                return;
            }

            // The manager is wired through UpdateDownloadObj before StartDownload, so its started
            // and first progress events already have handlers.
            var downloadMgr = new DownloadManager();
            UpdateDownloadObj(downloadMgr);   
            downloadMgr.StartDownload(mPath, downloadUrl);
        }

        /// <summary>
        /// Only a Yes answer stops the manager, and stopping alone does not navigate. This class
        /// navigates back from OnDownloadCancelledEventHandle when the manager raises its cancelled
        /// event.
        /// </summary>
        private void StopDownload()
        {
            if (CustomMessageDialog.ShowMessage<StopCancelDialog>(Components.LanSer.GetString("Are_you_sure_you_want_to_stop_downloading_the_firm"),
                MainAssemblyHelper.Instance.Title, MessageBoxImage.Question, Application.Current.MainWindow) == TS.UI.Controls.MessageBoxResult.Yes)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_DownloadStop, Label = "StopDownload" });
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Stop_DownloadDuration, Label = _stopwatch == null ? "NULL" : (_stopwatch.ElapsedMilliseconds / 1000 / 60).ToString() });
                LogHelper.WriteLog("DownloadResult:StopDownload"); 
                _downloadMgr?.StopDownload();
            }
        }

        /// <summary>
        /// Non-Mac functions always show the version. A Mac function shows it only when the device
        /// is not a T2-chip device and deep repair is selected. A null current device passes a null
        /// product version to the T2 check.
        /// </summary>
        protected void UpdateFirmwaresVersionState()
        {
            var showFirmware = true;
            if (ProductFunctionHelper.IsMacFunction)
            {
                if (MacHandleHelper.CheckIsT2ChipDevice(DeviceManager.Instance.CurrentDevice?.ProductVersion))
                {
                    showFirmware = false;
                }
                else if(!ParamesMgr.CurParames.IsDeepRepair)
                {
                    showFirmware = false;
                }
            }                
            IsShowFirmwaresVersion = showFirmware;
        }

        /// <summary>
        /// A new stopwatch replaces any earlier one, so the elapsed minutes count from this start.
        /// Upgrade and downgrade runs also report the direction ("up" or "down") and the target
        /// version.
        /// </summary>
        private void OnDownloadStartedEventHandle(object obj, EventArgs args)
        {
            IsDownloading = true;
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
            switch (ProductFunctionHelper.CurFunctionType)
            {
                case ProductFunction.iOSUpgrade:
                case ProductFunction.iOSDowngrade:
                    {
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Ud_firmware_Type, Label = ProductFunctionHelper.CurFunctionType == ProductFunction.iOSUpgrade ? "up" : "down" });
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.num_firmware_Type, Label = ParamesMgr.CurParames.FirmwareVersion});
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Copies the manager's figures into the bound properties. TotalSize is assigned only when
        /// it changes, which avoids one change notification per event.
        /// </summary>
        private void OnDownloadProgressChangedEventHandle(object obj, DownloadProgressChangedEventArgs args)
        {
            if (TotalSize != args.TotalBytes)
            {
                TotalSize = args.TotalBytes;
            }
            CurrentFileSize = args.BytesReceived;
            Progress = args.ProgressPercentage;
            Speed = (long)args.Speed;
            try
            {
                // Remaining megabytes divided by speed in megabytes is rounded to two places,
                // treated as seconds by the division by 60, and rounded again. Example:
                // 524,288,000 bytes left at a Speed of 1,048,576 gives 500, then 8.33, shown as
                // "8min".
                double remainingMinutes = Math.Round(Math.Round(BytesToMegabytes(TotalSize - CurrentFileSize) /BytesToMegabytes(Speed), 2) / 60,2);
                // Estimates of 30 minutes or more show the fixed "30min". A zero Speed makes the
                // division infinite, or NaN when nothing remains, and neither compares below 30,
                // so it also shows "30min".
                if (remainingMinutes < 30)//小于30分钟用xxm显示
                {
                    // Under one minute the text is in whole seconds: 0.5 gives "30s", and anything
                    // below one second is raised to "1s".
                    if(remainingMinutes < 1)
                    {
                        var second = Math.Floor(remainingMinutes * 60);
                        Remainder = second < 1?  "1s" : string.Format("{0}s", second);
                    }
                    else
                    {
                        Remainder = string.Format("{0}min", (int)remainingMinutes);
                    }
                }
                else
                {
                    Remainder = "30min";
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(string.Format("DowntimeError:{0}", e));
                Remainder = "10min";
            }
           
        }

        /// <summary>
        /// Divides by 1024 twice in floating point, so 1,048,576 bytes gives 1.0 and smaller counts
        /// keep their fraction.
        /// </summary>
        private double BytesToMegabytes(long bytes)
        {
            return bytes / 1024.0 / 1024.0;
        }

        /// <summary>
        /// Reached from the manager's completed event and directly from StartDownload's early
        /// exits, where obj is null. It blocks its thread in 100 ms steps until View is set, so
        /// early exits on the background task cannot navigate before the page exists. Duration
        /// analytics are sent only while a stopwatch exists.
        /// </summary>
        private void OnDownloadCompletedEventHandle(object obj, DownloadCompletedEventArgs args)
        {
            IsDownloading = false;
            while (View == null)
            {
                Thread.Sleep(100);
            }

            if (args.IsSuccess)
            {
                if (_stopwatch != null)
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_DownloadComplete002, Label = ParamesMgr.CurParames.IsDeepRepair? "Deep":"Standard" });
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_DownloadDuration, Label = (_stopwatch.ElapsedMilliseconds / 1000 / 60).ToString() });
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.SuccDownload, Label = ParamesMgr.CurParames.FirmwareVersion ?? ""});        
                    var data = new Dictionary<string, string>();
                    data.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
                    data.Add("Label3", (_stopwatch.ElapsedMilliseconds / 1000 / 60).ToString());
                    data.Add("Label5", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version ?? "");
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Succ_Download, Labels = data });
                }

                switch (ProductFunctionHelper.CurFunctionType)
                {
                    case ProductFunction.iOSUpgrade:
                    case ProductFunction.iOSDowngrade:
                        {
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Ud_firmware_Suc_Type, Label = ProductFunctionHelper.CurFunctionType == ProductFunction.iOSUpgrade ? "up" : "down" });
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.num_firmware_Suc_Type, Label = ParamesMgr.CurParames.FirmwareVersion });
                        }
                        break;
                    default:
                        break;
                }

            }
            else
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.DownloadFailed007, Label = args.ErrorCode.ToString() });
            }
            // Stops and drops the stopwatch so the next start begins a fresh measurement.
            _stopwatch?.Stop();
            _stopwatch = null;
            // On success the local path is rebuilt just as StartDownload built it and stored as
            // FirmwareFile before the ready page opens. On failure the error code is reported and
            // the failed page opens.
            if (args.IsSuccess)
            {
                LogHelper.WriteLog("DownloadResult:Success");
                var PackagePath = DownloadParamesMgr.Instance.LocalSavePath;
                var downloadUrl = DownloadParamesMgr.Instance.DownloadUrl;
                var packageLocalPath = Path.Combine(PackagePath, Path.GetFileName(downloadUrl));
                ParamesMgr.CurParames.FirmwareFile = packageLocalPath;
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ReadyFirmwareView.xaml");
            }
            else
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.FailDownload, Label = args.ErrorCode + "_" + ParamesMgr.CurParames.FirmwareVersion });
                var data = new Dictionary<string, string>();
                data.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
                data.Add("Label4", args.ErrorCode.ToString() ?? "");
                data.Add("Label5", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version ?? "");
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Fail_Download, Labels = data });
                LogHelper.WriteLog("DownloadResult:Failed,ErrorRes:"+args.ErrorCode);
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/DownloadFailedView.xaml");
            }
        }

        /// <summary>
        /// Unlike completion, this stops the stopwatch but keeps it, and it returns through
        /// NavigaBack instead of opening a result page.
        /// </summary>
        private void OnDownloadCancelledEventHandle(object obj, EventArgs args)
        {
            IsDownloading = false;
            while (View == null)
            {
                Thread.Sleep(100);
            }
            _stopwatch?.Stop();
            NavigaBack();
        }

        private void NetworkStatus_AvailabilityChanged(object sender, NetworkStatusChangedArgs e)
        {
            try
            {
                Execute.UIThreadBeginInvoke(() =>
                {
                    // Every network change first closes a visible device-disconnected dialog, so
                    // at most the network dialog remains.
                    if (_disconnectDialog != null && _disconnectDialog.IsVisible)
                    {
                        _disconnectDialog.Close();
                        _disconnectDialog = null;
                    }
                    LogHelper.WriteLog(string.Format("DownloadNetworkStatusIsAvailable:{0}", e.IsAvailable));

                    if (e.IsAvailable)
                    {
                        // When the connection returns, only a visible network dialog is closed;
                        // the download is not restarted here.
                        if (_networkBrokenDialog != null && _networkBrokenDialog.IsVisible)
                        {
                            _networkBrokenDialog.Close();
                            _networkBrokenDialog = null;
                            return;
                        }
                    }
                    else
                    {
                        if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                        {
                            Application.Current.MainWindow.Activate();
                        }

                        // The dialog is stored in _networkBrokenDialog, which
                        // Instance_DeviceModePropertyChanged checks so that it shows no device
                        // dialog while this one is active.
                        CustomMessageDialog.ShowMessage<OkMessageDialog>(Components.LanSer.GetString("Failed_to_download_firmware_package_Please_check_y"),
                            MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, out _networkBrokenDialog, Application.Current.MainWindow);

                        // Availability is read again after the dialog call, and the failed page
                        // opens only if the network is still down at that point.
                        if (!Network.NetworkStatus.IsAvailable)
                        {
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_DownloadStop, Label = "InternetError" });
                            var data = new Dictionary<string, string>();
                            data.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
                            data.Add("Label3", _stopwatch != null ? (_stopwatch.ElapsedMilliseconds / 1000 / 60).ToString() : "Null");
                            data.Add("Label4", "NetworkAnomaly");
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Suspend_Download, Labels = data });
                            NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/DownloadFailedView.xaml");
                        }
                    }
                });

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(String.Format("NetworkStatus change" + ex.Message, ex));
            }
        }

        /// <summary>
        /// Handled on the UI thread, and only for DeviceInfo senders. InaccessibleMode opens the
        /// disconnected dialog, which names the device type. Any other state closes that dialog if
        /// it is visible.
        /// </summary>
        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            Execute.UIThreadBeginInvoke(() =>
            {
                if (_networkBrokenDialog != null && _networkBrokenDialog.IsActive)
                {
                    return;
                }

                if (!(sender is DeviceInfo))
                    return;
                var state = e.State;
                if (state == DeviceState.InaccessibleMode)
                {
                    CustomMessageDialog.ShowMessage<OkMessageDialog>(string.Format(Components.LanSer.GetString("_xxx_has_been_disconnected_Please_reconnect_the_de"), ParamesMgr.CurParames.DeviceType),
                          MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, out _disconnectDialog, Application.Current.MainWindow);
                }
                else
                {
                    if (_disconnectDialog != null && _disconnectDialog.IsVisible)
                    {
                        _disconnectDialog.Close();
                        _disconnectDialog = null;
                    }

                }

            });
        }

        /// <summary>
        /// Acts only when Path.GetPathRoot of the save path equals the removed drive string and a
        /// manager exists; it then stops the download and navigates back. Any exception is caught
        /// and ignored.
        /// </summary>
        private void OnDriveRemoved(object sender, DriveDetectorEventArgs e)
        {
            try
            {             
                if (Path.GetPathRoot(DownloadParamesMgr.Instance.LocalSavePath) == e.Drive && _downloadMgr != null)
                {
                    _downloadMgr.StopDownload();
                    NavigaBack();
                }             
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Chooses a return page from the current function and the connection state, then browses
        /// back to it. Function types with no case leave the URI empty, and no navigation happens.
        /// Example: an iOS downgrade with a connected device in DeviceMode goes to
        /// CheckDowngradeFirmwareView, otherwise to SelectFixModeView.
        /// </summary>
        protected void NavigaBack()
        {
            string backPageUri = string.Empty;
            switch (ProductFunctionHelper.CurFunctionType)
            {
                case ProductFunction.RepairSystem:
                case ProductFunction.RepairMac:
                case ProductFunction.MacUpgrade:
                case ProductFunction.MacDowngrade:
                    // Arriving through the problem guide returns to ConnectDeviceView. Otherwise a
                    // connected device decides between ConnectDeviceView and SelectFixModeView.
                    if (NavigationHistoryHelper.IsHistoryPage<ProblemGuideMainView>())
                    {
                        backPageUri = @"/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
                    }
                    else
                    {
                        if (DeviceManager.CheckHasDeviceConnected())
                        {
                            backPageUri = @"/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
                        }
                        else
                        {
                            backPageUri = @"/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml";
                        }
                    }
                    break;
                case ProductFunction.ResetDevice:
                case ProductFunction.MacResetDevice:
                    {
                        if (DeviceManager.CheckHasDeviceConnected())
                        {
                            backPageUri = @"/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
                        }
                        else
                        {
                            backPageUri = @"/ReiBoot;component/View/DeviceReset/DeviceResetMainView.xaml";
                        }
                    }
                    break;
                case ProductFunction.iOSUpgrade:
                case ProductFunction.iOSDowngrade:
                    // The && short-circuits, so the device state is read only after the connection
                    // check passes.
                    if (DeviceManager.CheckHasDeviceConnected() &&
                        DeviceManager.Instance.CurrentDevice.State == DeviceState.DeviceMode)
                    {
                        backPageUri = @"/ReiBoot;component/View/Downgrade/CheckDowngradeFirmwareView.xaml";
                    }
                    else
                    {
                        backPageUri = @"/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml";
                    }
                    break;
                case ProductFunction.iOSToBetaVersion:
                    backPageUri = @"/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
                    break;
                case ProductFunction.PreventDataRecovery:
                    if (DeviceManager.CheckHasDeviceConnected())
                    {
                        backPageUri = @"/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
                    }
                    else
                    {
                        backPageUri = @"/ReiBoot;component/View/PreventDataRecovery/PreventDataMainView.xaml";
                    }
                    break;
                // With no device connected, the problem guide's presence in the navigation history
                // decides between that guide and the main view.
                case ProductFunction.Error1110:
                    {
                        if (DeviceManager.CheckHasDeviceConnected())
                        {
                            backPageUri = @"/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
                        }
                        else
                        {
                            if (NavigationHistoryHelper.IsHistoryPage<ProblemGuideMainView>())
                            {
                                backPageUri = @"/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml";
                            }
                            else
                            {
                                backPageUri = @"/ReiBoot;component/View/MainView.xaml";
                            }
                        }
                    }
                    break;
            }

            if (!string.IsNullOrEmpty(backPageUri))
            {
                NavigationHelper.BrowseBack(backPageUri);
            }
        }
    }

}
