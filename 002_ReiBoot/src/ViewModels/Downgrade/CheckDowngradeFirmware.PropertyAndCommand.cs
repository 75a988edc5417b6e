/*
 * Backs a firmware-selection page in a WPF view model: it finds out which firmware packages fit
 * the connected device, picks one, checks whether that package is already in the download folder,
 * and sends the user to the repair, download or import-ready page. On activation it subscribes to
 * device, language, network and its own property-change events. It then loads device info and
 * either reuses the cached firmware list or fetches one on a background task. Property setters
 * feed OnPropertyChanged, which re-runs the download-state check and refreshes titles, so the
 * order of assignments decides what runs next. The selection is kept in the
 * DowngradeFirmwareInfoMgr and ParamesMgr singletons, which the later pages read.
 */
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using Newtonsoft.Json;
using ReiBoot.Enum;
using ReiBoot.Helper;
using Network = ReiBoot.Helper.Network;
using ReiBoot.Manager;
using ReiBoot.Manager.FirmwareInfoMgr;
using ReiBoot.Models;
using ReiBoot.ViewModels.Downgrade;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using TS.Common.Helper;
using TS.UI.Controls;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.Downgrade
{
    partial class CheckDowngradeFirmwareVM
    {
        #region Property

        protected string _firmwareTitle = string.Empty;
        protected string _downloadedTitle = string.Empty;
        protected string _connectDeviceTitle = string.Empty;
        protected string _firmwareDownloadPath = string.Empty;
        protected string _deepDowngradeVersion = string.Empty;

        /// <summary>
        /// Used only to subscribe to and unsubscribe from language changes; localized text itself
        /// is read through Components.LanSer.
        /// </summary>
        private ILanguageService _lanSer = IoC.Get<ILanguageService>();

        /// <summary>
        /// Starts at the enum's default value until a check sets it; it is read and written only
        /// through CDFState, so CanDowngrade stays in step.
        /// </summary>
        protected CheckDowngradeFirmwareState _CheckDowngradeFirmwareState;

        protected Visibility _nofirmwareTitle;
        /// <summary>
        /// Collapsed when no firmware is found in the iOSDowngrade function and Visible in the
        /// other functions; OnDeactivate puts it back to Visible.
        /// </summary>
        public Visibility NofirmwareTitle
        {
            get => _nofirmwareTitle;
            set
            {
                _nofirmwareTitle = value;
                this.RaisePropertyChanged("NofirmwareTitle");
            }
        }

        /// <summary>
        /// firmware version title
        /// </summary>
        public string FirmwareTitle
        {
            get => _firmwareTitle;
            set
            {
                _firmwareTitle = value;
                this.RaisePropertyChanged("FirmwareTitle");
            }
        }

        /// <summary>
        /// downloaded title
        /// </summary>
        public string DownloadedTitle
        {
            get => _downloadedTitle;
            set
            {
                _downloadedTitle = value;
                this.RaisePropertyChanged("DownloadedTitle");
            }
        }

        /// <summary>
        /// connected device title
        /// </summary>
        public string DeviceType
        {
            // Has no backing field and reads the current device on each get, so UpdateDeviceInfo
            // raises its change notice by name to refresh bindings.
            get => DeviceManager.Instance.CurrentDevice.DeviceType;
        }

        /// <summary>
        /// current device system version
        /// </summary>
        public string CurrentDeviceSystemVersion
        {
            get => DeviceManager.Instance.CurrentDevice.OSVersion;
        }

        /// <summary>
        /// no firmware title version
        /// </summary>
        public string NofirmwareTitleVersion
        {
            // Computed on each read from the localized template and the device OS version, so a
            // language change only has to raise this name again.
            get => string.Format(Components.LanSer.GetString("Your_current_system_version_d_is_already_the_minim"), DeviceManager.Instance.CurrentDevice.OSVersion);
        }

        /// <summary>
        /// connect device title
        /// </summary>
        public string ConnectDeviceTitle
        {
            get => _connectDeviceTitle;
            set
            {
                _connectDeviceTitle = value;
                this.RaisePropertyChanged("ConnectDeviceTitle");
            }
        }

        /// <summary>
        /// checking state
        /// </summary>
        public CheckDowngradeFirmwareState CDFState
        {
            get => _CheckDowngradeFirmwareState;
            set
            {
                // Returning early on an unchanged value means no PropertyChanged is raised, so
                // OnPropertyChanged does not re-run UpdateFirmwareTitle for a repeated state.
                if (_CheckDowngradeFirmwareState == value)
                    return;

                _CheckDowngradeFirmwareState = value;
                // CanDowngrade is derived here and nowhere else: true only for the two successful
                // states that have a firmware to use, false for Checking, CheckFailed and
                // CheckSuccessedNoFirmware.
                if (_CheckDowngradeFirmwareState == CheckDowngradeFirmwareState.CheckSuccessedNeedDownload ||
                    _CheckDowngradeFirmwareState == CheckDowngradeFirmwareState.CheckSuccessedReadyFirmware)
                    CanDowngrade = true;
                else
                    CanDowngrade = false;

                // CanDowngrade has no setter notice of its own, so its change is raised here
                // before the state itself.
                this.RaisePropertyChanged("CanDowngrade");
                this.RaisePropertyChanged("CDFState");
            }
        }

        /// <summary>
        /// Firmware DownloadPath
        /// </summary>
        public string FirmwareDownloadPath
        {
            get => _firmwareDownloadPath;
            set
            {
                _firmwareDownloadPath = value;
                this.RaisePropertyChanged("FirmwareDownloadPath");
            }
        }

        /// <summary>
        /// ipsw is Downloaded
        /// </summary>
        protected bool _isDownloaded;
        public bool IsDownloaded
        {
            get => _isDownloaded;
            set
            {
                _isDownloaded = value;
                this.RaisePropertyChanged("IsDownloaded");
            }
        }

        /// <summary>
        /// match firmware infos
        /// </summary>
        protected List<FirmwareInfo> _firmwareInfos = null;
        /// <summary>
        /// Holds the filtered, sorted list built by the update methods; it is replaced as a whole,
        /// never edited in place.
        /// </summary>
        public List<FirmwareInfo> FirmwareInfos
        {
            get => _firmwareInfos;
            set
            {
                _firmwareInfos = value;
                this.RaisePropertyChanged("FirmwareInfos");
            }
        }

        /// <summary>
        /// current selected firmware
        /// </summary>
        public FirmwareInfo CurrentSelectFirmware
        {
            // Selection lives in the DowngradeFirmwareInfoMgr singleton, so the download URL, file
            // name and size read elsewhere in this class come from the same object.
            get => DowngradeFirmwareInfoMgr.Instance.SelectDowngradeFirmwareInfo;
            set
            {
                DowngradeFirmwareInfoMgr.Instance.SelectDowngradeFirmwareInfo = value;
                // Mirrored into CurParames because RepairCommand builds the local file path from
                // CurParames.CurrentDeviceFirmwareVersion.Filename.
                ParamesMgr.CurParames.CurrentDeviceFirmwareVersion = value;
                // Raising this name makes OnPropertyChanged start a fresh download-state check and
                // rebuild the firmware title for the new selection.
                this.RaisePropertyChanged("CurrentSelectFirmware");
            }
        }

        public bool IsiOSDowngrade
        {
            get => ProductFunctionHelper.CurFunctionType == ProductFunction.iOSDowngrade;
            // The setter ignores the value and only raises the change notice, so bindings re-read
            // the getter; OnActivate raises the same notice.
            set => this.RaisePropertyChanged(nameof(IsiOSDowngrade));
        }

        /// <summary>
        /// Written only from the CDFState setter.
        /// </summary>
        public bool CanDowngrade { get; private set; } = false;

        public string DeepDowngradeVersion
        {
            get => _deepDowngradeVersion;
            set
            {
                _deepDowngradeVersion = value;
                this.RaisePropertyChanged("DeepDowngradeVersion");
            }
        }

        #endregion

        #region Command

        /// <summary>
        /// import local firmware
        /// </summary>
        public RelayCommand ImportCommand
        {
            // Each read of a command property builds a new RelayCommand; all four page commands
            // share CommandCanExecute.
            get => new RelayCommand(ImportFirmware, CommandCanExecute);
        }

        /// <summary>
        /// open firmware folder
        /// </summary>
        public RelayCommand OpenDownloadCommand
        {
            get => new RelayCommand(OpenDownload, CommandCanExecute);
        }

        /// <summary>
        /// select firmware download path
        /// </summary>
        public RelayCommand SelectDownloadCommand
        {
            get => new RelayCommand(SelectDownloadPath, CommandCanExecute);
        }

        /// <summary>
        /// go to firmware download page
        /// </summary>
        public RelayCommand DownloadCommand
        {
            get => new RelayCommand(GoDownloadPage, CommandCanExecute);
        }

        public RelayCommand RefreshFirmwareCommand
        {
            get
            {
                // Re-runs the firmware lookup for the current device without any can-execute
                // check.
                return new RelayCommand(p =>
                {
                    var productVersion = DeviceManager.Instance.CurrentDevice.ProductVersion;
                    var ecid = DeviceManager.Instance.CurrentDevice.ECID;
                    CheckFirmware(productVersion, ecid);
                });
            }
        }

        public RelayCommand CopyToDownloadCommand
        {
            get
            {
                return new RelayCommand((p =>
                {
                    // Opens the selected firmware's URL; the null-conditional passes null when
                    // nothing is selected.
                    WebSiteHelper.OpenWebSite(DowngradeFirmwareInfoMgr.Instance.SelectDowngradeFirmwareInfo?.Url);
                }), CommandCanExecute);
            }
        }


        /// <summary>
        /// The current settings to fix iOS
        /// </summary>
        public RelayCommand RepairCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // The path joins the chosen folder with the selected firmware's file name, so
                    // changing either folder or selection points to a different file.
                    var path = System.IO.Path.Combine(FirmwareDownloadPath, ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Filename);
                    // A missing file means the package is not on disk yet: the downloaded flag is
                    // cleared and the normal download flow with its disk and network checks runs
                    // instead.
                    if (!File.Exists(path))
                    {
                        IsDownloaded = false;
                        GoDownloadPage(null);
                        return;
                    }
                    // Navigation to the repair page happens only when RepairCheckLogics accepts
                    // the repair conditions; otherwise the command does nothing more.
                    RepairCheckLogics checkHanlder = new RepairCheckLogics();
                    if (checkHanlder.CheckRepairConditions())
                    {
                        ParamesMgr.CurParames.FirmwareFile = path;
                        // IsLocalFile false marks a package taken from the download folder, while
                        // ImportFirmware sets true for a file the user picked.
                        ParamesMgr.CurParames.IsLocalFile = false;
                        ParamesMgr.CurParames.FirmwareVersion = ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Version;
                        ParamesMgr.CurParames.DeviceType = DeviceType;
                        ParamesMgr.CurParames.ProductVersion = DeviceManager.Instance.CurrentDevice.ProductVersion;
                        NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/RepairView.xaml", null);
                    }
                });
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// The order matters: subscriptions come first, so the FirmwareDownloadPath assignment
        /// below already reaches OnPropertyChanged and starts the download-state check.
        /// </summary>
        public override void OnActivate()
        {
            LogHelper.WriteLog("ConnectDeviceVM OnActivate");
            // Every handler added here is removed in OnDeactivate, so an inactive page stops
            // reacting to device, language and network events.
            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
            this._lanSer.LanguageChangedEvent += OnLanguageChanged;
            this.PropertyChanged += OnPropertyChanged;
            Network.NetworkStatus.AvailabilityChanged += NetworkStatus_AvailabilityChanged;

            this.RaisePropertyChanged(nameof(IsiOSDowngrade));

            // Device info and the firmware check start before the folder is chosen; the check may
            // run on a background task and finish later.
            UpdateDeviceInfo();
            string lastsaveDir = ConfigHelper.GetAppConfig("firmware_lastSavePath");
            if (!string.IsNullOrEmpty(lastsaveDir))
            {
                try
                {
                    // A saved folder is dropped when its root no longer exists, when it is on a
                    // removable drive, or when resolving it throws, and the default below is used
                    // instead.
                    string root = DiskHelper.GetPathRoot(lastsaveDir, true);
                    if (!Directory.Exists(root))
                    {
                        lastsaveDir = string.Empty;
                    }
                    else
                    {
                        DriveInfo driveInfo = new DriveInfo(root);
                        // Example: a saved folder on a removable drive is dropped here even when
                        // the drive is plugged in.
                        if (driveInfo.DriveType == DriveType.Removable)
                            lastsaveDir = string.Empty;
                    }
                }
                catch
                {
                    lastsaveDir = string.Empty;
                }
            }
            if (string.IsNullOrEmpty(lastsaveDir))
            {
                string branName = ConfigHelper.GetAppConfig("Brand");
                if (string.IsNullOrEmpty(branName)) { branName = "Peldabex"; }
                // The default folder is "<drive with most free space>\\<Brand>\\Firmware", with
                // "Peldabex" when no Brand is configured.
                lastsaveDir = System.IO.Path.Combine(DiskHelper.GetHardDiskLargestFreeSpace(false), branName, "Firmware");
            }

            // This assignment raises FirmwareDownloadPath, which runs AsyncCheckIPSWDownloadState
            // through OnPropertyChanged.
            FirmwareDownloadPath = lastsaveDir;
            //Save the default directory
            ConfigHelper.SaveConfig("firmware_lastSavePath", FirmwareDownloadPath);

            this.RaisePropertyChanged("CurrentAppleDeviceType");
            this.RaisePropertyChanged("NofirmwareTitleVersion");
        }


        /// <summary>
        /// Leaves the page in a neutral state: the no-firmware title becomes visible and CDFState
        /// goes back to Checking, so the next activation sees a state change when its check
        /// finishes.
        /// </summary>
        public override void OnDeactivate()
        {
            NofirmwareTitle = Visibility.Visible;
            Network.NetworkStatus.AvailabilityChanged -= NetworkStatus_AvailabilityChanged;

            this.PropertyChanged -= OnPropertyChanged;
            this._lanSer.LanguageChangedEvent -= OnLanguageChanged;
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
            // Set after PropertyChanged is unsubscribed, so this reset does not trigger
            // UpdateFirmwareTitle.
            CDFState = CheckDowngradeFirmwareState.Checking;
        }


        /// <summary>
        /// Rebuilds each localized string the page shows; the titles hold formatted text and do not
        /// follow the language change on their own.
        /// </summary>
        protected void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
        {
            this.RaisePropertyChanged("NofirmwareTitleVersion");
            this.UpdateConnectDeviceTitle();
            this.UpdateFirmwareTitle();
            this.UpdateDownloadedTitle();
        }

        /// <summary>
        /// Routes this view model's own property changes to follow-up work: a new state refreshes
        /// the firmware title, a new folder or selection re-checks the disk, a new downloaded flag
        /// refreshes its title.
        /// </summary>
        protected void OnPropertyChanged(object obj, PropertyChangedEventArgs args)
        {
            if (args == null)
                return;
            if (args.PropertyName.Equals("CDFState"))
                UpdateFirmwareTitle();
            if (args.PropertyName.Equals("FirmwareDownloadPath"))
            {
                // Changing the folder can make an already downloaded package appear or disappear.
                AsyncCheckIPSWDownloadState();
            }
            if (args.PropertyName.Equals("IsDownloaded"))
            {
                UpdateDownloadedTitle();
            }
            if (args.PropertyName.Equals("CurrentSelectFirmware"))
            {
                // A new selection needs both a disk check for its file and a title with its
                // version.
                AsyncCheckIPSWDownloadState();
                UpdateFirmwareTitle();
            }

        }

        /// <summary>
        /// Retries the firmware lookup only when the network comes back, the last check failed and
        /// a device is still connected; other states are left alone.
        /// </summary>
        private void NetworkStatus_AvailabilityChanged(object sender, Network.NetworkStatusChangedArgs e)
        {
            if (e.IsAvailable)
            {
                if (CDFState == CheckDowngradeFirmwareState.CheckFailed &&
                    DeviceManager.CheckHasDeviceConnected())
                {
                    var productVersion = DeviceManager.Instance.CurrentDevice.ProductVersion;
                    var ecid = DeviceManager.Instance.CurrentDevice.ECID;
                    CheckFirmware(productVersion, ecid);
                }
            }
        }

        /// <summary>
        /// Fires on device mode changes; a disconnect while the page has a view sends the user back
        /// instead of refreshing info.
        /// </summary>
        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            // if no device connected go to entrance page
            if (!DeviceManager.CheckHasDeviceConnected() && this.View != null)
            {
                NavigationHelper.BrowseBack(string.Empty);
                return;
            }

            UpdateDeviceInfo();
        }

        /// <summary>
        /// check command can execute
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected bool CommandCanExecute(object obj)
        {
            // Returns false only when the parameter is a disabled ContentElement; a null parameter
            // or any other object allows execution.
            bool canExecuted = true;
            if ((obj is ContentElement) &&
                !(obj as ContentElement).IsEnabled)
                canExecuted = false;

            return canExecuted;
        }

        /// <summary>
        /// update device info
        /// </summary>
        protected void UpdateDeviceInfo()
        {
            // With no device connected the method does nothing, so titles and state keep their
            // previous values.
            if (DeviceManager.CheckHasDeviceConnected())
            {
                this.RaisePropertyChanged("DeviceType");
                this.RaisePropertyChanged("CurrentDeviceSystemVersion");
                UpdateConnectDeviceTitle();

                string productVersion = DeviceManager.Instance.CurrentDevice.ProductVersion;
                // An empty product version cannot be looked up, so the page goes straight to the
                // no-firmware state without a server call.
                if (string.IsNullOrEmpty(productVersion))
                {
                    CDFState = CheckDowngradeFirmwareState.CheckSuccessedNoFirmware;
                    // In the iOSDowngrade function the no-firmware title is collapsed; every other
                    // function shows it.
                    if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSDowngrade)
                    {
                        NofirmwareTitle = Visibility.Collapsed;
                    }
                    else
                    {
                        NofirmwareTitle = Visibility.Visible;
                    }
                    return;
                }

                // Switches the firmware manager to this product version before asking whether it
                // already has a list for it.
                FirmwareInfoMgr.CurFirmwareMgr.ChangeDevice(productVersion);

                // has saved local firmware info
                if (FirmwareInfoMgr.CurFirmwareMgr.HasDeviceFirmwareInfo(productVersion))
                {
                    // A cached list is filtered at once on this thread; the Mac functions use
                    // their own, simpler selection.
                    if (ProductFunctionHelper.IsMacFunction)
                        UpdateMacFirmwareInfosAndCDFSate();
                    else
                        UpdateFirmwareInfosAndCDFSate();
                }
                else
                {
                    // No cached list, so CheckFirmware fetches one on a background task.
                    var ecid = DeviceManager.Instance.CurrentDevice.ECID;
                    this.CheckFirmware(productVersion, ecid);
                }
            }
        }

        /// <summary>
        /// update firmware title
        /// </summary>
        protected void UpdateFirmwareTitle()
        {
            // Without a selection the title keeps its previous text.
            if (this.CurrentSelectFirmware == null)
                return;

            this.FirmwareTitle = string.Format(Components.LanSer.GetString("Firmware_version_number_XXX_is_ready_for_download"), this.CurrentSelectFirmware.Version);
        }

        /// <summary>
        /// update downloaded title
        /// </summary>
        protected void UpdateDownloadedTitle()
        {
            // Same guard as UpdateFirmwareTitle; the downloaded title also keeps its old text when
            // nothing is selected.
            if (this.CurrentSelectFirmware == null)
                return;

            this.DownloadedTitle = string.Format(Components.LanSer.GetString("The_firmware_package_0_is_ready"), this.CurrentSelectFirmware.Version);
        }

        #region Check firmware

        /// <summary>
        /// Looks up firmware for a product version off the UI thread; an empty version fails at
        /// once on the calling thread.
        /// </summary>
        protected void CheckFirmware(string productVersion, string ecid)
        {
            if (string.IsNullOrEmpty(productVersion))
            {
                CDFState = CheckDowngradeFirmwareState.CheckFailed;
                return;
            }

            _ = DeviceManager.Instance.CurrentDevice.State;
            // show the checking state
            // pull firmware info from server

            Task.Factory.StartNew(() =>
            {
                // Checking is set inside the task, so the page shows the busy state until the
                // lookup and filtering finish.
                CDFState = CheckDowngradeFirmwareState.Checking;

                // The outcome is judged only by whether the manager then has a list for this
                // product version; with no list the state becomes CheckFailed.
                FirmwareInfoMgr.CurFirmwareMgr.UpdateFirmwareInfo(productVersion, ecid);
                // if has get firmware info successfully
                if (FirmwareInfoMgr.CurFirmwareMgr.HasDeviceFirmwareInfo(productVersion))
                {
                    if (ProductFunctionHelper.IsMacFunction)
                        this.UpdateMacFirmwareInfosAndCDFSate();
                    else
                        this.UpdateFirmwareInfosAndCDFSate();
                }
                else
                {
                    CDFState = CheckDowngradeFirmwareState.CheckFailed;
                }
            }, new CancellationToken(), TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }

        protected void UpdateFirmwareInfosAndCDFSate()
        {
            // Both the OS version and the build are needed for the comparisons below; if either is
            // empty the check fails and no list is built.
            if (string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.OSVersion) ||
                string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.BuildVersion))
            {
                CDFState = CheckDowngradeFirmwareState.CheckFailed;
                return;
            }

            string deviceBuildId = DeviceManager.Instance.CurrentDevice?.BuildVersion;
            string deviceVersion = DeviceManager.Instance.CurrentDevice?.OSVersion;
            // Reads the list the manager holds for the device set by ChangeDevice; a null list
            // counts as a failed check.
            List<FirmwareInfo> curDeviceFirmwares = FirmwareInfoMgr.CurFirmwareMgr.CurrentDeviceFirmwareInfos;
            List<FirmwareInfo> firmwareInfos = new List<FirmwareInfo>();

            if (curDeviceFirmwares == null)
            {
                CDFState = CheckDowngradeFirmwareState.CheckFailed;
                return;
            }

            //filter not desired firmware
            foreach (var firmware in curDeviceFirmwares)
            {
                // Entries that are null or have no version are skipped in every function.
                if (firmware != null && !string.IsNullOrEmpty(firmware.Version))
                {
                    string firmwareBuildId = null;
                    //url get buildid
                    if (string.IsNullOrEmpty(firmware.BuildId))
                    {
                        //if device is ios
                        if (!string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.DeviceType))
                        {
                            // A build id is taken from the URL only for device types containing
                            // "iphone" or "ipad", compared in lower case; other devices keep an
                            // empty build id.
                            if (DeviceManager.Instance.CurrentDevice.DeviceType.ToLower().Contains("iphone") || DeviceManager.Instance.CurrentDevice.DeviceType.ToLower().Contains("ipad"))
                            {
                                if (!string.IsNullOrEmpty(firmware.Url))
                                {
                                    try
                                    {
                                        // The URL is cut by 13 characters at the end, and the text
                                        // after the last underscore that remains is taken. With no
                                        // underscore, LastIndexOf gives -1, startAt is 0 and the
                                        // whole cut URL is used.
                                        int chunk = 13;
                                        var url = firmware.Url.Remove(firmware.Url.Length - chunk, chunk);
                                        int startAt = url.LastIndexOf('_') + 1;
                                        firmwareBuildId = url.Substring(startAt, url.Length - startAt);

                                    }
                                    catch (Exception e)
                                    {
                                        // A URL shorter than 13 characters throws here; the error
                                        // is logged and the build id stays null.
                                        LogHelper.WriteLog(string.Format("GetUrlVersion is error:{0}", e));
                                    }
                                    // The result is written back onto the shared FirmwareInfo, so
                                    // later passes over the same cached list skip the URL parsing.
                                    firmware.BuildId = firmwareBuildId;
                                }
                            }
                        }
                    }
                    //Remove the previous version or older versions, and the version number is the same but the file identifier greater than the firmware
                    firmwareBuildId = firmware.BuildId;

                    // iOSUpgrade keeps firmware for which CompareNumberVersion against the device
                    // version and build is greater than 0; iOSDowngrade keeps firmware for which
                    // CompareVersion is less than 0; every other function keeps all entries.
                    if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSUpgrade)
                    {
                        if (BuildVersionHelper.CompareNumberVersion(firmware.Version, deviceVersion, firmwareBuildId, deviceBuildId) > 0)
                        {
                            firmwareInfos.Add(firmware);
                        }
                    }
                    else if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSDowngrade)
                    {
                        // The argument order differs from the upgrade branch: build ids come first
                        // here, versions first there.
                        if (BuildVersionHelper.CompareVersion(firmwareBuildId, deviceBuildId, firmware.Version, deviceVersion) < 0)
                        {
                            firmwareInfos.Add(firmware);
                        }
                    }
                    else
                        firmwareInfos.Add(firmware);
                }
            }
            //sort firmwares
            if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSUpgrade)
                BuildVersionHelper.SortVersion(ref firmwareInfos, true);
            else if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSDowngrade)
                BuildVersionHelper.SortVersion(ref firmwareInfos, false);
            else
            {
                // Other functions sort by a comparer that swaps x and y, so entries that compare
                // greater come first.
                firmwareInfos.Sort((x, y) =>
                {
                    return BuildVersionHelper.CompareNumberVersion(y.Version, x.Version, y.BuildId, x.BuildId);
                });
            }

            // The list is published before the state, and the state is set before the selection,
            // because AsyncCheckIPSWDownloadState returns early while CDFState is Checking,
            // CheckFailed or CheckSuccessedNoFirmware.
            this.FirmwareInfos = firmwareInfos;
            if (FirmwareInfos.Count > 0)
            {
                CDFState = CheckDowngradeFirmwareState.CheckSuccessedNeedDownload;
                // The first entry after sorting becomes the selection, which starts the disk check
                // and the title update through OnPropertyChanged.
                this.CurrentSelectFirmware = firmwareInfos[0];
            }
            else
            {
                CDFState = CheckDowngradeFirmwareState.CheckSuccessedNoFirmware;
                if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSDowngrade)
                    NofirmwareTitle = Visibility.Collapsed;
                else
                    NofirmwareTitle = Visibility.Visible;
            }
        }

        protected void UpdateMacFirmwareInfosAndCDFSate()
        {
            // The Mac path needs only a product version; OS version and build are not checked.
            if (string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice?.ProductVersion))
            {
                CDFState = CheckDowngradeFirmwareState.CheckFailed;
                return;
            }

            List<FirmwareInfo> curDeviceFirmwares = FirmwareInfoMgr.CurFirmwareMgr.CurrentDeviceFirmwareInfos;
            List<FirmwareInfo> firmwareInfos = new List<FirmwareInfo>();

            if (curDeviceFirmwares == null)
            {
                CDFState = CheckDowngradeFirmwareState.CheckFailed;
                return;
            }

            // MacDowngrade shows the whole list, MacUpgrade shows only its first entry; any other
            // function leaves the shown list empty.
            if (ProductFunctionHelper.CurFunctionType == ProductFunction.MacDowngrade)
            {
                firmwareInfos = curDeviceFirmwares;
            }
            else if (ProductFunctionHelper.CurFunctionType == ProductFunction.MacUpgrade)
            {
                if (curDeviceFirmwares.Count > 0)
                    firmwareInfos.Add(curDeviceFirmwares[0]);
            }
            this.FirmwareInfos = firmwareInfos;
            // State and selection follow the manager's full list, not the shown list, and the
            // first manager entry is selected.
            if (curDeviceFirmwares.Count > 0)
            {
                CDFState = CheckDowngradeFirmwareState.CheckSuccessedNeedDownload;
                this.CurrentSelectFirmware = curDeviceFirmwares[0];
            }
            else
            {
                CDFState = CheckDowngradeFirmwareState.CheckSuccessedNoFirmware;
                if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSDowngrade)
                    NofirmwareTitle = Visibility.Collapsed;
                else
                    NofirmwareTitle = Visibility.Visible;
            }
        }
        #endregion
        /// <summary>
        /// update connect device title
        /// </summary>
        protected void UpdateConnectDeviceTitle()
        {
            // No device means the connect title keeps its previous text.
            if (!DeviceManager.CheckHasDeviceConnected())
                return;

            DeviceState state = DeviceManager.Instance.CurrentDevice.State;
            
            switch (state)
            {
                // DFU mode uses its own template, or the plain "Connected" string in the Mac
                // functions; the template gets the device type as its only argument.
                case DeviceState.DfuMode:
                    string dfu = Components.LanSer.GetString("Sam_lee_iPhone_6s_is_Connected_Now_DFU_Mode_");
                    if (ProductFunctionHelper.IsMacFunction)
                        dfu = Components.LanSer.GetString("Connected");

                    ConnectDeviceTitle = string.Format(dfu, this.DeviceType);
                    break;
                // Recovery mode also formats only the device type.
                case DeviceState.RecoveryMode:
                    string recovery = Components.LanSer.GetString("iPhone_5_is_Connected_Now_Recovery_Mode_");
                    ConnectDeviceTitle = string.Format(recovery, this.DeviceType);
                    break;
                default:
                    string normal = Components.LanSer.GetString("Sam_lee_iPhone_6s_is_Connected_Now");
                    
                    string deviceName = DeviceManager.Instance.CurrentDevice.DeviceName;
                    // Names over 30 characters are cut: a 35-character name becomes its first 30
                    // characters plus "...", 33 characters in all.
                    if (deviceName.Length > 30)
                    {
                        deviceName = deviceName.Substring(0, 30) + "...";
                    }
                    ConnectDeviceTitle = string.Format(normal, this.DeviceType, deviceName);
                    break;
            }
        }

        protected void ImportFirmware(object obj)
        {
            // Opens a file picker starting in the folder of the last imported file, or in the
            // user's documents folder when none is saved.
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();

            string lastFilePath = ConfigHelper.GetAppConfig("LastOpenFilePath");
            if (string.IsNullOrEmpty(lastFilePath))
            {
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                string directory = System.IO.Path.GetDirectoryName(lastFilePath);
                dialog.InitialDirectory = directory;
            }

            // Only .ipsw files are listed, and one file can be chosen.
            dialog.Filter = "ipsw files (*.ipsw)|*.ipsw";
            dialog.FilterIndex = 2;
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // A file that does not match the selected firmware and device shows a message; a
                // Yes result sends the user to the download flow, and the file is not used.
                if (!CheckFileMatch(dialog.FileName))
                {
                    TS.UI.Controls.MessageBoxResult result = CustomMessageDialog.ShowMessage<ReiBoot.Controls.OkMessageDialog>(Components.LanSer.GetString("The_firmware_package_doesn_t_match_your_device_mod"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Information, System.Windows.Application.Current.MainWindow);
                    if (TS.UI.Controls.MessageBoxResult.Yes == result)
                    {
                            GoDownloadPage(obj);
                    }
                    return;
                }
                // save the last import directory
                ConfigHelper.SaveConfig("LastOpenFilePath", dialog.FileName);
                // The path of a matching file is saved and handed on through CurParames, with
                // IsLocalFile true, before going to the ready-firmware page.
                ParamesMgr.CurParames.FirmwareFile = dialog.FileName;
                ParamesMgr.CurParames.IsLocalFile = true;
                // The version is the selected firmware's, null when nothing is selected.
                ParamesMgr.CurParames.FirmwareVersion = CurrentSelectFirmware?.Version;
                ParamesMgr.CurParames.DeviceType = DeviceType;
                ParamesMgr.CurParames.ProductVersion = DeviceManager.Instance.CurrentDevice.ProductVersion;
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ReadyFirmwareView.xaml", null);
            }
        }

        /// <summary>
        /// open download
        /// </summary>
        /// <param name="obj"></param>
        private void OpenDownload(object obj)
        {
            // Opens the folder in Explorer only when it exists; the quotes keep paths with spaces
            // together as one argument.
            string downloadPath = this.FirmwareDownloadPath;
            if (Directory.Exists(downloadPath))
            {
                Process.Start("explorer", "\"" + downloadPath + "\"");
            }
        }

        /// <summary>
        /// select download path
        /// </summary>
        /// <param name="obj"></param>
        protected void SelectDownloadPath(object obj)
        {
            // The picker starts at the current folder.
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.SelectedPath = this.FirmwareDownloadPath;
            if (DialogResult.OK == dialog.ShowDialog())
            {
                // Choosing the same folder again changes nothing and saves nothing.
                if (dialog.SelectedPath != this.FirmwareDownloadPath)
                {
                    // The assignment raises FirmwareDownloadPath, so the download state is
                    // re-checked for the new folder.
                    this.FirmwareDownloadPath = dialog.SelectedPath;
                    // save the dialog when select new
                    ConfigHelper.SaveConfig("firmware_lastSavePath", this.FirmwareDownloadPath);
                }
            }
        }
        
        /// <summary>
        /// Runs its checks in order and stops at the first that fails, with a message: the folder
        /// must be writable, it must not be FAT32, it must have room, and the network must be up.
        /// </summary>
        protected void GoDownloadPage(object obj)
        {
            // Free space is read before the folder may be created below.
            long freeSpace = DiskHelper.GetSpecifyDirectoryFreeSpace(this.FirmwareDownloadPath);
            // Fallback size 2^32 = 4,294,967,296 is kept when the selection is null or its Size
            // does not parse; the space check then asks for 10,737,418,240.
            double firmwareSize = Math.Pow(2, 32);
            try
            {
                firmwareSize = double.Parse(DowngradeFirmwareInfoMgr.Instance.SelectDowngradeFirmwareInfo.Size);
            }
            catch { }

            //判断文件夹是否可写
            bool IsFolderWriteable = false;
            // Writability is tested by creating the folder if needed, then creating, flushing,
            // closing and deleting a file with a GUID name; any exception leaves the folder marked
            // not writable.
            try
            {
                string folder = this.FirmwareDownloadPath;
                if (!Directory.Exists(folder)) { Directory.CreateDirectory(folder); }
                string filename = Path.Combine(folder, Guid.NewGuid().ToString());
                var file = File.Create(filename, 1);
                file.Flush();
                file.Close();
                // The flag is set only once the test file is seen on disk, and the file is removed
                // again.
                if (File.Exists(filename))
                {
                    IsFolderWriteable = true;
                    File.Delete(filename);
                }
            }
            catch
            {
            }

            if (!IsFolderWriteable)
            {
                CustomMessageDialog.ShowMessage<ReiBoot.Controls.OkMessageDialog>(Components.LanSer.GetString("This_storage_path_is_not_writable_please_change_th"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Information, System.Windows.Application.Current.MainWindow);
                return;
            }

            //Determine whether FAT32, prompt for download need to be greater than 4G, the system is not downloaded
            try
            {
                // The file system is read from the path; a FAT32 volume stops the download, while
                // an error reading the drive is ignored and the checks go on.
                DriveInfo drive = new DriveInfo(FirmwareDownloadPath);
                if (drive.DriveFormat.Equals("fat32", StringComparison.InvariantCultureIgnoreCase))
                {
                    CustomMessageDialog.ShowMessage<ReiBoot.Controls.OkMessageDialog>(Components.LanSer.GetString("The_disk_you_choose_to_store_the_firmware_package_"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Information, System.Windows.Application.Current.MainWindow);
                    return;
                }
            }
            catch { }
            //判断本地磁盘是否足够
            double needFreeSpace = firmwareSize * 2.5;
            // The folder must hold 2.5 times the package size. Example: Size 5,000,000,000 needs
            // 12,500,000,000 free; the message shows the first character of the path, such as 'D'
            // for a path starting "D:\".
            if (freeSpace < needFreeSpace)
            {
                PublicTipsHelper.ShowFreeSpace(string.Format(Components.LanSer.GetString("The_repair_failed_due_to_insufficient_storage_on_X"), FirmwareDownloadPath[0], needFreeSpace.ToStorage()));
                return;
            }

            // The network is checked last, after the disk checks.
            bool isNetworkAvailable = Network.NetworkStatus.IsAvailable;
            LogHelper.WriteLog(string.Format("network：{0}", isNetworkAvailable));
            if (!isNetworkAvailable)
            {
                LogHelper.WriteLog("No network");
                CustomMessageDialog.ShowMessage<ReiBoot.Controls.OkMessageDialog>(Components.LanSer.GetString("Failed_to_download_firmware_package_Please_check_y"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Information, System.Windows.Application.Current.MainWindow);
                return;
            }

            // Using remote download
            ParamesMgr.CurParames.IsLocalFile = false;
            // The folder and URL for the download page go through DownloadParamesMgr, the version
            // and device through CurParames, with IsLocalFile false.
            DownloadParamesMgr.Instance.LocalSavePath = FirmwareDownloadPath;
            DownloadParamesMgr.Instance.DownloadUrl = DowngradeFirmwareInfoMgr.Instance.SelectDowngradeFirmwareInfo?.Url;
            ParamesMgr.CurParames.FirmwareVersion = CurrentSelectFirmware?.Version;
            ParamesMgr.CurParames.DeviceType = DeviceType;
            ParamesMgr.CurParames.ProductVersion = DeviceManager.Instance.CurrentDevice?.ProductVersion;
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/DownloadFirmwareView.xaml", null);
        }

        /// <summary>
        /// check file match
        /// </summary>
        /// <param name="ipsw"></param>
        /// <returns></returns>
        protected bool CheckFileMatch(string ipsw)
        {
            // Returns true only when the package opens as valid, its version equals the selected
            // firmware's converted version, and one of its product types equals the device's
            // ProductVersion.
            bool Match = false;
            try
            {
                // An invalid package returns false at once, before any version comparison.
                var ipswmager = new ipswInfoManager(ipsw);
                if (!ipswmager.IsValid)
                {
                    //Damaged firmware
                    return false;
                }

                // The selected version goes through VersionHelper.VersionConvert before it is
                // compared with the package's version.
                if (VersionHelper.VersionConvert(this.CurrentSelectFirmware.Version) != ipswmager.FirmwareVersion)
                {
                    //Version number does not match
                    return false;
                }

                // The loop stops at the first matching product type; with no match Match stays
                // false.
                foreach (var item in ipswmager.ProductTypes)
                {
                    if (item.Equals(DeviceManager.Instance.CurrentDevice.ProductVersion))
                    {
                        Match = true;
                        break;
                    }
                }
            }
            catch
            {
                return true;
            }

            return Match;

        }

        #region Check firmware download state

        /// <summary>
        /// async check firmware exist
        /// </summary>
        protected void AsyncCheckIPSWDownloadState()
        {
            // When no firmware is on offer, the file is not looked for and IsDownloaded is
            // cleared; the analytics event with label "none" goes out only for
            // CheckSuccessedNoFirmware.
            if (CheckDowngradeFirmwareState.CheckFailed == CDFState ||
                CheckDowngradeFirmwareState.Checking == CDFState ||
                CheckDowngradeFirmwareState.CheckSuccessedNoFirmware == CDFState)
            {
                this.IsDownloaded = false;
                if (CheckDowngradeFirmwareState.CheckSuccessedNoFirmware == CDFState)
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = IsiOSDowngrade ? GAAction.ContinueDowngradePageDownloadStatus : GAAction.UpdatePageDownloadStatus, Label = "none" });
                }
                return;
            }

            // The file check runs on a background task; its result sets IsDownloaded, which
            // refreshes the downloaded title, and sets CDFState, which refreshes the firmware
            // title and CanDowngrade.
            Task.Factory.StartNew(() =>
            {
                if (CheckFolderHaveIPSW(this.FirmwareDownloadPath))
                {
                    this.IsDownloaded = true;
                    // ReadyFirmware and NeedDownload both keep CanDowngrade true; they differ in
                    // the IsDownloaded flag and the analytics labels "ready" and "downloadable".
                    CDFState = CheckDowngradeFirmwareState.CheckSuccessedReadyFirmware;
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = IsiOSDowngrade ? GAAction.ContinueDowngradePageDownloadStatus : GAAction.UpdatePageDownloadStatus, Label = "ready" });
                }
                else
                {
                    this.IsDownloaded = false;
                    CDFState = CheckDowngradeFirmwareState.CheckSuccessedNeedDownload;
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = IsiOSDowngrade ? GAAction.ContinueDowngradePageDownloadStatus : GAAction.UpdatePageDownloadStatus, Label = "downloadable" });
                }
            }, new CancellationToken(), TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }

        /// <summary>
        /// check folder exist specify firmware
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        protected bool CheckFolderHaveIPSW(string folder)
        {
            // Reports whether the selected package is complete in the folder; no selection, a
            // missing file or a size mismatch gives false.
            try
            {
                if (DowngradeFirmwareInfoMgr.Instance.SelectDowngradeFirmwareInfo == null)
                    return false;

                // Looks only for the selected firmware's exact file name in the given folder.
                string ipsw = System.IO.Path.Combine(folder, DowngradeFirmwareInfoMgr.Instance.SelectDowngradeFirmwareInfo.Filename);
                if (!File.Exists(ipsw))
                {
                    return false;
                }
                else
                {
                    FileInfo info = new FileInfo(ipsw);
                    long length = 0;
                    // A Size that does not parse leaves length 0, which makes the file count as
                    // not downloaded even when it exists.
                    long.TryParse(DowngradeFirmwareInfoMgr.Instance.SelectDowngradeFirmwareInfo.Size, out length);
                    // Example: Size "5000" with a 5000-byte file gives true; a 4999-byte file,
                    // such as a partial download, gives false.
                    if (length != 0 && info.Length == length)
                        return true;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(string.Format("CheckFolderHaveIPSW：{0}", e));
            }
            return false;
        }
        #endregion
        #endregion
    }
}
