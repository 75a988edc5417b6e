/*
 * Runs the repair screen. OnActivate starts a background sequence that verifies the firmware
 * package and unpacks it into a folder on the package's drive. It may then switch the device to
 * recovery mode, and finally hands the work to an IRepairFlow whose events drive the bound
 * Progress, ProgressText, RepairingTipState and CurRepairPage. Verifying and unpacking share
 * _checkFirmwareProgress, a one-second DispatcherTimer and an AutoResetEvent, which
 * OnExtractorFinished sets to release the waiting CheckAndExtract. When the flow needs the device
 * in another mode, the page switches to a guide and a device mode handler resumes the flow once
 * the device with the saved ECID reaches that mode. On completion the result goes into
 * RepairResultMgr and navigation picks a result page by the current product function.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

using TS.Common;
using TSCommon;


using AppService.Component;
using AppService.Core;
using AppService.VVM;


using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Controls;
using ReiBoot.Interface;
using ReiBoot.Message;
using ReiBoot.RepairSystem.Implementation;

using CommonRegister.Helpers;
using TS.Common.Helper;
using TS.UI.Controls;
using TS.UI.Presentations;
using ReiBoot.View.FixiOS;
using ReiBoot.ViewModels.DialogVM;
using ReiBoot.View.MacRepair;
using ReiBoot.View.PreventDataRecovery;
using ReiBoot.View.Downgrade;
using iTunesRepairCommon.Helpers;

using iTunesRepairCLR;

namespace ReiBoot.ViewModels.FixiOS {
    partial class RepairVM : ViewModelBase, INavigationBack
    {
        #region Attributes
        protected string _mainTitle = string.Empty;
        protected string _progressText = string.Empty;
        protected string _repairTitle = string.Empty;
        /// <summary>
        /// Holds the device ProductVersion captured in OnActivate; GuideConnectDevice treats any
        /// later difference as the device having changed and asks the user to reconnect.
        /// </summary>
        private string _deviceRecord = string.Empty;
        /// <summary>
        /// Folder the firmware is unpacked into, set by RepairSystem from GetExtractPath and
        /// deleted again in OnDeactivate.
        /// </summary>
        private string _extractorDirectory = string.Empty;
        private string _hotfixextractorDirectory = string.Empty;
        /// <summary>
        /// Reset before each unpack and set by OnExtractorFinished, so CheckAndExtract can block
        /// its background thread until unpacking ends or 20 minutes pass.
        /// </summary>
        private AutoResetEvent _autoReset = new AutoResetEvent(false);
        protected RepairStep _step = RepairStep.CheckFirmwareFile;
        private RepairingTip _repairingTipState = RepairingTip.Repairing_Not_Tip;
        protected double _progress = 0.0;
        protected RepairPage _curRepairPage = RepairPage.Repairing;
        private bool _displayEstimated = false;
        protected int _selectedTabIndex = 0;
        private AppleDevice _deviceType = AppleDevice.Unknown;
        private ILanguageService _lanSer = IoC.Get<ILanguageService>();
        private System.Diagnostics.Stopwatch _stopwatch = null;
        private DispatcherTimer _verifyTimer = null;
        /// <summary>
        /// Amount VerifyTimer_Tick adds per one-second tick while hashing; CheckFirmwareFun lowers
        /// it to 0.2 for packages over 7 GB so the bar creeps more slowly during the longer hash.
        /// </summary>
        protected double _checkHashAmplitude = 0.68;
        /// <summary>
        /// Progress base shared by verifying and unpacking: the verify timer raises it toward 20,
        /// CheckFirmwareFun then fixes it at 20, and each finished unpack adds 25 on top.
        /// </summary>
        private double _checkFirmwareProgress = 0.0;
        /// <summary>
        /// The running repair flow, created in RepairSystem; it is null until then, which is why
        /// OnClosing and CanNavigationBack test it before calling into it.
        /// </summary>
        internal IRepairFlow _repairObj = null;
        /// <summary>
        /// Start time of the flow, used by the success events to report the Minutes part of the
        /// elapsed span.
        /// </summary>
        private DateTime _beginRepair;
        /// <summary>
        /// Set when a device in normal mode was switched to recovery before the flow, so
        /// OnRepairProgress maps the flow's 0–100 onto 5–99 instead of 0–99; cleared when the flow
        /// is interrupted.
        /// </summary>
        private bool _enterRecoveryForRepair;
        /// <summary>
        /// Set when the user accepted the firmware mismatch prompt and was already sent to the
        /// download page, so RepairSystem skips its own back navigation.
        /// </summary>
        private bool _goDownloadFirmware;
        /// <summary>
        /// Timers used only for a device that starts in DFU mode, see RepairWithDFUHandle;
        /// OnRepairFinished stops the stuck timer.
        /// </summary>
        private System.Timers.Timer _dfuStuckTimer;
        private System.Timers.Timer _dfuCheckDriveTimer;
        #endregion

        #region Constructor
        /// <summary>
        /// Only prepares the verify timer; the repair itself starts in OnActivate.
        /// </summary>
        public RepairVM()
        {
            Init();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Setting the phase raises PropertyChanged, and OnPropertyChanged reacts to "Step" by
        /// calling UpdateString, so the progress text follows each phase change.
        /// </summary>
        public RepairStep Step
        {
            get { return this._step; }
            set
            {
                this._step = value;
                RaisePropertyChanged("Step");
            }
        }

        public string MainTitle
        {
            get { return this._mainTitle; }
            set
            {
                this._mainTitle = value;
                RaisePropertyChanged("MainTitle");
            }
        }

        public RepairingTip RepairingTipState {
            get { return this._repairingTipState; }
            set {
                this._repairingTipState = value;
                RaisePropertyChanged("RepairingTipState");
            }
        }

        /// <summary>
        /// Values above 100 are clamped to 100; lower values, including negatives, are stored as
        /// given. Background threads and timer callbacks write here as well as the UI.
        /// </summary>
        public double Progress
        {
            get { return this._progress; }
            set
            {
                this._progress = value > 100 ? 100 : value;
                RaisePropertyChanged("Progress");
            }
        }

        public RepairPage CurRepairPage {
            get { return _curRepairPage; }
            set {
                _curRepairPage = value;
                RaisePropertyChanged("CurRepairPage");
            }
        }

        public string ProgressText {
            get { return this._progressText; }
            set {
                this._progressText = value;
                RaisePropertyChanged("ProgressText");
            }
        }

        public string RepairTitle {
            get { return this._repairTitle; }
            set {
                this._repairTitle = value;
                RaisePropertyChanged("RepairTitle");
            }
        }

        public bool DisplayEstimated {
            get { return this._displayEstimated; }
            set {
                this._displayEstimated = value;
                RaisePropertyChanged("DisplayEstimated");
            }
        }

        /// <summary>
        /// Setting the device type resets SelectedTabIndex to 0 first, so the tab view restarts on
        /// the first tab for every new device type.
        /// </summary>
        public AppleDevice DeviceType {
            get {
                return this._deviceType;
            }
            set {
                SelectedTabIndex = 0;
                this._deviceType = value;
                RaisePropertyChanged("DeviceType");
            }
        }

        public int SelectedTabIndex {
            get {
                return this._selectedTabIndex;
            }
            protected set {
                this._selectedTabIndex = value;
                RaisePropertyChanged("SelectedTabIndex");
            }
        }

        /// <summary>
        /// Chooses the back page from the current product function and, for most functions, whether
        /// a device is still connected. For example, RepairSystem with the problem guide in history
        /// returns the guide page; without it, a connected device gives the connect page and no
        /// device gives the fix mode selection page. Functions not listed in the switch return an
        /// empty string. RepairSystem also browses back to this target when the firmware check
        /// fails.
        /// </summary>
        string INavigationBack.BackTarget {
            get {
                string targetPage = string.Empty;
                switch (ProductFunctionHelper.CurFunctionType) {
                    case ProductFunction.RepairSystem:
                    case ProductFunction.RepairMac:
                    case ProductFunction.MacUpgrade:
                    case ProductFunction.MacDowngrade: {
                            if (NavigationHistoryHelper.IsHistoryPage<ReiBoot.View.ProblemGuide.ProblemGuideMainView>()) {
                                targetPage = "/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml";
                            }
                            else if (DeviceManager.CheckHasDeviceConnected()) {
                                targetPage = "/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
                            }
                            else {
                                targetPage = "/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml";
                            }
                            break;
                        }

                    case ProductFunction.ResetDevice:
                    case ProductFunction.MacResetDevice: {
                            if (DeviceManager.CheckHasDeviceConnected()) {
                                targetPage = "/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
                            }
                            else {
                                targetPage = "/ReiBoot;component/View/DeviceReset/DeviceResetMainView.xaml";
                            }
                            break;
                        }

                    case ProductFunction.iOSUpgrade:
                    case ProductFunction.iOSDowngrade: {
                            // Both conditions are needed: only a connected device that is in
                            // normal mode goes back to the firmware check page for upgrade or
                            // downgrade.
                            if (DeviceManager.CheckHasDeviceConnected() && DeviceManager.Instance.CurrentDevice.State == DeviceState.iOSMode) {
                                targetPage = "/ReiBoot;component/View/Downgrade/CheckDowngradeFirmwareView.xaml";
                            }
                            else {
                                targetPage = "/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml";
                            }
                            break;
                        }

                    case ProductFunction.iOSToBetaVersion: {
                            if (FunctionsHelper.IsMainFunction(ProductFunction.iOSToBetaVersion)) {
                                targetPage = "/ReiBoot;component/View/MainView.xaml";
                            }
                            else {
                                targetPage = "/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml";
                            }
                            break;
                        }

                    case ProductFunction.PreventDataRecovery: {
                            if (DeviceManager.CheckHasDeviceConnected()) {
                                targetPage = "/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
                            }
                            else {
                                targetPage = "/ReiBoot;component/View/PreventDataRecovery/PreventDataMainView.xaml";
                            }
                            break;
                        }

                    case ProductFunction.Error1110: {
                            if (DeviceManager.CheckHasDeviceConnected()) {
                                targetPage = "/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
                            }
                            else {
                                if (NavigationHistoryHelper.IsHistoryPage<ReiBoot.View.ProblemGuide.ProblemGuideMainView>()) {
                                    targetPage = "/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml";
                                }
                                else {
                                    targetPage = "/ReiBoot;component/View/MainView.xaml";
                                }
                            }
                            break;
                        }
                }

                return targetPage;
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Each read builds a new command; running it tries to resume the flow after the user has
        /// put the device into recovery mode, see RecoveryToRepair.
        /// </summary>
        public RelayCommand CotinueRepairCommand {
            get {
                return new RelayCommand((p) => {
                    RecoveryToRepair();
                });
            }
        }

        public RelayCommand WatchRecoveryVideoCommand {
            get {
                return new RelayCommand((p) => {
                    // Sends the guide video action through SendMessageToGA before the recovery
                    // video plays.
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.AisiGuideRecoveryVideo, Label = "" });
                    TSCommon.Tool.PlayRecoveryVideo();
                });
            }
        }

        public RelayCommand WatchDFUVideoCommand {
            get {
                return new RelayCommand((p)=> {
                    TSCommon.Tool.PlayDFUVideo();
                });
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Handlers are attached and strings filled before the state is reset. RepairSystem is
        /// started last on a thread-pool task (default scheduler, no child attach), so the long,
        /// blocking check, unpack and repair sequence runs off the UI thread. That is why dialogs
        /// inside it go through Execute.OnUIThread. The back button stays disabled until
        /// deactivation or an interruption.
        /// </summary>
        public override void OnActivate()
        {
            LogHelper.WriteLog("RepairVM OnActivate");
            _waitForConnectingTipUpdateFlag = false;
            this.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            _lanSer.LanguageChangedEvent += new EventHandler<LanguageChangedEventArgs>(OnLanguageChanged);
            base.OnActivate();
            this.UpdateString();

            // The main window's view model is looked up through its DataContext; if it is some
            // other type, the back button is left alone.
            MainWindowVM mainWindowVM = System.Windows.Application.Current.MainWindow.DataContext as MainWindowVM;
            if(mainWindowVM != null) {
                mainWindowVM.BackBtnEnable = false;
            }
            CurRepairPage = RepairPage.Repairing;
            Progress = 0;
            RepairingTipState = RepairingTip.Repairing_Not_Tip;
            DeviceType = ParamesMgr.String2AppleDeviceType(ParamesMgr.CurParames.DeviceType);
            // Snapshot of the device version that GuideConnectDevice compares against later in the
            // sequence.
            _deviceRecord = DeviceManager.Instance.CurrentDevice.ProductVersion;

            System.Threading.Tasks.Task.Factory.StartNew(() => {
                RepairSystem();
            }, CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.DenyChildAttach, System.Threading.Tasks.TaskScheduler.Default);
        }

        /// <summary>
        /// Detaches every handler attached here or by the guide flows, including the two device
        /// mode handlers, which may never have been added; removing a handler that is not attached
        /// has no effect.
        /// </summary>
        public override void OnDeactivate()
        {
            this.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
            _lanSer.LanguageChangedEvent -= new EventHandler<LanguageChangedEventArgs>(OnLanguageChanged);
            DeviceManager.Instance.DeviceModePropertyChanged -= OnDeviceModePropertyChangedWithCheckDFU;
            DeviceManager.Instance.DeviceModePropertyChanged -= OnDeviceModePropertyChangedWithCheckRecovery;
            base.OnDeactivate();
            // The unpack folder is removed through DeleteExtractorFolders, which deletes only
            // paths containing the brand name.
            if (Directory.Exists(_extractorDirectory)) {
                DeleteExtractorFolders(_extractorDirectory);
            }
            MainWindowVM mainWindowVM = System.Windows.Application.Current.MainWindow.DataContext as MainWindowVM;
            if (mainWindowVM != null) {
                mainWindowVM.BackBtnEnable = true;
            }
        }

        /// <summary>
        /// Closing during a repair asks for confirmation. Yes lets the close go ahead and stops the
        /// flow if one exists; any other answer sets isCancel and keeps the window open.
        /// </summary>
        public override void OnClosing(ref bool isCancel) {
            TS.UI.Controls.MessageBoxResult ret = CustomMessageDialog.ShowMessage<ReiBoot.Controls.CancelYesDialog>(Components.LanSer.GetString("Are_you_sure_you_want_to_cancel_If_you_cancel_now_"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Question, Application.Current.MainWindow);
            //if we cancel
            if (TS.UI.Controls.MessageBoxResult.Yes == ret) {
                isCancel = false;
                if(_repairObj != null) {
                    _repairObj.StopRepair();
                }
            }
            else {
                isCancel = true;
            }
        }

        /// <summary>
        /// Going back asks first. On Yes the flow is told not to continue (ContinueRepair(false))
        /// before navigation proceeds; on any other answer navigation is refused.
        /// </summary>
        public bool CanNavigationBack() {
            TS.UI.Controls.MessageBoxResult ret = CustomMessageDialog.ShowMessage<ReiBoot.Controls.BackCancelDialog>(Components.LanSer.GetString("Are_you_sure_you_want_to_go_back_without_following"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Question, Application.Current.MainWindow);
            if (TS.UI.Controls.MessageBoxResult.Yes == ret) {
                _repairObj?.ContinueRepair(false);
                return true;
            }
            return false;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The verify timer ticks every 1000 ms and is started and stopped only by
        /// CheckFirmwareFun.
        /// </summary>
        protected void Init()
        {
            _verifyTimer = new DispatcherTimer();
            _verifyTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            _verifyTimer.Tick += new EventHandler(VerifyTimer_Tick);
        }
        
        /// <summary>
        /// Checks the package against the expected values of the current firmware version using one
        /// test chosen by priority: MD5 if known, else SHA-1, else exact byte size. A mismatch on
        /// the chosen test returns false without trying the others, and if nothing is known the
        /// result is false. While hashing, the verify timer animates Progress; afterwards the base
        /// is fixed at 20 whatever the result.
        /// </summary>
        protected bool CheckFirmwareFun(string fn)
        {
            #region For test
            // A test setting skips verification entirely and reports success.
            if (TestConfigHelper.IsTestForRepair) {
                LogHelper.WriteLog(string.Format("IsTestForRepair:{0}", TestConfigHelper.IsTestForRepair));
                return true;
            }
            #endregion
            FileInfo fileInfo = new FileInfo(fn);
            // GB is a long so 7 * GB is computed in 64 bits (7,516,192,768 bytes) without int
            // overflow.
            long GB = 1024 * 1024 * 1024;
            if (fileInfo.Length > 7 * GB)
            {
                _checkHashAmplitude = 0.2;
            }
            else
            {
                _checkHashAmplitude = 0.68;
            }
            ProgressText = Components.LanSer.GetString("Verifying_firmware_please_wait_");
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_FirmwareCheck002003, Label = (ParamesMgr.CurParames.IsLocalFile ? "StartCheckSelectPackage" : "StartCheckDownloadPackage") });
            // The timer starts from the current bar; with amplitude 0.68 and a bar at 0 it passes
            // 20 on the 30th tick (20.4) and then stops adding.
            _checkFirmwareProgress = Progress;
            _verifyTimer.IsEnabled = true;
            _verifyTimer.Start();
            string sha1 = ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Sha1Sum;
            string md5 = ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Md5Sum;
            string fileSize = ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Size;

            System.Diagnostics.Stopwatch sw = new Stopwatch();
            sw.Start();
            bool checkResult = false;
            if (!string.IsNullOrEmpty(md5)) {
                string md5File = FileChecksum.MD5File(fn);
                // Digest comparison ignores case, so upper- and lower-case hex strings match.
                if (!string.IsNullOrEmpty(md5File) && md5File.Equals(md5, StringComparison.InvariantCultureIgnoreCase)) {
                    checkResult = true;
                }
            }
            else if (!string.IsNullOrEmpty(sha1)) {
                string sha1File = FileChecksum.SHA1File(fn);
                if (!string.IsNullOrEmpty(sha1File) && sha1File.Equals(sha1, StringComparison.InvariantCultureIgnoreCase)) {
                    checkResult = true;
                }
            }
            else if (!string.IsNullOrEmpty(fileSize)) {
                long lFileSize = 0;
                // An unparsable size string counts as a failed check, the same as a length
                // mismatch.
                if (long.TryParse(fileSize, out lFileSize) && fileInfo.Length == lFileSize) {
                    checkResult = true;
                }
            }
            sw.Stop();
            if (checkResult) {
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_FirmwareCheckSuccess003, Label = (ParamesMgr.CurParames.IsLocalFile ? "SelectPackageCheckSuccess" : "DownloadPackageCheckSuccess") });
            }
            // Reports the Seconds component of the elapsed time, tagged with the SHA-1 action
            // whenever MD5 was empty, which includes the size-only case.
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = (string.IsNullOrEmpty(md5) ? GAAction.VerifyTimeBySha1 : GAAction.VerifyTimeByMd5), Label = string.Format("{0}", sw.Elapsed.Seconds) });
                _verifyTimer.IsEnabled = false;
            _verifyTimer.Stop();
            // Fixes the unpack base at 20 regardless of how far the timer had got.
            _checkFirmwareProgress = 20;
            return checkResult;
        }

        /// <summary>
        /// Builds a new ExtractorManager for the package and wires its start, progress and finish
        /// events before starting it; the caller then waits on _autoReset, which only
        /// OnExtractorFinished sets.
        /// </summary>
        protected void StartExtractor(string ipsw, string dir)
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.FirmwareUnpakage, Label = "" });
            ExtractorManager extractorManager = new ExtractorManager(ipsw);
            extractorManager.StartExtractEvent += new EventHandler<EventArgs>(OnExtractorBegin);
            extractorManager.ExtractingProgressEvent += new EventHandler<ExtractorProgressChangedEventArgs>(OnExtractorProgress);
            extractorManager.ExtractionFinishedEvent += new EventHandler<EventArgs>(OnExtractorFinished);
            extractorManager.StartExtract(dir);
        }

        /// <summary>
        /// Builds the unpack folder as drive root of the package, then brand folder with optional
        /// _n suffix, then package name without extension. The brand comes from the "Brand" app
        /// setting, with a built-in fallback. Suffixes 0..999 are tried in order, and the first
        /// brand folder that does not exist yet, or exists with both read and write permission,
        /// wins. If none qualifies, the _999 candidate is returned. Example: D:\fw\x.ipsw with an
        /// unwritable unsuffixed brand folder gives the _1 folder plus \x.
        /// </summary>
        protected string GetExtractPath(string fn)
        {
            string dir = string.Empty;

            string brandName = ConfigHelper.GetAppConfig("Brand");
            if (string.IsNullOrEmpty(brandName))
            {
                brandName = "Peldabex";
            }

            for (int i = 0; i < 1000; i++)
            {
                //N:\Peldabex
                string folder = Path.Combine(Path.GetPathRoot(fn), brandName);
                if (i > 0)
                {
                    //E:\Peldabex_1
                    folder += string.Format("_{0}", i);
                }

                string fn_no_extension = Path.GetFileNameWithoutExtension(fn);
                // A name longer than 100 characters is replaced by its MD5 text plus any extension
                // left on the already stripped name (for "a.b" that is ".b"), keeping the unpack
                // path short.
                if (fn_no_extension.Length > 100)
                {
                    fn_no_extension = StringMD5Helper.CalcMD5(fn_no_extension) + Path.GetExtension(fn_no_extension);
                }
                dir = Path.Combine(folder, fn_no_extension);

                if (Directory.Exists(folder)) {
                    bool readflag = DiskHelper.CheckReadPermissionOnDir(folder);
                    bool writeflag = DiskHelper.CheckWritePermissionOnDir(folder);
                    if (readflag && writeflag) {
                        break;
                    }
                }
                else {
                    break;
                }
            }
            return dir;
        }

        /// <summary>
        /// Returns true when a device is connected and still reports the version recorded at
        /// activation. Otherwise it sends a tip event, shows UnusualDialog on the UI thread and
        /// checks again once that call returns, giving the user one chance to reconnect the same
        /// device.
        /// </summary>
        protected bool GuideConnectDevice()
        {
            bool ret = true;
            if (!DeviceManager.CheckHasDeviceConnected() || _deviceRecord != DeviceManager.Instance.CurrentDevice.ProductVersion)
            {
                ret = false;
            }

            if (!ret)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_FirmwareSituation, Label = "ConnectDeviceTip" });
                Execute.OnUIThread(() => {
                    using (UnusualVM vm = new UnusualVM()) {
                        vm.DeviceType = DeviceType;
                        DialogManager.ShowDialog<UnusualDialog>(vm, false);
                    }
                });

                if (!DeviceManager.CheckHasDeviceConnected() || _deviceRecord != DeviceManager.Instance.CurrentDevice.ProductVersion)
                {
                    ret = false;
                }
                else
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// check if the extract folder has enough disk size
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="firmwareSize"></param>
        /// <returns></returns>
        private bool CheckExtractFolderSpace(string folder, long firmwareSize, out string disk, out long extraSpace)
        {
            // Requires twice the firmware size free when the folder is on the system folder's
            // drive (judged by the first character of both paths) and 1.2 times elsewhere. On
            // failure it reports the drive root and the shortfall. For example, 6,000,000,000
            // bytes on another drive with 5,000,000,000 free gives extraSpace 2,200,000,000. A
            // firmware size of 0 passes.
            disk = string.Empty;
            extraSpace = 0;

            string systemFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
            if (string.Equals(systemFolder[0].ToString(), folder[0].ToString(), StringComparison.InvariantCultureIgnoreCase)) {
                long freeSpace = DiskHelper.GetSpecifyDirectoryFreeSpace(systemFolder);
                if (freeSpace < firmwareSize * 2) {
                    disk = Path.GetPathRoot(systemFolder);
                    extraSpace = firmwareSize * 2 - freeSpace;
                    return false;
                }
            }
            else {
                long freeSpace = DiskHelper.GetSpecifyDirectoryFreeSpace(folder);
                if (freeSpace < firmwareSize * 1.2) {
                    disk = Path.GetPathRoot(folder);
                    extraSpace = Convert.ToInt64(firmwareSize * 1.2) - freeSpace;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Blocks the calling thread while moving Progress from beginValue toward 99 in equal steps
        /// spread over spanTime, about 50 of them. Example: from 45 over 5 s, each step waits 100
        /// ms and adds 1.08.
        /// </summary>
        private void OnFinishProgress(double beginValue, TimeSpan spanTime)
        {
            double stepMilliseconds = spanTime.TotalMilliseconds / 50.0;
            double elapsedMilliseconds = 0.0;
            double stepIncrement = (99 - beginValue) / 50.0;
            while (elapsedMilliseconds <= spanTime.TotalMilliseconds)
            {
                beginValue += stepIncrement;
                Progress = beginValue;
                System.Threading.Thread.Sleep(Convert.ToInt32(stepMilliseconds));
                elapsedMilliseconds += stepMilliseconds;
            }
        }

        /// <summary>
        /// Handles a failed verification of an unpacked folder. It reports the attempt number,
        /// deletes the folder, waits in 500 ms steps until it is gone and logs any exception. The
        /// count grows in every case, which is what bounds the loop in CheckAndExtract.
        /// </summary>
        private void OnCheckExistExtractorDirFailed(ref int retryCount, string extractorDirectory) {
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.verify_unpakage, Label = string.Format("{0}-fail", retryCount) });
            try {
                DiskHelper.DeleteDirectory(extractorDirectory);
                while(Directory.Exists(extractorDirectory)) {
                    System.Threading.Thread.Sleep(500);
                }
            }
            catch(Exception ex) {
                this.Logger?.Error(ex);
            }
            retryCount++;
        }

        private void OnCheckExistExtractorDirSucceed(int retryCount) {
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.verify_unpakage, Label = string.Format("{0}-success", retryCount) });
        }

        /// <summary>
        /// Produces a verified unpack folder for the flow on the background thread. Each pass
        /// reuses an existing folder if it verifies. Otherwise it checks the package (first pass
        /// only), confirms the device, unpacks and verifies again. Every failed folder check
        /// deletes the folder and raises the count from its start of 1; the loop ends at 4, or
        /// earlier when space runs short. Example: stale folder fails (2), first unpack fails (3),
        /// second fails (4), giving CheckFailedAndOutOfRetry.
        /// </summary>
        protected CheckAndExtractResult CheckAndExtract(string ipswFile, string extractorDirectory)
        {
            CheckAndExtractResult ret = CheckAndExtractResult.CheckFirmwareFailed;
            _goDownloadFirmware = false;
            int checkExtractorRetryCount = 1;
            bool hadCheckFirmwareFile = false;
            bool hasEnoughSpace = true;
            string disk = string.Empty;
            long extraSpace = 0;
            do {
                // A folder left by an earlier run is tried first, so it can be reused without
                // hashing the package again.
                if (Directory.Exists(extractorDirectory)) {
                    ProgressText = Components.LanSer.GetString("Verifying_the_unpacked_firmware");
                    if (CheckExistExtractorDir(extractorDirectory)) {
                        OnCheckExistExtractorDirSucceed(checkExtractorRetryCount);
                        OnFinishProgress(this.Progress, new TimeSpan(0, 0, 5));
                        ret = CheckAndExtractResult.Success;
                        SendRepairRecordGA();
                        return ret;
                    }
                    OnCheckExistExtractorDirFailed(ref checkExtractorRetryCount, extractorDirectory);
                }

                // The package check runs only on the first pass; later passes already know it
                // matches.
                if (!hadCheckFirmwareFile && !CheckFirmwareFun(ipswFile)) {
                    // A downloaded package that fails is deleted so it must be fetched again; a
                    // file the user picked is left in place.
                    if (!ParamesMgr.CurParames.IsLocalFile) {
                        try {
                            DiskHelper.DeleteFile(ipswFile);
                        }
                        catch (Exception ex) {
                            LogHelper.WriteLog(string.Format("{0}", ex));
                        }
                    }
                    // Yes leaves for the download page to get the matching firmware.
                    var result = TS.UI.Controls.MessageBoxResult.OK;
                    // The prompt must run on the UI thread; this thread reads the answer through
                    // the captured result variable.
                    Execute.OnUIThread(() => result = CustomMessageDialog.ShowMessage<ReiBoot.Controls.YesCancelDialog>(Components.LanSer.GetString("The_firmware_package_doesn_t_match_your_device_mod"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, Application.Current.MainWindow));
                    _goDownloadFirmware = TS.UI.Controls.MessageBoxResult.Yes == result;
                    // BrowseBack followed by GoToPage replaces the repair page with the download
                    // page; the flag set above then stops RepairSystem from navigating again.
                    if (_goDownloadFirmware) {
                        NavigationHelper.BrowseBack("/ReiBoot;component/View/FixiOS/RepairView.xaml");
                        NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/DownloadFirmwareView.xaml");
                    }
                    if (DeviceManager.CheckHasDeviceConnected()) {
                        ret = CheckAndExtractResult.CheckFirmwareFailed;
                    }
                    else {
                        ret = CheckAndExtractResult.CheckFailedAndNoDevice;
                    }
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_FirmwareSituation, Label = "NoMatchFirmware" });
                    return ret;
                }
                hadCheckFirmwareFile = true;

                // The device must still be the one seen at activation before the long unpack
                // starts.
                if (!GuideConnectDevice()) {
                    ret = CheckAndExtractResult.NoDevice;
                    return ret;
                }

                // Reset clears any signal left from an earlier pass, so the wait below ends only
                // on this unpack's finish or after 20 minutes (1,200,000 ms). A timeout falls
                // through to verification, which then decides.
                _autoReset.Reset();
                StartExtractor(ipswFile, extractorDirectory);
                _autoReset.WaitOne(1000 * 60 * 20);

                ProgressText = Components.LanSer.GetString("Verifying_the_unpacked_firmware");
                if (CheckExistExtractorDir(extractorDirectory)) {
                    OnCheckExistExtractorDirSucceed(checkExtractorRetryCount);
                    // The device is checked again after unpacking, since it may have been
                    // unplugged meanwhile.
                    if (!GuideConnectDevice()) {
                        ret = CheckAndExtractResult.NoDevice;
                        return ret;
                    }
                    // The bar is filled toward 99 over 5 seconds before Success is returned.
                    OnFinishProgress(this.Progress, new TimeSpan(0, 0, 5));
                    ret = CheckAndExtractResult.Success;
                    SendRepairRecordGA();
                    return ret;
                }
                OnCheckExistExtractorDirFailed(ref checkExtractorRetryCount, extractorDirectory);
                long firmwareSize = 0;
                // A missing or unparsable size leaves firmwareSize at 0, and the space check then
                // passes.
                long.TryParse(ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Size, out firmwareSize);
                hasEnoughSpace = CheckExtractFolderSpace(extractorDirectory, firmwareSize, out disk, out extraSpace);
            } while (checkExtractorRetryCount < 4 && hasEnoughSpace);

            // A count past 3 means the loop stopped on the retry limit; otherwise it stopped
            // because the space check failed.
            if (checkExtractorRetryCount > 3) {
                ret = CheckAndExtractResult.CheckFailedAndOutOfRetry;
                Dictionary<string, string> labels = new Dictionary<string, string>();
                labels.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
                labels.Add("Label5", string.IsNullOrEmpty(ParamesMgr.CurParames?.FirmwareVersion) ? "Null" : ParamesMgr.CurParames?.FirmwareVersion);
                labels.Add("Label4", "CheckFailedAndOutOfRetry");
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.DecompressionDefeated, Labels = labels });
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.unpakage_failed, Label = "times_exceeded" });
                return ret;
            }

            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.unpakage_failed, Label = "not_enough_space" });
            Dictionary<string, string> spaceLabels = new Dictionary<string, string>();
            spaceLabels.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
            spaceLabels.Add("Label5", string.IsNullOrEmpty(ParamesMgr.CurParames?.FirmwareVersion) ? "Null" : ParamesMgr.CurParames?.FirmwareVersion);
            spaceLabels.Add("Label4", "CheckFailedAndOutOfSpace");
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.DecompressionDefeated, Labels = spaceLabels });
            // The drive root and missing byte count are put in MemoryCache.Default under fixed
            // keys with no expiry, for use outside this method.
            MemoryCache.Default.Add("CheckAndExtractResult_OutOfSapce_Disk", disk, System.DateTimeOffset.MaxValue, null);
            MemoryCache.Default.Add("CheckAndExtractResult_OutOfSapce_SapceSize", extraSpace, System.DateTimeOffset.MaxValue, null);
            ret = CheckAndExtractResult.CheckFailedAndOutOfSpace;
            return ret;
        }

        private static void SendRepairRecordGA() {
            // Records the device type, whether the run counts as deep (deep repair or either reset
            // function) and the device state before the repair.
            GAHelper.AddRepairRecord(new GARepairData() { iOSDeviceType = DeviceManager.Instance.CurrentDevice.DeviceType, IsDeepRepair = ParamesMgr.CurParames.IsDeepRepair || ProductFunctionHelper.CurFunctionType == ProductFunction.ResetDevice || ProductFunctionHelper.CurFunctionType == ProductFunction.MacResetDevice, BeforeRepairState = DeviceManager.Instance.CurrentDevice.State });
        }

        /// <summary>
        /// Acts only for a device in normal mode. Progress climbs 1/6 per second while below 5,
        /// reaching 5 after 30 seconds. The thread waits up to 300 s for the callback, which stops
        /// the timer, logs the outcome and releases the wait. The flag set here makes later flow
        /// progress start from 5.
        /// </summary>
        protected void EnterRecoveryHandle()
        {
            if (DeviceManager.Instance.CurrentDevice.State == DeviceState.iOSMode)
            {
                _enterRecoveryForRepair = true;
                System.Timers.Timer enterRecoveryTimer = new System.Timers.Timer(1000);
                enterRecoveryTimer.Enabled = true;
                enterRecoveryTimer.Start();
                enterRecoveryTimer.Elapsed += (p, q) => {
                    if(Progress < 5) {
                        Progress += 1.0/6.0;
                    }
                };
                AutoResetEvent enterRecoveryAutoReset = new AutoResetEvent(false);
                DeviceManager.Instance.EnterRecoveryMode((success) =>
                {
                    enterRecoveryTimer.Stop();
                    if (success)
                    {
                        LogHelper.WriteLog("Enter into recovery mode succeed before repair system!");
                    }
                    else
                    {
                        LogHelper.WriteLog("Enter into recovery mode failed before repair system!");
                    }
                    enterRecoveryAutoReset.Set();
                });
                enterRecoveryAutoReset.WaitOne(300 * 1000);
            }
        }

        /// <summary>
        /// Acts only for a device already in DFU mode and returns at once. A timer fires every 3
        /// minutes and reads the restore log code for the saved ECID; RepairSystem saves that ECID
        /// right after this call, well before the first tick. On one specific code it either
        /// reinstalls via ReinstallKis and watches progress for the listed device types, or shows
        /// the DFU wake-up tip. The stuck timer stops itself on its fourth tick, about 12 minutes
        /// in.
        /// </summary>
        protected void RepairWithDFUHandle()
        {
            if (DeviceManager.Instance.CurrentDevice.State != DeviceState.DFUMode)
                return;

            LogHelper.WriteLog("RepairWithDFUHandle start");
            int dfuTimerCount = 0;
            _dfuStuckTimer = new System.Timers.Timer(1000*60*3);//3mins
            _dfuStuckTimer.AutoReset = true;
            _dfuCheckDriveTimer = new System.Timers.Timer(1000);
            int maxTicks = 20;
            int tickCount = 0;
            _dfuStuckTimer.Elapsed += (p, q) => {
                LogHelper.WriteLog("_dfuStuckTimer!!!!!!!!!");
                string ecid = ConfigHelper.GetAppConfig("RepairDeviceEcid");
                int errorCode = DeviceManager.Instance.GetRestoreLogCode(ecid, false);
                LogHelper.WriteLog("startDeviceType" + DeviceManager.Instance.CurrentDevice.DeviceType);
                LogHelper.WriteLog(string.Format("errorCode:{0}", errorCode));
                if (268439553 == errorCode) {
                    // The device type is compared in lower case against the listed model names.
                    if (DeviceManager.Instance.CurrentDevice != null && (DeviceManager.Instance.CurrentDevice.DeviceType.ToLower().Contains("iphone 16") || DeviceManager.Instance.CurrentDevice.DeviceType.ToLower().Contains("iphone 15 pro") || DeviceManager.Instance.CurrentDevice.DeviceType.ToLower().Contains("iphone 15 pro max"))) {
                        // Progress is captured before the reinstall; any later change is taken as
                        // sign that the flow moved on.
                        double progressBeforeReinstall = Progress;
                        new iTunesRepairManager().ReinstallKis();
                        _dfuCheckDriveTimer.AutoReset = true;
                        _dfuCheckDriveTimer.Start();
                        // Checks once a second. A changed bar stops both timers, and 20 ticks
                        // (about 20 seconds) without change show the wake-up tip and stop them
                        // instead.
                        _dfuCheckDriveTimer.Elapsed += (t, r) => {
                            tickCount++;
                            if(progressBeforeReinstall!=Progress) {
                                LogHelper.WriteLog("ReinstallKis:success");
                                _dfuStuckTimer?.Stop();
                                _dfuCheckDriveTimer?.Stop();
                                _dfuCheckDriveTimer?.Dispose();
                            }
                            else if(tickCount >=maxTicks) {
                                RepairingTipState = RepairingTip.Repairing_DFU_WakeUP;
                                _dfuStuckTimer?.Stop();
                                _dfuCheckDriveTimer?.Stop();
                                _dfuCheckDriveTimer?.Dispose();
                                LogHelper.WriteLog("ReinstallKis:fail");
                            }
                        };
                    }
                    else {
                        RepairingTipState = RepairingTip.Repairing_DFU_WakeUP;
                        _dfuStuckTimer.Stop();
                    }
                }

                dfuTimerCount++;
                if (dfuTimerCount > 3 && _dfuStuckTimer.Enabled ) {
                    _dfuStuckTimer.Stop();
                }
            };
            _dfuStuckTimer.Start();
        }

        /// <summary>
        /// Main background sequence. It checks and unpacks the firmware and routes each failed
        /// result to a page. Then it prepares the device, picks the flow type for the product
        /// function, attaches its events and starts it. It returns right after StartRepair, and the
        /// flow reports back only through those events.
        /// </summary>
        protected void RepairSystem()
        {
            Step = RepairStep.CheckFirmwareFile;
            DisplayEstimated = false;

            if (!OSVersionHelper.ISSupportOSVersion()) {
                // An unsupported OS stops the sequence before any file or device work is done.
                Execute.OnUIThread(() => CustomMessageDialog.ShowMessage<OkMessageDialog>(">>?? lena, 不支持的系统", MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, Application.Current.MainWindow));
                return;
            }

            // Runs before the flow is built; the hotfix version it leaves in HotfixConfigMgr is
            // reported further down.
            HotfixConfigMgr.Instance.CheckAndHotupdate();

            string ipswFile = ParamesMgr.CurParames.FirmwareFile;
            _extractorDirectory = GetExtractPath(ipswFile);
            // Blocks this thread for the whole check and unpack.
            CheckAndExtractResult checkAndExtractResult = CheckAndExtract(ipswFile, _extractorDirectory);

            Dictionary<string, string> labels = new Dictionary<string, string>();
            switch (checkAndExtractResult) {
                case CheckAndExtractResult.Success: {
                        labels.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
                        labels.Add("Label5", string.IsNullOrEmpty(ParamesMgr.CurParames?.FirmwareVersion) ? "Null" : ParamesMgr.CurParames?.FirmwareVersion);
                        labels.Add("Label7", string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.DeviceName) ? "Null" : DeviceManager.Instance.CurrentDevice?.DeviceName);
                        labels.Add("Label8", string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.OSVersion) ? "Null" : DeviceManager.Instance.CurrentDevice?.OSVersion);
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.DetectionSucceed, Labels = labels });
                        break;
                    }
                case CheckAndExtractResult.CheckFirmwareFailed:
                case CheckAndExtractResult.NoDevice: {
                        labels.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
                        labels.Add("Label4", "CheckFirmwareFailed");
                        labels.Add("Label7", string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.DeviceName) ? "Null" : DeviceManager.Instance.CurrentDevice?.DeviceName);
                        labels.Add("Label8", string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.OSVersion) ? "Null" : DeviceManager.Instance.CurrentDevice?.OSVersion);
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.DetectionDefeated, Labels = labels });
                        // Check failure and missing device both go back to the same page the Back
                        // button would pick, unless the user left for the download page.
                        if (!_goDownloadFirmware) {
                            NavigationHelper.BrowseBack(((INavigationBack)this).BackTarget);
                        }
                        return;
                    }
                // Without a device, reset functions go back to the reset main page and all others
                // to the connect page.
                case CheckAndExtractResult.CheckFailedAndNoDevice: {
                        if (ProductFunctionHelper.CurFunctionType == ProductFunction.ResetDevice || ProductFunctionHelper.CurFunctionType == ProductFunction.MacResetDevice) {
                            NavigationHelper.BrowseBack("/ReiBoot;component/View/DeviceReset/DeviceResetMainView.xaml");
                        }
                        else {
                            NavigationHelper.BrowseBack("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml");
                        }
                        return;
                    }
                case CheckAndExtractResult.CheckFailedAndOutOfSpace:
                case CheckAndExtractResult.CheckFailedAndOutOfRetry: {
                        labels.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
                        labels.Add("Label4", string.Format("{0}", checkAndExtractResult));
                        labels.Add("Label7", string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.DeviceName) ? "Null" : DeviceManager.Instance.CurrentDevice?.DeviceName);
                        labels.Add("Label8", string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.OSVersion) ? "Null" : DeviceManager.Instance.CurrentDevice?.OSVersion);
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.DetectionDefeated, Labels = labels });
                        
                        // The result is cached under a fixed key with no expiry before moving to
                        // the extract failed page.
                        MemoryCache.Default.Add("CheckAndExtractResult", checkAndExtractResult, System.DateTimeOffset.MaxValue, null);
                        NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ExtractFailedView.xaml");
                        return;
                    }
            }

            // From here the bar counts the device phase from 0 again; changing Step to BrushDevice
            // also switches the text through UpdateString.
            Step = RepairStep.BrushDevice;
            Progress = 0;
            DisplayEstimated = true;

            // Both calls depend on the current device state: EnterRecoveryHandle acts only in
            // normal mode and blocks, while RepairWithDFUHandle acts only in DFU mode and returns
            // at once.
            EnterRecoveryHandle();
            RepairWithDFUHandle();
            //Save the recovery mode device Ecid for later use
            string productEcid = DeviceManager.Instance.CurrentDevice.ECID;
            // An empty ECID leaves the previously saved value in place, and the later ECID checks
            // compare against that.
            if (!string.IsNullOrEmpty(productEcid))
                ConfigHelper.SaveConfig("RepairDeviceEcid", productEcid);

            //set state for repair result
            RepairResultMgr.Instance.DeviceStateBefoneRepair = DeviceManager.Instance.CurrentDevice.State;

            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_StartRepairing003, Label = string.Empty });

            #region GA
            GAAction eventType = GAAction.StartRepairingSta007;
            string label = string.Empty;
            Dictionary<string, string> labels2 = new Dictionary<string, string>();
            // Picks the start event and label by function; functions not listed keep
            // StartRepairingSta007 with an empty label and no extra labels.
            switch (ProductFunctionHelper.CurFunctionType) {
                case ProductFunction.RepairSystem:
                case ProductFunction.RepairMac: {
                        eventType = ParamesMgr.CurParames.IsDeepRepair ? GAAction.StartRepairingPro008 : GAAction.StartRepairingSta007;
                        label = "Fix";
                        break;
                    }

                case ProductFunction.ResetDevice: {
                        eventType = GAAction.StartRepairingPro007;
                        label = "Reset";
                        break;
                    }

                case ProductFunction.iOSUpgrade:
                    eventType = GAAction.start_Upgrade;
                    label = string.Format("{0}_{1}", ParamesMgr.CurParames.DeviceType, ParamesMgr.CurParames.FirmwareVersion);
                    labels2.Add("Label1", "Upgrade_Click");
                    labels2.Add("Label5", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version);
                    break;

                case ProductFunction.iOSDowngrade:
                    labels2.Add("Label1", "Downgrade_Click");
                    labels2.Add("Label5", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version);
                    eventType = GAAction.start_depth_downgrade;
                    label = string.Format("{0}_{1}", ParamesMgr.CurParames.DeviceType, ParamesMgr.CurParames.FirmwareVersion);
                    break;

                case ProductFunction.MacUpgrade: {
                        eventType = GAAction.Start_Grade_Mac;
                        label = "Up";
                        break;
                    }

                case ProductFunction.MacDowngrade: {
                        eventType = GAAction.Start_Grade_Mac;
                        label = "Down";
                        break;
                    }
                case ProductFunction.iOSToBetaVersion: {
                        labels2.Add("Label1", "Explorebeta_Click");
                        labels2.Add("Label5", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version);
                        break;
                    }
            }
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.BeginUpgrade_Downgrade, Labels = labels2 });
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = eventType, Label = label });
            #endregion GA

            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.RepairPackageVersion, Label = HotfixConfigMgr.Instance.CurrentHotfixInfo?.Version });

            // Downgrade and the default case use RepairFlowImpl, and the four Mac functions use
            // MacRepairFlowImpl; in the default case a device reset is also passed as deep repair.
            if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSDowngrade) {
                RepairFlowImpl impl = new RepairFlowImpl(productEcid, _extractorDirectory, ipswFile, ParamesMgr.CurParames.IsDeepRepair, DeviceManager.Instance.CurrentDevice.ProductVersion);
                _repairObj = impl;
            }
            else if(ProductFunctionHelper.CurFunctionType == ProductFunction.RepairMac
                || ProductFunctionHelper.CurFunctionType == ProductFunction.MacDowngrade 
                || ProductFunctionHelper.CurFunctionType == ProductFunction.MacUpgrade 
                || ProductFunctionHelper.CurFunctionType == ProductFunction.MacResetDevice) {
                MacRepairFlowImpl impl = new MacRepairFlowImpl(productEcid, _extractorDirectory, ipswFile, ParamesMgr.CurParames.IsDeepRepair, DeviceManager.Instance.CurrentDevice.ProductVersion);
                _repairObj = impl;
            } 
            else {
                _repairObj = new RepairFlowImpl(productEcid, _extractorDirectory, ipswFile, ParamesMgr.CurParames.IsDeepRepair || ProductFunctionHelper.CurFunctionType == ProductFunction.ResetDevice, DeviceManager.Instance.CurrentDevice.ProductVersion);
            }
            
            // The start time is set and all events attached before StartRepair, so no early event
            // is missed.
            _beginRepair = DateTime.Now;
            _repairObj.RepairStaredEvent += new RepairStartedEventHandler(OnRepairBegin);
            _repairObj.RepairProgressEvent += new RepairProgressEventHandler(OnRepairProgress);
            _repairObj.RepairFinishedEvent += new RepairFinishedEventHandler(OnRepairFinished);
            _repairObj.RepairInterrupEvent += new RepairInterruptEventHandler(OnRepairInterrup);
            _repairObj.RepairingErrorEvent += new RepairingErrorEventHandler(OnRepairingError);
            _repairObj.RepairingFixDriveEvent += OnRepairingFixDrive;
            _repairObj.StartRepair();

            // The stopwatch starts only after StartRepair returns; OnRepairFinished reports its
            // whole minutes.
            this._stopwatch = new System.Diagnostics.Stopwatch();
            _stopwatch.Start();
        }

        /// <summary>
        /// Resumes an interrupted flow only when the connected device has the ECID saved for this
        /// repair and is in recovery or DFU mode. Otherwise it sends a failure event and tells the
        /// user the device is not in recovery mode.
        /// </summary>
        protected void RecoveryToRepair()
        {
            bool confirmSucceed = false;
            string ecid = ConfigHelper.GetAppConfig("RepairDeviceEcid");
            string productEcid = DeviceManager.Instance.CurrentDevice.ECID;
            if (ecid.Equals(productEcid, StringComparison.InvariantCultureIgnoreCase)) {
                DeviceState ds = DeviceManager.Instance.CurrentDevice.State;
                if (ds == DeviceState.RecoveryMode || ds == DeviceState.DFUMode) {
                    confirmSucceed = true;
                }
            }
            if (confirmSucceed) {
                _repairObj.ContinueRepair(true);
                CurRepairPage = RepairPage.Repairing;
                MainWindowVM mainWindowVM = System.Windows.Application.Current.MainWindow.DataContext as MainWindowVM;
                if (mainWindowVM != null) {
                    mainWindowVM.BackBtnEnable = false;
                }
            }
            else {
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = (ParamesMgr.CurParames.IsDeepRepair ? GAAction.ProRepairFailedToRecovery : GAAction.StaRepairFailedToRecovery), Label = "NoinRecovery" });
                CustomMessageDialog.ShowMessage<ReiBoot.Controls.OkMessageDialog>(Components.LanSer.GetString("Your_device_isn_t_in_Recovery_Mode_Please_follow_t"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Runs each second while hashing: it raises the base by the amplitude until it reaches at
        /// least 20 and always copies it to Progress.
        /// </summary>
        protected void VerifyTimer_Tick(object sender, EventArgs e)
        {
            if(_checkFirmwareProgress < 20) {
                _checkFirmwareProgress += _checkHashAmplitude;
            }
            Progress = _checkFirmwareProgress;
        }

        /// <summary>
        /// Only Step changes refresh the strings; other properties, including the ProgressText and
        /// RepairTitle that UpdateString sets, are ignored, so the refresh does not call itself.
        /// </summary>
        protected void OnPropertyChanged(object obj, PropertyChangedEventArgs args)
        {
            if(args == null) {
                return;
            }
            if(args.PropertyName.Equals("Step")) {
                UpdateString();
            }
        }

        /// <summary>
        /// Language changes redraw the texts in the new language.
        /// </summary>
        protected void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
        {
            UpdateString();
        }


        private void OnRepairBegin(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Set once a flow of the A4 type reports 99 or more, so UpdateString keeps the device
        /// detection text instead of the repairing text. It is cleared on activation, on any later
        /// accepted progress and after the result navigation.
        /// </summary>
        bool _waitForConnectingTipUpdateFlag = false;
        /// <summary>
        /// Accepts only a value above the current bar and not above 100, comparing the flow's raw
        /// value with the scaled bar. After recovery entry the bar is 5 + p × 0.94 (p = 50 gives
        /// 52); otherwise it is p × 0.99 (p = 50 gives 49.5). The bar therefore stays below 100
        /// until OnRepairFinished.
        /// </summary>
        private void OnRepairProgress(object sender, RepairProgressEventArgs args)
        {
            if(args.Progress > Progress && args.Progress <= 100) {
                if(_enterRecoveryForRepair) {
                    this.Progress = 5 + args.Progress * 0.94;
                }
                else {
                    this.Progress = args.Progress * 0.99;
                }
                if(_waitForConnectingTipUpdateFlag) {
                    _waitForConnectingTipUpdateFlag = false;
                }
                
                // For this flow type, reaching 99 starts a one-shot 1 s timer. If the bar is still
                // at 99 or more when it fires, it switches the text to the detection message for
                // the function and sets the flag.
                if (args.Sender is RepairSystemA4Impl) {
                    if (Progress >= 99) {
                        System.Timers.Timer updateTipsTimer = new System.Timers.Timer(1000);
                        updateTipsTimer.Enabled = true;
                        updateTipsTimer.AutoReset = false;
                        updateTipsTimer.Elapsed += (p, q) => {
                            if (Progress >= 99) {
                                switch (ProductFunctionHelper.CurFunctionType) {
                                    case ProductFunction.RepairSystem:
                                    case ProductFunction.RepairMac:
                                    case ProductFunction.PreventDataRecovery:
                                    case ProductFunction.Error1110:
                                        {
                                            ProgressText = Components.LanSer.GetString("Detecting_the_xxx_device_");
                                            break;
                                        }

                                    case ProductFunction.ResetDevice:
                                    case ProductFunction.MacResetDevice: {
                                            ProgressText = Components.LanSer.GetString("Detecting_the_xxx_device_reset");
                                            break;
                                        }
                                    case ProductFunction.iOSDowngrade:
                                    case ProductFunction.MacDowngrade:
                                    case ProductFunction.iOSToBetaVersion: {
                                            ProgressText = Components.LanSer.GetString("Checking_the_downgraded_device__");
                                            break;
                                        }
                                    case ProductFunction.iOSUpgrade:
                                    case ProductFunction.MacUpgrade: {
                                            ProgressText = Components.LanSer.GetString("Checking_the_downgraded_device__");
                                            break;
                                        }
                                }
                                _waitForConnectingTipUpdateFlag = true;
                            }
                        };
                    }                    
                }

                // Any accepted progress clears the connect device tip; the DFU wake-up tip stays
                // until the bar passes 50.
                if (RepairingTipState == RepairingTip.Repairing_Connect_Device) {
                    RepairingTipState = RepairingTip.Repairing_Not_Tip;
                }
                else if(RepairingTipState == RepairingTip.Repairing_DFU_WakeUP) {
                    if (Progress > 50)
                        RepairingTipState = RepairingTip.Repairing_Not_Tip;
                }
            }
        }

        /// <summary>
        /// Stops the DFU stuck timer, then sends success events, or for a failure returns early
        /// when the flow says it was interrupted. Otherwise it stores the result in
        /// RepairResultMgr, sets Progress to 100 and after 500 ms navigates by function. iOSUpgrade
        /// and iOSDowngrade go to the downgrade result page, Mac functions to the Mac result page,
        /// and everything else to the general result page.
        /// </summary>
        private void OnRepairFinished(object sender, RepairFinishedEventArgs args)
        {
            if(args == null) {
                return;
            }

            if (_dfuStuckTimer != null && _dfuStuckTimer.Enabled) {
                _dfuStuckTimer.Stop();
                _dfuStuckTimer = null;
            }
            
            if (args.IsSuccess) {
                #region GA
                switch (ProductFunctionHelper.CurFunctionType) {
                    case ProductFunction.RepairSystem:
                    case ProductFunction.RepairMac:
                    case ProductFunction.ResetDevice:
                    case ProductFunction.iOSUpgrade:
                    case ProductFunction.iOSDowngrade:
                    case ProductFunction.MacResetDevice:
                        string labelStr = string.Empty;
                        // Deep runs label the event by whether GAHelper reports a downgrade;
                        // standard runs send an empty label.
                        if (ParamesMgr.CurParames.IsDeepRepair) {
                            labelStr = GAHelper.IsDegraded ? "Downgrade" : "Upgrade";
                        }
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = (ParamesMgr.CurParames.IsDeepRepair ? GAAction.R_DeepSuccess008 : GAAction.R_RepairSuccess004), Label = labelStr });
                        break;
                    case ProductFunction.MacUpgrade:
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Success__Grade_Mac, Label = "Up" });
                        break;
                    case ProductFunction.MacDowngrade:
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Success__Grade_Mac, Label = "Down" });
                        break;
                }
                #endregion

                //wait restore tips showed
                System.Timers.Timer timer = new System.Timers.Timer(20000);
                // A one-shot 20 s timer later sets Progress to 100 and checks the device limit
                // with the saved ECID; it fires well after the 500 ms navigation below.
                timer.Enabled = true;
                timer.AutoReset = false;
                timer.Elapsed += (p, q) => {
                    Progress = 100;
                    string ecid = ConfigHelper.GetAppConfig("RepairDeviceEcid");
                    NewRegisterBuyHelper.IsExceedDeviceLimit(new string[] { ecid });
                };
            }
            else {
                // Interrupted flows skip all result handling, since OnRepairInterrup has already
                // switched to a guide page and the flow can still be resumed.
                if(sender is RepairFlowImpl && ((RepairFlowImpl)sender).IsInterrupRepair) {
                    return;
                }
                else if (sender is RepairFlow18betaImpl && ((RepairFlow18betaImpl)sender).IsInterrupRepair) {
                    return;
                }
                else {
                    // A real failure uploads the log under the "Repair" tag before the shared
                    // result handling below.
                    Progress = 100;
                    LogHelper.WriteLog("Repair failed in repair!");
                    UploadHelper.UploadLogFile("Repair");
                }
            }

            GAHelper.UpdateRepairResult(args.IsSuccess);
            RepairResultMgr.Instance.IsSuccessed = args.IsSuccess;
            RepairResultMgr.Instance.ErrorCode = args.ErrorCode;
            RepairResultMgr.Instance.Message = args.Message;
            Progress = 100;
            // Navigation waits 500 ms on a timer thread after the result has been stored.
            System.Timers.Timer repairSucceedTimer = new System.Timers.Timer(500);
            repairSucceedTimer.Enabled = true;
            repairSucceedTimer.AutoReset = false;
            repairSucceedTimer.Elapsed += (p, q) => {
                if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSUpgrade || ProductFunctionHelper.CurFunctionType == ProductFunction.iOSDowngrade) {
                    NavigationHelper.GoToPage("/ReiBoot;component/View/Downgrade/DowngradeResultView.xaml");
                }
                else if (ProductFunctionHelper.IsMacFunction) {
                    NavigationHelper.GoToPage("/ReiBoot;component/View/MacRepair/MacRepairResultView.xaml");
                }   
                else{
                    // Success events with the duration in minutes are sent only for these three
                    // functions. Any exception while building them is logged and does not stop
                    // navigation.
                    if ((ProductFunctionHelper.CurFunctionType == ProductFunction.RepairSystem || ProductFunctionHelper.CurFunctionType == ProductFunction.PreventDataRecovery || ProductFunctionHelper.CurFunctionType == ProductFunction.Error1110) && RepairResultMgr.Instance.IsSuccessed) {
                        try {
                            //S--------------Repair Success Remark in GA---------------
                            Dictionary<string, string> labels;
                            TimeSpan ts = DateTime.Now.Subtract(_beginRepair);
                            switch (ProductFunctionHelper.CurFunctionType) {
                                case ProductFunction.RepairSystem:
                                    string fixMessage = ParamesMgr.CurParames.IsDeepRepair ? "Deep" : "Stand";
                                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.SuccRepair, Label = string.Format("{0}_{1}_{2}", fixMessage, ts.Minutes, ParamesMgr.CurParames.FirmwareVersion) });

                                    string fixMessage2 = ParamesMgr.CurParames.IsDeepRepair ? "DeepRe" : "StandRe";
                                    labels = new Dictionary<string, string>() {
                                                {"Label0",$"{ProductFunctionHelper.CurFunctionType}" },
                                                {"Label1",fixMessage2},
                                                {"Label3",$"{ts.Minutes}" },
                                                {"Label5",ParamesMgr.CurParames.FirmwareVersion }
                                            };
                                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Succ_Repair, Labels = labels });
                                    break;

                                case ProductFunction.PreventDataRecovery:
                                    labels = new Dictionary<string, string>() {
                                                {"Label3",$"{ts.Minutes}" },
                                                {"Label5",ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version }
                                            };
                                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Succ_AntiRepair, Labels = labels });
                                    break;

                                case ProductFunction.Error1110:
                                    labels = new Dictionary<string, string>() {
                                                {"Label3",$"{ts.Minutes}" },
                                                {"Label5",ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version }
                                            };
                                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Succ_1110, Labels = labels });
                                    break;
                            }
                        }
                        catch (Exception) {
                            LogHelper.WriteLog("SendSuccRepairError");
                        }
                        //E--------------Repair Success Remark in GA---------------
                    }
                    // Failure events are sent only for RepairSystem, carrying the error code and
                    // firmware version.
                    if (!RepairResultMgr.Instance.IsSuccessed) {
                        //S--------------Repair Fail Remark in GA---------------
                        if (ProductFunctionHelper.CurFunctionType == ProductFunction.RepairSystem) {
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.FailRepair, Label = string.Format("{0}_{1}", RepairResultMgr.Instance.ErrorCode, ParamesMgr.CurParames.FirmwareVersion) });
                            string fixMessage = ParamesMgr.CurParames.IsDeepRepair ? "DeepRe" : "StandRe";
                            string eroMessage = string.Format("{0}", RepairResultMgr.Instance.ErrorCode);
                            Dictionary<string, string> labels = new Dictionary<string, string>() {
                                {"Label0",$"{ProductFunctionHelper.CurFunctionType}" },
                                {"Label1",fixMessage},
                                {"Label4",eroMessage },
                                {"Label5",ParamesMgr.CurParames.FirmwareVersion }
                            };
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Fail_Repair, Labels = labels });
                        }
                        //E--------------Repair Fail Remark in GA---------------
                    }
                    NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/RepairResultView.xaml");
                }
                
                _waitForConnectingTipUpdateFlag = false;
            };

            //Add Repair end time GA
            if(_stopwatch != null) {
                // The duration is whole minutes by integer division; for example, 754,000 ms gives
                // 12.
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_RepairDuration, Label = (_stopwatch.ElapsedMilliseconds / 1000 / 60).ToString() });
            }
            _stopwatch?.Stop();
        }

        /// <summary>
        /// Called when the flow needs the device in another mode. The bar restarts at 0 and the
        /// recovery offset is dropped. The page then switches to the DFU or recovery guide, and a
        /// device mode handler waits for the device; other requested states only re-enable the back
        /// button.
        /// </summary>
        private void OnRepairInterrup(object sender, RepairInterrupEventArgs args)
        {
            this.Progress = 0;
            this._enterRecoveryForRepair = false;
            switch (args.NeedDeviceState) {
                case DeviceState.DFUMode:
                    GuideToDFU();
                    break;

                case DeviceState.RecoveryMode:
                    CurRepairPage = RepairPage.GuideRecovery;
                    DeviceManager.Instance.DeviceModePropertyChanged += this.OnDeviceModePropertyChangedWithCheckRecovery;
                    break;
            }

            // The main window is reached on the UI thread, since this event can arrive from the
            // flow's thread.
            Execute.OnUIThread(() => {
                MainWindowVM mainWindowVM = System.Windows.Application.Current.MainWindow.DataContext as MainWindowVM;
                if (mainWindowVM != null) {
                    mainWindowVM.BackBtnEnable = true;
                }
            });
        }

        /// <summary>
        /// Error code -8 shows the connect device tip, but only when no tip is showing. Any other
        /// code clears that tip and leaves other tips alone.
        /// </summary>
        private void OnRepairingError(object sender, RepairingErrorEventArgs args)
        {
            if (args == null) {
                return;
            }
            if (args.ErrorCode == -8) {
                if (RepairingTip.Repairing_Not_Tip == RepairingTipState) {
                    RepairingTipState = RepairingTip.Repairing_Connect_Device;
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.connect_timeout_prompt, Label = string.Empty });
                }
            }
            else {
                if (RepairingTipState == RepairingTip.Repairing_Connect_Device) {
                    RepairingTipState = RepairingTip.Repairing_Not_Tip;
                }
            }
        }

        /// <summary>
        /// The flow asks for a driver fix mid-repair: Mac functions install the Mac driver, and all
        /// others reinstall the driver through iTunesFixHelper.
        /// </summary>
        private void OnRepairingFixDrive(object sender, EventArgs args) {
            if (ProductFunctionHelper.IsMacFunction) {
                LogHelper.WriteLog("start Install Mac drive at repairing device");
                MacRepairFlowImpl.InstallMacDrive();
            }
            else {
                LogHelper.WriteLog("start fix apple drive at repairing device");
                iTunesFixHelper.ReInstallDriver(true);
            }
        }


        /// <summary>
        /// The handler is attached before the page is chosen, so a mode change right after is not
        /// missed. A device already in recovery goes straight to the DFU guide; any other state
        /// first gets the recovery guide without the continue button.
        /// </summary>
        private void GuideToDFU()
        {
            DeviceManager.Instance.DeviceModePropertyChanged += OnDeviceModePropertyChangedWithCheckDFU;
            if (DeviceState.RecoveryMode == DeviceManager.Instance.CurrentDevice.State) {
                CurRepairPage = RepairPage.GuideDFU;
            }
            else {
                CurRepairPage = RepairPage.GuideRecoveryNoButton;
            }
        }

        /// <summary>
        /// Ignores events while no device is connected or when the device's ECID differs from the
        /// saved one. It moves from the recovery guide to the DFU guide once recovery is reached.
        /// From the DFU guide it resumes the flow once DFU is reached, detaching itself first so
        /// the flow is resumed only once.
        /// </summary>
        private void OnDeviceModePropertyChangedWithCheckDFU(object sender, DeviceModeEventArg e)
        {
            if(!DeviceManager.CheckHasDeviceConnected()) {
                return;
            }

            string ecid = ConfigHelper.GetAppConfig("RepairDeviceEcid");
            string productEcid = DeviceManager.Instance.CurrentDevice.ECID;
            if (!ecid.Equals(productEcid, StringComparison.InvariantCultureIgnoreCase))
                return;
            if (CurRepairPage == RepairPage.GuideRecoveryNoButton) {
                if (DeviceState.RecoveryMode == DeviceManager.Instance.CurrentDevice.State) {
                    CurRepairPage = RepairPage.GuideDFU;
                }
            }
            else if (CurRepairPage == RepairPage.GuideDFU) {
                if (DeviceState.DFUMode == DeviceManager.Instance.CurrentDevice.State) {
                    DeviceManager.Instance.DeviceModePropertyChanged -= this.OnDeviceModePropertyChangedWithCheckDFU;
                    _repairObj.ContinueRepair(true);
                    CurRepairPage = RepairPage.Repairing;
                    // The back button is disabled through a queued UI call because this handler is
                    // not run on the UI thread by this class.
                    Execute.UIThreadBeginInvoke(() => {
                        MainWindowVM mainWindowVM = System.Windows.Application.Current.MainWindow.DataContext as MainWindowVM;
                        if (mainWindowVM != null) {
                            mainWindowVM.BackBtnEnable = false;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Uses the same connection and ECID filter. Once the device is in recovery it detaches
        /// itself, resumes the flow and returns to the repairing page.
        /// </summary>
        private void OnDeviceModePropertyChangedWithCheckRecovery(object sender, DeviceModeEventArg e)
        {
            if (!DeviceManager.CheckHasDeviceConnected()) {
                return;
            }

            string ecid = ConfigHelper.GetAppConfig("RepairDeviceEcid");
            string productEcid = DeviceManager.Instance.CurrentDevice.ECID;
            if (!ecid.Equals(productEcid, StringComparison.InvariantCultureIgnoreCase))
                return;

            if (DeviceState.RecoveryMode == DeviceManager.Instance.CurrentDevice.State) {
                DeviceManager.Instance.DeviceModePropertyChanged -= this.OnDeviceModePropertyChangedWithCheckRecovery;
                _repairObj.ContinueRepair(true);
                CurRepairPage = RepairPage.Repairing;
                Execute.UIThreadBeginInvoke(() => {
                    MainWindowVM mainWindowVM = System.Windows.Application.Current.MainWindow.DataContext as MainWindowVM;
                    if (mainWindowVM != null) {
                        mainWindowVM.BackBtnEnable = false;
                    }
                });
            }
        }


        /// <summary>
        /// Deletes only when the path contains the brand name, which every path from GetExtractPath
        /// does; any exception from the delete is ignored.
        /// </summary>
        protected static void DeleteExtractorFolders(string path)
        {
            string brand = ConfigHelper.GetAppConfig("Brand");
            if (string.IsNullOrEmpty(brand)) {
                brand = "Peldabex";
            }
            if (!string.IsNullOrEmpty(path) && path.Contains(brand)) {
                try {
                    DiskHelper.DeleteDirectory(path);
                }
                catch {
                }
            }
        }


        /// <summary>
        /// Rebuilds ProgressText for the current step and RepairTitle for the current function. It
        /// runs on activation, on every Step change and on language change, so the BeginDetection
        /// event in the first branch can be sent more than once.
        /// </summary>
        protected void UpdateString()
        {
            if (this.Step == RepairStep.CheckFirmwareFile) {
                this.ProgressText = Components.LanSer.GetString("Verifying_firmware_please_wait_");
                Dictionary<string, string> labels = new Dictionary<string, string>();
                labels.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
                labels.Add("Label7", string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.DeviceType) ? "Null" : DeviceManager.Instance.CurrentDevice?.DeviceType);
                labels.Add("Label8", string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.OSVersion) ? "Null" : DeviceManager.Instance.CurrentDevice?.OSVersion);
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.BeginDetection, Labels = labels });
            }
            else if (this.Step == RepairStep.ExtractorFirmware) {
                //do nothing
            }
            else if (this.Step == RepairStep.BrushDevice) {
                // The detection text is kept only while the flag is set and the bar is at 100;
                // otherwise the in-progress text for the function is shown.
                if (_waitForConnectingTipUpdateFlag && Progress >= 100) {
                    switch (ProductFunctionHelper.CurFunctionType) {
                        case ProductFunction.RepairSystem:
                        case ProductFunction.RepairMac:
                        case ProductFunction.PreventDataRecovery:
                        case ProductFunction.Error1110: {
                                this.ProgressText = Components.LanSer.GetString("Detecting_the_xxx_device_");
                                break;
                            }
                        case ProductFunction.ResetDevice:
                        case ProductFunction.MacResetDevice: {
                                this.ProgressText = Components.LanSer.GetString("Detecting_the_xxx_device_reset");
                                break;
                            }
                        case ProductFunction.iOSDowngrade:
                        case ProductFunction.MacDowngrade: {
                                this.ProgressText = Components.LanSer.GetString("Checking_the_downgraded_device__");
                                break;
                            }
                        case ProductFunction.iOSUpgrade:
                        case ProductFunction.MacUpgrade:
                        case ProductFunction.iOSToBetaVersion: {
                                this.ProgressText = Components.LanSer.GetString("Checking_the_downgraded_device__");
                                break;
                            }
                    }
                }
                else {
                    // The format string receives the localized verb for repairing or resetting as
                    // its first argument.
                    string fixingMsg = Components.LanSer.GetString("XXX_system_please_wait_");
                    string msg = string.Empty;
                    switch (ProductFunctionHelper.CurFunctionType) {
                        case ProductFunction.RepairSystem:
                        case ProductFunction.RepairMac:
                        case ProductFunction.PreventDataRecovery:
                            msg = Components.LanSer.GetString("Repairing");
                            this.ProgressText = string.Format(fixingMsg, msg);
                            break;

                        case ProductFunction.Error1110:
                            this.ProgressText = Components.LanSer.GetString("repairing_1110_error_now");
                            break;

                        case ProductFunction.ResetDevice:
                        case ProductFunction.MacResetDevice:
                            msg = Components.LanSer.GetString("Resetting");
                            this.ProgressText = string.Format(fixingMsg, msg);
                            break;

                        case ProductFunction.iOSDowngrade:
                        case ProductFunction.MacDowngrade:
                            this.ProgressText = Components.LanSer.GetString("Downgrading_the_device_Please_wait__");
                            break;

                        case ProductFunction.iOSUpgrade:
                        case ProductFunction.MacUpgrade:
                        case ProductFunction.iOSToBetaVersion:
                            this.ProgressText = Components.LanSer.GetString("Upgrading_system_please_wait__");
                            break;
                    }
                }
            }
            // The title depends only on the function and, for repair functions, on deep or
            // standard mode; functions not listed keep their previous title.
            if (ProductFunctionHelper.CurFunctionType == ProductFunction.RepairSystem || ProductFunctionHelper.CurFunctionType == ProductFunction.RepairMac) {
                if (ParamesMgr.CurParames.IsDeepRepair) {
                    this.RepairTitle = Components.LanSer.GetString("Deep_Repair_is_in_progress_");
                }
                else {
                    this.RepairTitle = Components.LanSer.GetString("Standard_Repair_is_in_progress_");
                }
            }
            else if (ProductFunctionHelper.CurFunctionType == ProductFunction.ResetDevice || ProductFunctionHelper.CurFunctionType == ProductFunction.MacResetDevice) {
                this.RepairTitle = Components.LanSer.GetString("Resetting_");
            }
            else if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSDowngrade || ProductFunctionHelper.CurFunctionType == ProductFunction.MacDowngrade) {
                this.RepairTitle = Components.LanSer.GetString("Deep_downgrading__");
            }
            else if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSUpgrade || ProductFunctionHelper.CurFunctionType == ProductFunction.MacUpgrade || ProductFunctionHelper.CurFunctionType == ProductFunction.iOSToBetaVersion) {
                this.RepairTitle = Components.LanSer.GetString("Upgrading");
            }
            else if (ProductFunctionHelper.CurFunctionType == ProductFunction.PreventDataRecovery) {
                this.RepairTitle = Components.LanSer.GetString("antidata_recovery_repair_in_progress");
            }
            else if (ProductFunctionHelper.CurFunctionType == ProductFunction.Error1110) {
                this.RepairTitle = Components.LanSer.GetString("repairing_1110_error_now");
            }
        }
        #endregion
        
        #region CheckFirmwareFun
        /// <summary>
        /// Setting Step raises the change that UpdateString handles, which leaves the text
        /// unchanged for this step.
        /// </summary>
        private void OnExtractorBegin(object sender, EventArgs args)
        {
            Step = RepairStep.ExtractorFirmware;
        }

        /// <summary>
        /// Maps unpack percent p onto the 25 points above the current base: p = 39 with base 20
        /// gives 30. The bar is set only while the mapped value does not pass base + 25, which
        /// holds for p up to 99. The text names the file being unpacked.
        /// </summary>
        private void OnExtractorProgress(object sender, ExtractorProgressChangedEventArgs args)
        {
            double beginValue = _checkFirmwareProgress + 25;
            double endValue = _checkFirmwareProgress + (args.Progress + 1) * 25.0 / 100.0;
            if (endValue <= beginValue)
            {
                Progress = endValue;
            }
            ProgressText = string.Format(Components.LanSer.GetString("Unpacking_0__please_wait_"), args.ExtractorFileName);
        }

        /// <summary>
        /// Sends the unpack success events and raises the base by 25 (20 becomes 45 after the first
        /// unpack). Setting _autoReset last releases the wait in CheckAndExtract.
        /// </summary>
        private void OnExtractorFinished(object sender, EventArgs args)
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.FirmwareUnpakageSuccess, Label = string.Empty });

            Dictionary<string, string> labels = new Dictionary<string, string>();
            labels.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
            labels.Add("Label5", string.IsNullOrEmpty(ParamesMgr.CurParames?.FirmwareVersion) ? "Null" : ParamesMgr.CurParames?.FirmwareVersion);
            labels.Add("Label7", string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.DeviceName) ? "Null" : DeviceManager.Instance.CurrentDevice?.DeviceName);
            labels.Add("Label8", string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.OSVersion) ? "Null" : DeviceManager.Instance.CurrentDevice?.OSVersion);
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.DecompressionSucceed, Labels = labels });

            _checkFirmwareProgress += 25;
            _autoReset.Set();
        }
        #endregion CheckFirmwareFun
    }
}
