/*
 * Drives the page where the user connects a device, puts it into recovery or DFU mode, chooses
 * firmware and then downloads, imports or repairs with it. OnActivate attaches handlers for
 * device-mode, language, network and this object's own PropertyChanged events, and OnDeactivate
 * removes them. While the page is active, a CFState change refreshes the firmware title and
 * re-checks the folder, which sets IsDownloaded, which rebuilds the downloaded title. Device and
 * firmware choices are read from and written to ParamesMgr.CurParames and
 * DeviceManager.Instance.CurrentDevice, which later pages share. Firmware lookup and the on-disk
 * check run on thread-pool tasks, and most actions and mode changes also send GA messages labelled
 * by ProductFunctionHelper.CurFunctionType.
 */
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using iTunesRepairCommon.Helpers;
using ReiBoot.Controls;
using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Helper.Network;
using ReiBoot.Manager;
using ReiBoot.Manager.FirmwareInfoMgr;
using ReiBoot.Models;
using ReiBoot.View.ProblemGuide;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using TS.Common.Helper;
using TS.UI.Controls;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.FixiOS
{
    /// <summary>
    /// View model for the connect-device view. Every command property builds a new RelayCommand
    /// each time it is read, so the commands hold no state of their own; all state lives in the
    /// fields below or in the shared parameter objects.
    /// </summary>
    class ConnectDeviceVM : ViewModelBase
    {
        #region Property

        #region ForPage
        /// <summary>
        /// Selects which guide or firmware panel the view shows. It starts on the recovery guide
        /// and is switched by UpdateDeviceInfo and by the ToDFU and ToRecovery commands.
        /// </summary>
        protected ConnectDevicePage _pageType = ConnectDevicePage.RecoveryGuide;

        /// <summary>
        /// The value is stored in the shared parameters rather than in this object, so the choice
        /// carries over to other pages. The setter also resets the tab to 0, and it raises
        /// RecoveryPageTemplate because the template key embeds the device type.
        /// </summary>
        public AppleDevice CurrentAppleDeviceType
        {
            get { return ParamesMgr.CurParames.CurrentAppleDeviceType; }
            set
            {
                SelectedTabIndex = 0;
                ParamesMgr.CurParames.CurrentAppleDeviceType = value;
                this.RaisePropertyChanged("RecoveryPageTemplate");
                this.RaisePropertyChanged("CurrentAppleDeviceType");
            }
        }

        /// <summary>
        /// The setter raises PageType even when the value does not change. OnPropertyChanged turns
        /// that notification into a GA message when the new value is RecoveryGuide or DFUGuide, so
        /// setting the same guide again sends the message again.
        /// </summary>
        public ConnectDevicePage PageType
        {
            get
            {
                return _pageType;
            }
            protected set
            {
                _pageType = value;
                this.RaisePropertyChanged("PageType");
            }
        }

        protected string _recoveryPageTemplate;
        /// <summary>
        /// The template key is built as "&lt;device type&gt;_&lt;deactivation flag&gt;"; for
        /// example, an iPhone with the deactivation page off gives "iPhone_False". The getter
        /// ignores the stored field, so only those two inputs change the result.
        /// </summary>
        public string RecoveryPageTemplate
        {
            get
            {
                return $"{this.CurrentAppleDeviceType}_{this.IsDeviceDeactivation}";
            }
            set
            {
                _recoveryPageTemplate = value;
                this.RaisePropertyChanged("RecoveryPageTemplate");
            }
        }

        protected bool _isDeviceDeactivation;
        /// <summary>
        /// Also raises RecoveryPageTemplate, because this flag is the second part of that key.
        /// OnActivate and OnDeactivate both reset it to false, so the deactivation variant never
        /// survives leaving the page.
        /// </summary>
        public bool IsDeviceDeactivation
        {
            get
            {
                return _isDeviceDeactivation;
            }
            protected set
            {
                _isDeviceDeactivation = value;
                this.RaisePropertyChanged("IsDeviceDeactivation");
                this.RaisePropertyChanged("RecoveryPageTemplate");
            }
        }

        protected int _selectedTabIndex;
        /// <summary>
        /// Reset to 0 whenever the device type changes and on every activation, so a tab index from
        /// one device's layout is not reused for another device.
        /// </summary>
        public int SelectedTabIndex
        {
            get
            {
                return _selectedTabIndex;
            }
            protected set
            {
                _selectedTabIndex = value;
                this.RaisePropertyChanged("SelectedTabIndex");
            }
        }

        /// <summary>
        /// Starts as shown. UpdateFirmwaresComboBoxState changes it on activation and after each
        /// device-mode change, and hides it only for Mac functions.
        /// </summary>
        protected bool _isShowFirmwaresComboBox = true;

        public bool IsShowFirmwaresComboBox
        {
            get
            {
                return _isShowFirmwaresComboBox;
            }
            set
            {
                _isShowFirmwaresComboBox = value;
                this.RaisePropertyChanged("IsShowFirmwaresComboBox");
            }
        }

        /// <summary>
        /// Set in UpdateDeviceInfo from MacHandleHelper.CheckIsMacChipDevice, using the connected
        /// device's product version, and only when a device is connected with a non-empty product
        /// version.
        /// </summary>
        protected bool _isM1M2Mac;
        public bool IsM1M2Mac
        {
            get
            {
                return _isM1M2Mac;
            }
            set
            {
                _isM1M2Mac = value;
                this.RaisePropertyChanged("IsM1M2Mac");
            }
        }

        /// <summary>
        /// Read-only view of the shared deep-repair flag. OnActivate raises it so that bindings
        /// pick up a mode chosen on an earlier page.
        /// </summary>
        public bool IsDeepRepair
        {
            get
            {
                return ParamesMgr.CurParames.IsDeepRepair;
            }
        }

        /// <summary>
        /// Device types offered on the guide when nothing is connected. Mac is not in this list;
        /// UpdateDeviceInfo sets Mac directly for Mac functions.
        /// </summary>
        protected List<AppleDevice> _appleDeviceList = new List<AppleDevice>()
        {
            AppleDevice.iPhone,
            AppleDevice.iPad,
            AppleDevice.iPod,
            AppleDevice.AppleTV,
        };
        public List<AppleDevice> AppleDeviceList
        {
            get
            {
                return _appleDeviceList;
            }
        }

        #endregion

        #region ForCheckFirmware
        protected CheckFirmwareState _checkFirmwareState;

        /// <summary>
        /// Setting this also derives BtnDownloadEnable: it is true only for CheckSuccessed and
        /// false for Checking, CheckFailed or any other state. Both notifications are raised after
        /// the field changes, and through OnPropertyChanged the change refreshes the firmware title
        /// and re-checks the download folder.
        /// </summary>
        public CheckFirmwareState CFState
        {
            get
            {
                return _checkFirmwareState;
            }
            set
            {
                _checkFirmwareState = value;

                if (_checkFirmwareState == CheckFirmwareState.CheckSuccessed)
                {
                    _btnDownloadEnable = true;
                }
                else
                {
                    _btnDownloadEnable = false;
                }
                this.RaisePropertyChanged("BtnDownloadEnable");
                this.RaisePropertyChanged("CFState");
            }
        }

        /// <summary>
        /// Read straight from the current device on every access. UpdateDeviceInfo raises this and
        /// CurrentDeviceSystemVersion after a device connects, so bindings re-read them.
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

        /// <summary>
        /// Filled by UpdateConnectDeviceTitle only while a device is connected; otherwise it keeps
        /// its previous text.
        /// </summary>
        protected string _connectDeviceTitle = string.Empty;
        public string ConnectDeviceTitle
        {
            get
            {
                return _connectDeviceTitle;
            }
            set
            {
                _connectDeviceTitle = value;
                this.RaisePropertyChanged("ConnectDeviceTitle");
            }
        }

        /// <summary>
        /// Built by UpdateFirmwareTitle only after a successful firmware lookup; otherwise it stays
        /// empty or keeps its last value.
        /// </summary>
        protected string _firmwareTitle = string.Empty;
        public string FirmwareTitle
        {
            get
            {
                return _firmwareTitle;
            }
            set
            {
                _firmwareTitle = value;
                this.RaisePropertyChanged("FirmwareTitle");
            }
        }

        /// <summary>
        /// Stays empty until IsDownloaded first becomes true; UpdateDownloadedTitle never clears
        /// it.
        /// </summary>
        protected string _downloadedTitle = string.Empty;
        public string DownloadedTitle
        {
            get
            {
                return _downloadedTitle;
            }
            set
            {
                _downloadedTitle = value;
                this.RaisePropertyChanged("DownloadedTitle");
            }
        }

        protected List<FirmwareInfo> _firmwareInfos;
        /// <summary>
        /// Backs the firmware picker. UpdateFirmwareInfosAndCDFSate replaces the whole list instead
        /// of editing it in place, so the single notification is enough for the view to refresh.
        /// </summary>
        public List<FirmwareInfo> FirmwareInfos
        {
            get
            {
                return _firmwareInfos;
            }
            set
            {
                _firmwareInfos = value;
                this.RaisePropertyChanged("FirmwareInfos");
            }
        }

        /// <summary>
        /// Backed by the shared parameters, so the download, repair and import paths all read the
        /// same selection. Changing it starts an on-disk check and a title refresh through
        /// OnPropertyChanged.
        /// </summary>
        public FirmwareInfo CurrentSelectFirmware
        {
            get { return ParamesMgr.CurParames.CurrentDeviceFirmwareVersion; }
            set
            {
                ParamesMgr.CurParames.CurrentDeviceFirmwareVersion = value;
                RaisePropertyChanged("CurrentSelectFirmware");
            }
        }

        protected string _firmwareVersion = string.Empty;
        /// <summary>
        /// Copied from the selected firmware's Version by UpdateFirmwareTitle. It is then passed to
        /// the shared parameters before a repair, an import or a download, and CheckFileMatch
        /// compares it with the imported file.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                return _firmwareVersion;
            }
            set
            {
                _firmwareVersion = value;
                this.RaisePropertyChanged("FirmwareVersion");
            }
        }

        /// <summary>
        /// True for both the iOS and the Mac reset functions. The setter ignores its value and only
        /// raises a notification, so bindings re-read the computed getter.
        /// </summary>
        public bool IsResetDevice
        {
            get
            {
                return ProductFunctionHelper.CurFunctionType == ProductFunction.ResetDevice ||
                    ProductFunctionHelper.CurFunctionType == ProductFunction.MacResetDevice;
            }
            set
            {
                RaisePropertyChanged("IsResetDevice");
            }
        }

        #endregion

        #region 下载固件

        protected string _firmwareDownloadPath = string.Empty;
        /// <summary>
        /// Folder where the firmware is expected or will be downloaded, chosen in OnActivate or
        /// SelectDownloadPath. Each change makes OnPropertyChanged re-check whether the selected
        /// firmware file is already there.
        /// </summary>
        public string FirmwareDownloadPath
        {
            get
            {
                return _firmwareDownloadPath;
            }
            set
            {
                _firmwareDownloadPath = value;
                this.RaisePropertyChanged("FirmwareDownloadPath");
            }
        }



        protected bool _btnDownloadEnable = false;
        /// <summary>
        /// Has no setter: only the CFState setter writes the backing field and raises this name, so
        /// the button follows the lookup state.
        /// </summary>
        public bool BtnDownloadEnable
        {
            get
            {
                return _btnDownloadEnable;
            }
        }
        protected bool _isDownloaded = false;
        /// <summary>
        /// Set by AsyncCheckIPSWDownloadState, and set to false by RepairCommand when the file has
        /// vanished. A change to true rebuilds DownloadedTitle.
        /// </summary>
        public bool IsDownloaded
        {
            get
            {
                return _isDownloaded;
            }
            set
            {
                _isDownloaded = value;
                this.RaisePropertyChanged("IsDownloaded");
            }
        }
        
        /// <summary>
        /// True only after ImportFirmware has accepted a file the user picked. RepairCommand uses
        /// it to label messages as an import or a download, and clears it after opening the repair
        /// view.
        /// </summary>
        private bool _isUserImport = false;

        #endregion

        #region 修复固件
        protected string _strBtnText = "";
        /// <summary>
        /// Text of the action button, chosen by UpdateBtnString from the current function and the
        /// deep-repair flag.
        /// </summary>
        public string StrBtnText
        {
            get
            {
                return _strBtnText;
            }
            set
            {
                _strBtnText = value;
                this.RaisePropertyChanged("StrBtnText");
            }
        }

        #endregion
        #endregion

        #region 切换到 恢复、DFU页面

        /// <summary>
        /// 进入DFU
        /// </summary>
        public RelayCommand ToDFUCommand
        {
            get
            {
                // Switching PageType first sends the DFU-guide GA message through
                // OnPropertyChanged. The switch then adds a ModePageClick message whose Label0
                // names the function. ResetDevice and iOSToBetaVersion send it only in deep mode,
                // and MacResetDevice and unlisted functions send nothing more.
                return new RelayCommand((p) =>
                {
                    PageType = ConnectDevicePage.DFUGuide;

                    var repairMethod = "";
                    Dictionary<string, string> labelDic = new Dictionary<string, string>();
                    switch (ProductFunctionHelper.CurFunctionType)
                    {
                        case ProductFunction.RepairSystem:
                            repairMethod = IsDeepRepair ? "DeepRe" : "StandardRe";
                            labelDic.Add("Label0", repairMethod);
                            labelDic.Add("Label1", "EnterDFUMode");
                            GAMessageEx gameRepair = new GAMessageEx
                            {
                                EnumAction = GAAction.ModePageClick,
                                Labels = labelDic,
                            };
                            GA.GetInstance().SendMessageToGA(gameRepair);
                            break;
                        case ProductFunction.ResetDevice:
                            if (IsDeepRepair)
                            {
                                repairMethod = "Factory_Configuration";
                                labelDic.Add("Label0", repairMethod);
                                labelDic.Add("Label1", "EnterDFUMode");
                                GAMessageEx gameReset = new GAMessageEx
                                {
                                    EnumAction = GAAction.ModePageClick,
                                    Labels = labelDic,
                                };
                                GA.GetInstance().SendMessageToGA(gameReset);
                            }
                            break;
                        case ProductFunction.iOSToBetaVersion:
                            if (IsDeepRepair)
                            {
                                repairMethod = "Explorebeta";
                                labelDic.Add("Label0", repairMethod);
                                labelDic.Add("Label1", "EnterDFUMode");
                                GAMessageEx gameUpgrade = new GAMessageEx
                                {
                                    EnumAction = GAAction.ModePageClick,
                                    Labels = labelDic,
                                };
                                GA.GetInstance().SendMessageToGA(gameUpgrade);
                            }
                            break;
                        case ProductFunction.PreventDataRecovery:
                            labelDic.Add("Label0", "Antidata");
                            labelDic.Add("Label1", "EnterDFUMode");
                            GAMessageEx gameProtect = new GAMessageEx
                            {
                                EnumAction = GAAction.ModePageClick,
                                Labels = labelDic,
                            };
                            GA.GetInstance().SendMessageToGA(gameProtect);
                            break;
                        case ProductFunction.Error1110:
                            labelDic.Add("Label0", "1110_Error");
                            labelDic.Add("Label1", "EnterDFUMode");
                            GAMessageEx game1110 = new GAMessageEx
                            {
                                EnumAction = GAAction.ModePageClick,
                                Labels = labelDic,
                            };
                            GA.GetInstance().SendMessageToGA(game1110);
                            break;
                        case ProductFunction.MacResetDevice:
                            break;
                    }
                }, null);
            }
        }

        /// <summary>
        /// 进入Recovery
        /// </summary>
        public RelayCommand ToRecoveryCommand
        {
            get
            {
                // Follows the same pattern as ToDFUCommand, with Label1 "EnterRecovery". Here only
                // RepairSystem, ResetDevice and iOSToBetaVersion send a ModePageClick message, so
                // other functions send only the page-open message.
                return new RelayCommand((p) =>
                {
                    PageType = ConnectDevicePage.RecoveryGuide;

                    var repairMethod = "";
                    Dictionary<string, string> labelDic = new Dictionary<string, string>();
                    switch (ProductFunctionHelper.CurFunctionType)
                    {
                        case ProductFunction.RepairSystem:
                            repairMethod = IsDeepRepair ? "DeepRe" : "StandardRe";
                            labelDic.Add("Label0", repairMethod);
                            labelDic.Add("Label1", "EnterRecovery");
                            GAMessageEx gameRepair = new GAMessageEx
                            {
                                EnumAction = GAAction.ModePageClick,
                                Labels = labelDic,
                            };
                            GA.GetInstance().SendMessageToGA(gameRepair);
                            break;
                        case ProductFunction.ResetDevice:
                            if (IsDeepRepair)
                            {
                                repairMethod = "Factory_Configuration";
                                labelDic.Add("Label0", repairMethod);
                                labelDic.Add("Label1", "EnterRecovery");
                                GAMessageEx gameReset = new GAMessageEx
                                {
                                    EnumAction = GAAction.ModePageClick,
                                    Labels = labelDic,
                                };
                                GA.GetInstance().SendMessageToGA(gameReset);
                            }
                            break;
                        case ProductFunction.iOSToBetaVersion:
                            if (IsDeepRepair)
                            {
                                repairMethod = "Explorebeta";
                                labelDic.Add("Label0", repairMethod);
                                labelDic.Add("Label1", "EnterRecovery");
                                GAMessageEx gameUpgrade = new GAMessageEx
                                {
                                    EnumAction = GAAction.ModePageClick,
                                    Labels = labelDic,
                                };
                                GA.GetInstance().SendMessageToGA(gameUpgrade);
                            }
                            break;
                    }
                }, null);
            }
        }

        #endregion

        #region 操作固件

        /// <summary>
        /// 刷新获取固件最新版本
        /// </summary>
        public RelayCommand RefreshFirmwareCommand
        {
            get
            {
                // Re-runs the firmware lookup for the current device. CheckFirmware sets CFState
                // to CheckFailed at once when the product version is empty.
                return new RelayCommand((p) =>
                {
                    string productVersion = DeviceManager.Instance.CurrentDevice.ProductVersion;
                    string ecid = DeviceManager.Instance.CurrentDevice.ECID;
                    CheckFirmware(productVersion, ecid);
                }, null);
            }
        }

        /// <summary>
        /// 打开下载页面
        /// </summary>
        public RelayCommand OpenDownloadCommand
        {
            get
            {
                // Enabled unless the command parameter is a disabled ContentElement; see
                // CommandCanExecute.
                return new RelayCommand(OpenDownload, CommandCanExecute);
            }
        }

        /// <summary>
        /// 复制并跳转下载页面
        /// </summary>
        public RelayCommand CopyToDownloadCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // Opens the selected firmware's URL; the null-conditional passes null when
                    // nothing is selected. The Begin_Download message labels the source
                    // "BrowserDownload", which separates it from the "ClickDownload" label sent by
                    // GoDownloadPage.
                    WebSiteHelper.OpenWebSite(ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Url);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx()
                    {
                        EnumAction = GAAction.R_CopyTheFirmware002,
                        Label = string.Empty
                    });
                    Dictionary<string, string> labelDic = new Dictionary<string, string>();
                    labelDic.Add("Label0", $"{ProductFunctionHelper.CurFunctionType}");
                    labelDic.Add("Label2", "BrowserDownload");
                    labelDic.Add("Label5", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version ?? "");
                    GAMessageEx game = new GAMessageEx
                    {
                        EnumAction = GAAction.Begin_Download,
                        Labels = labelDic,
                    };
                    GA.GetInstance().SendMessageToGA(game);
                }, CommandCanExecute);
            }
        }

        /// <summary>
        /// 导入固件
        /// </summary>
        public RelayCommand ImportFirmwareCommand
        {
            get
            {
                return new RelayCommand(ImportFirmware, CommandCanExecute);
            }
        }

        #endregion

        #region 下载固件界面逻辑

        /// <summary>
        /// 保存路径勾选
        /// </summary>
        public RelayCommand SelectDownloadCommand
        {
            get
            {
                // Opens a folder picker through SelectDownloadPath. A new folder triggers the
                // firmware check again through the FirmwareDownloadPath notification.
                return new RelayCommand(SelectDownloadPath, CommandCanExecute);
            }
        }

        /// <summary>
        /// 下载按钮
        /// </summary>
        public RelayCommand DownloadCommand
        {
            get
            {
                // GoDownloadPage runs the write, FAT32, free-space and network checks before
                // leaving for the download view.
                return new RelayCommand(GoDownloadPage, CommandCanExecute);
            }
        }
        #endregion

        #region 修复固件界面逻辑

        /// <summary>
        /// 修复按钮901
        /// </summary>
        public RelayCommand RepairCommand
        {
            get
            {
                // The flow is: send per-function click messages, check that the firmware file
                // exists in the download folder, ask RepairCheckLogics whether repair may start,
                // copy device and firmware details into the shared parameters, send the
                // begin-repair messages, then open the repair view. In this first switch only
                // PreventDataRecovery and Error1110 send a click message.
                return new RelayCommand((p) =>
                {
                    var productFunction = string.Empty;
                    Dictionary<string, string> labelDic1 = new Dictionary<string, string>();
                    switch (ProductFunctionHelper.CurFunctionType)
                    {
                        case ProductFunction.PreventDataRecovery:
                            labelDic1.Add("Label2", _isUserImport ? "ImportFile" : "DownloadFile");
                            labelDic1.Add("Label5", ParamesMgr.CurParames?.FirmwareVersion);
                            GAMessageEx antidataMessage = new GAMessageEx
                            {
                                EnumAction = GAAction.Click_Antidata,
                                Labels = labelDic1
                            };
                            GA.GetInstance().SendMessageToGA(antidataMessage);
                            break;
                        case ProductFunction.Error1110:
                            labelDic1.Add("Label2", _isUserImport ? "ImportFile" : "DownloadFile");
                            labelDic1.Add("Label5", ParamesMgr.CurParames?.FirmwareVersion);
                            GAMessageEx gameRepair1110 = new GAMessageEx
                            {
                                EnumAction = GAAction.Click_1110,
                                Labels = labelDic1
                            };
                            GA.GetInstance().SendMessageToGA(gameRepair1110);
                            break;
                    }

                    //判断固件损坏 不存在 等 
                    string firmwareFile = Path.Combine(this.FirmwareDownloadPath, ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Filename);
                    // The expected file is the download folder joined with the firmware Filename;
                    // for example, "D:\x\Firmware" and "a.ipsw" give "D:\x\Firmware\a.ipsw". When
                    // the file is gone, the page falls back to the download path, which runs the
                    // disk and network checks again.
                    if (!File.Exists(firmwareFile))
                    {
                        this.IsDownloaded = false;
                        this.GoDownloadPage(null);
                        return;
                    }
                    // When CheckRepairConditions returns false, nothing below runs and the shared
                    // parameters stay as they were.
                    RepairCheckLogics check = new RepairCheckLogics();
                    if (check.CheckRepairConditions())
                    {
                        ParamesMgr.CurParames.FirmwareFile = firmwareFile;
                        // IsLocalFile false marks the file as one found in the download folder.
                        // ImportFirmware sets it to true for a file the user picked.
                        ParamesMgr.CurParames.IsLocalFile = false;
                        ParamesMgr.CurParames.FirmwareVersion = this.FirmwareVersion;
                        ParamesMgr.CurParames.DeviceType = this.DeviceType;
                        ParamesMgr.CurParames.ProductVersion = DeviceManager.Instance.CurrentDevice.ProductVersion;


                        //GA修复开始
                        if (Equals(ProductFunction.RepairSystem, ProductFunctionHelper.CurFunctionType))
                        {
                            //记录GA
                            var deepRepair = ParamesMgr.CurParames.IsDeepRepair ? "Deep" : "Stand";
                            // The label format is "<Deep|Stand>_<Input|Download>_<version>"; for
                            // example, a deep repair from a downloaded 16.1 file gives
                            // "Deep_Download_16.1".
                            var downloads = this._isUserImport ? "Input" : "Download";
                            GA.GetInstance().SendMessageToGA(new GAMessageEx
                            {
                                EnumAction = GAAction.BeginRepair,
                                Label = deepRepair + "_" + downloads + "_" + this.FirmwareVersion
                            });
                        }
                        // The messages in this switch carry an empty label dictionary, and only
                        // PreventDataRecovery and Error1110 send one.
                        Dictionary<string, string> labelDic = new Dictionary<string, string>();
                        switch (ProductFunctionHelper.CurFunctionType)
                        {
                            case ProductFunction.PreventDataRecovery:
                                GA.GetInstance().SendMessageToGA(new GAMessageEx
                                {
                                    EnumAction = GAAction.Begin_AntiRepair,
                                    Labels = labelDic,
                                });
                                break;
                            case ProductFunction.Error1110:
                                GA.GetInstance().SendMessageToGA(new GAMessageEx
                                {
                                    EnumAction = GAAction.Begin_1110,
                                    Labels = labelDic,
                                });
                                break;
                        }
                        // Begin_Repair is sent for every function. Label1 is "DeepRe" or
                        // "StandRe", and Label5 is the firmware version just stored in the shared
                        // parameters.
                        Dictionary<string, string> beginRepairLabels = new Dictionary<string, string>();
                        beginRepairLabels.Add("Label0", $"{ProductFunctionHelper.CurFunctionType}");
                        beginRepairLabels.Add("Label1", ParamesMgr.CurParames.IsDeepRepair ? "DeepRe" : "StandRe");
                        beginRepairLabels.Add("Label2", _isUserImport ? "ImportFile" : "DownloadFile");
                        beginRepairLabels.Add("Label5", ParamesMgr.CurParames.FirmwareVersion);
                        GAMessageEx gameRepair = new GAMessageEx
                        {
                            EnumAction = GAAction.Begin_Repair,
                            Labels = beginRepairLabels,
                        };
                        GA.GetInstance().SendMessageToGA(gameRepair);
                        NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/RepairView.xaml", null);
                        // Reset so that a later repair from this page is not labelled as an import
                        // unless ImportFirmware runs again.
                        _isUserImport = false;
                    }
                }, null);
            }

        }

        #endregion

        #region iTunes

        /// <summary>
        /// 修复
        /// </summary>
        public RelayCommand iTunesRepairCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // The command parameter doubles as a GA label: a string sends
                    // click_repair_iTunes with it, while null or a non-string skips that message.
                    string label = p as string;
                    if (label != null)
                    {
                        //代表不是从3002跳转过来的
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.click_repair_iTunes,
                            Label = label
                        });
                    }

                    Dictionary<string, string> labelDic = new Dictionary<string, string>();
                    switch (ProductFunctionHelper.CurFunctionType)
                    {
                        case ProductFunction.RepairSystem:
                            // When the problem-guide page is in the navigation history,
                            // RepairSystem is labelled as the 4013 error instead of by its repair
                            // mode.
                            if (NavigationHistoryHelper.IsHistoryPage<ProblemGuideMainView>())
                            {
                                labelDic.Add("Label0", "4013_Error");
                            }
                            else
                            {
                                labelDic.Add("Label0", IsDeepRepair ? "DeepRe" : "StandardRe");
                            }
                            GAMessageEx gameRepair = new GAMessageEx
                            {
                                EnumAction = GAAction.iTunesClick,
                                Labels = labelDic,
                            };
                            GA.GetInstance().SendMessageToGA(gameRepair);
                            break;
                        case ProductFunction.PreventDataRecovery:
                            labelDic.Add("Label0", "Antidata");
                            GAMessageEx antidataMessage = new GAMessageEx
                            {
                                EnumAction = GAAction.iTunesClick,
                                Labels = labelDic
                            };
                            GA.GetInstance().SendMessageToGA(antidataMessage);
                            break;
                        case ProductFunction.iOSToBetaVersion:
                            labelDic.Add("Label0", "Explorebeta");
                            GAMessageEx gameUpgrade = new GAMessageEx
                            {
                                EnumAction = GAAction.iTunesClick,
                                Labels = labelDic,
                            };
                            GA.GetInstance().SendMessageToGA(gameUpgrade);
                            break;
                        case ProductFunction.ResetDevice:
                            if (IsDeepRepair)
                            {
                                labelDic.Add("Label0", "Factory_Configuration");
                                GAMessageEx gameReset = new GAMessageEx
                                {
                                    EnumAction = GAAction.iTunesClick,
                                    Labels = labelDic,
                                };
                                GA.GetInstance().SendMessageToGA(gameReset);
                            }
                            break;
                    }

                    // Opens the helper window over the main window, passing the current culture
                    // and the app name. It opens for every function, after any messages have been
                    // sent.
                    iTunesFixHelper.ShowiTunesFixWindow(System.Windows.Application.Current.MainWindow, Components.LanSer.CurrentInfo.Culture, Components.AppConfig.Name, false);
                }, null);
            }
        }
        #endregion

        #region Tool
        /// <summary>
        /// Goto Device Deactivation Page
        /// </summary>
        public RelayCommand GotoDeviceDeactivationPageCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // Turning this flag on swaps RecoveryPageTemplate to its "_True" variant.
                    this.IsDeviceDeactivation = true;
                }, null);
            }
        }

        /// <summary>
        /// Back Recover Page
        /// </summary>
        public RelayCommand BackRecoverPageCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // Turning the flag off returns the template key to "_False", the same state
                    // OnActivate and OnDeactivate restore.
                    this.IsDeviceDeactivation = false;
                }, null);
            }
        }


        /// <summary>
        /// 显示“设备未连接白屏”弹窗
        /// </summary>
        public RelayCommand ShowNotFoundDeviceDialogCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // Shows the not-found-device dialog, with the boolean argument passed as
                    // given.
                    DialogManager.ShowDialog<NotFoundDeviceDialog>(true);
                }, null);
            }
        }
        #endregion

        #region Define Variable
        /// <summary>
        /// 已统计过的设备
        /// </summary>
        private Hashtable _gaDeviceFlag = new Hashtable();

        /// <summary>
        /// 语言服务
        /// </summary>
        private ILanguageService _lanSer = IoC.Get<ILanguageService>();
        #endregion

        #region VVM
        /// <summary>
        /// 激活界面
        /// </summary>
        public override void OnActivate()
        {
            // Resets the page to its default view state. The order matters: handlers, especially
            // this object's own PropertyChanged, are attached before UpdateDeviceInfo runs and
            // before FirmwareDownloadPath is set. That way the CFState and path changes made by
            // those steps already run the title refresh and the download-folder check.
            this.IsDeviceDeactivation = false;
            this.SelectedTabIndex = 0;
            LogHelper.WriteLog("ConnectDeviceVM OnActivate");
            // Each subscription here is undone in OnDeactivate. Activation must be paired with
            // deactivation, because += attaches a handler again even if it is already attached.
            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
            DeviceManager.Instance.DeviceModePropertyChanged += GAHandleWithDeviceModeChanged; //设备变化ga
            _lanSer.LanguageChangedEvent += OnLanguageChanged;
            this.PropertyChanged += OnPropertyChanged;
            NetworkStatus.AvailabilityChanged += this.NetworkStatus_AvailabilityChanged;

            // Both properties are computed from shared state set on earlier pages, so they are
            // raised to make bindings read the current values.
            this.RaisePropertyChanged(nameof(IsResetDevice));
            this.RaisePropertyChanged(nameof(IsDeepRepair));

            //更新设备信息以及检查固件
            UpdateDeviceInfo();
            // Combo visibility depends only on the function, the deep-repair flag and the device's
            // chip. It is recomputed here and after each device-mode change.
            UpdateFirmwaresComboBoxState();

            // A saved download folder is kept only when its root exists and is not a removable
            // drive. Any exception during the test also discards it, so a path saved on a USB
            // stick falls back to the default below.
            var downloadPath = ConfigHelper.GetAppConfig("firmware_lastSavePath");
            //判断最后一次下载地址是否正常
            if (!string.IsNullOrEmpty(downloadPath))
            {
                try
                {
                    var pathRoot = DiskHelper.GetPathRoot(downloadPath, true);
                    //不存在 或者是可移动磁盘
                    if (!Directory.Exists(pathRoot))
                    {
                        downloadPath = string.Empty;
                    }
                    else
                    {
                        DriveInfo driveInfo = new DriveInfo(pathRoot);
                        if (driveInfo.DriveType == DriveType.Removable)
                        {
                            downloadPath = string.Empty;
                        }
                    }
                }
                catch (Exception)
                {
                    downloadPath = string.Empty;
                }
            }
            //如果获取到的值为null或""
            if (string.IsNullOrEmpty(downloadPath))
            {
                // The fallback path is "<disk with most free space>\<brand>\Firmware". The brand
                // comes from the Brand setting, or from a fixed name when that setting is empty;
                // for example, if D: has the most free space, the path is D:\<brand>\Firmware.
                string brand = ConfigHelper.GetAppConfig("Brand");
                if (string.IsNullOrEmpty(brand))
                {
                    brand = "Peldabex";
                }
                //默认取可用空间最大的磁盘
                downloadPath = Path.Combine(DiskHelper.GetHardDiskLargestFreeSpace(false), brand, "Firmware");
            }
            // Setting this raises FirmwareDownloadPath, which starts the on-disk firmware check
            // through OnPropertyChanged. Saving right afterwards keeps the checked or default path
            // for the next visit.
            this.FirmwareDownloadPath = downloadPath;
            //存储方便下次使用
            ConfigHelper.SaveConfig("firmware_lastSavePath", this.FirmwareDownloadPath);


            //刷新当前功能
            this.RaisePropertyChanged(nameof(CurrentAppleDeviceType));
            // The button text depends on the function and the repair mode, both fixed before this
            // page opens. It is set here and again on each language change.
            this.UpdateBtnString();
        }

        /// <summary>
        /// 失去界面
        /// </summary>
        public override void OnDeactivate()
        {
            //重置
            this.IsDeviceDeactivation = false;
            // Detaches every handler OnActivate attached, so device, network and language events
            // stop driving this page once it is left. The reported-ECID set and the stored fields
            // are kept.
            NetworkStatus.AvailabilityChanged -= this.NetworkStatus_AvailabilityChanged;
            this.PropertyChanged -= OnPropertyChanged;
            _lanSer.LanguageChangedEvent -= OnLanguageChanged;
            DeviceManager.Instance.DeviceModePropertyChanged -= GAHandleWithDeviceModeChanged;
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
        }

        /// <summary>
        /// Re-reads every localized string this page formats. Each updater skips its work when its
        /// state does not apply; for example, the connect title does not change when no device is
        /// connected.
        /// </summary>
        protected void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
        {
            this.UpdateConnectDeviceTitle();
            this.UpdateFirmwareTitle();
            this.UpdateBtnString();
            this.UpdateDownloadedTitle();
        }

        /// <summary>
        /// Reacts to this object's own notifications. CFState and CurrentSelectFirmware refresh the
        /// firmware title and re-check the folder, PageType sends a page-open GA message,
        /// FirmwareDownloadPath re-checks the folder, and IsDownloaded rebuilds the downloaded
        /// title. Other names are ignored.
        /// </summary>
        protected void OnPropertyChanged(object obj, PropertyChangedEventArgs args)
        {
            if (args == null) return;
            if (args.PropertyName.Equals(nameof(CFState)))
            {
                UpdateFirmwareTitle();
                this.AsyncCheckIPSWDownloadState();
            }
            else if (args.PropertyName.Equals(nameof(this.PageType)))
            {
                switch (this.PageType)
                {
                    case ConnectDevicePage.CheckFirmware:
                        break;
                    case ConnectDevicePage.RecoveryGuide:
                        // Exceptions from the page-open messages are swallowed, so switching guide
                        // pages never fails because of them.
                        try
                        {
                            GA.GetInstance().SendMessageToGA(new GAMessageEx()
                            {
                                EnumAction = GAAction.open_recovery_guide_page,
                                Label = ParamesMgr.CurParames.IsDeepRepair ? "ProRepair" : "StaRepair"  //高级与标准模式
                            });
                        }
                        catch { }
                        break;
                    case ConnectDevicePage.DFUGuide:
                        // The DFU label adds the device type, as
                        // "<ProRepair|StaRepair>_<AppleDevice from
                        // ParamesMgr.String2AppleDeviceType>", using the DeviceType stored in the
                        // shared parameters.
                        try
                        {
                            //统计标准或高级，手机型号
                            GA.GetInstance().SendMessageToGA(new GAMessageEx()
                            {
                                EnumAction = GAAction.open_DFU_guide_page,
                                Label = $"{(ParamesMgr.CurParames.IsDeepRepair ? "ProRepair" : "StaRepair")}_{ParamesMgr.String2AppleDeviceType(ParamesMgr.CurParames.DeviceType)}"  //高级与标准模式
                            });
                        }
                        catch { }
                        break;
                }
            }
            else if (args.PropertyName.Equals(nameof(this.FirmwareDownloadPath)))
            {
                AsyncCheckIPSWDownloadState();
            }
            else if (args.PropertyName.Equals(nameof(IsDownloaded)))
            {
                UpdateDownloadedTitle();
            }
            else if (args.PropertyName.Equals(nameof(CurrentSelectFirmware)))
            {
                this.AsyncCheckIPSWDownloadState();
                UpdateFirmwareTitle();
            }
        }
        #endregion

        #region 网络状态变动响应
        /// <summary>
        /// 网络状态变动时，如果固件获取失败，那么重新获取固件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetworkStatus_AvailabilityChanged(object sender, NetworkStatusChangedArgs e)
        {
            // Retries only when the network comes back, the last lookup failed and a device is
            // still connected. A lookup that is in progress or has already succeeded is left
            // alone.
            if (e.IsAvailable)
            {
                //当前获取固件失败时，重新开始获取固件
                if (this.CFState == CheckFirmwareState.CheckFailed)
                {
                    //检查是否有设备连接
                    if (DeviceManager.CheckHasDeviceConnected())
                    {
                        string productVersion = DeviceManager.Instance.CurrentDevice.ProductVersion;
                        string ecid = DeviceManager.Instance.CurrentDevice.ECID;
                        CheckFirmware(productVersion, ecid);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 更新固件信息以及固件获取状态
        /// </summary>
        protected void UpdateFirmwareInfosAndCDFSate()
        {
            // Filters the firmware list cached for the current device by mode. Deep repair keeps
            // every entry. iOSToBetaVersion keeps versions at or above the device OS, or only the
            // greatest version when the OS version is unknown. Every other case keeps only the
            // first entry; for example, cached [A, B, C] in standard repair gives [A].
            List<FirmwareInfo> firmwareInfos = FirmwareInfoMgr.CurFirmwareMgr.CurrentDeviceFirmwareInfos;
            List<FirmwareInfo> filteredFirmwares = new List<FirmwareInfo>();
            foreach (var item in firmwareInfos)
            {
                if (ParamesMgr.CurParames.IsDeepRepair)
                {
                    //在深度默认模式下，添加所有固件
                    filteredFirmwares.Add(item);
                }
                else
                {
                    // 升级固件默认取比较高的固件
                    if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSToBetaVersion)
                    {
                        if (!string.IsNullOrWhiteSpace(DeviceManager.Instance.CurrentDevice.OSVersion))
                        {
                            Version osVersion = new Version(DeviceManager.Instance.CurrentDevice.OSVersion);
                            // Keeps entries at or above the device OS; for example, with OS 16.1,
                            // firmware 16.2 is kept and 16.0 is dropped.
                            if (VersionHelper.VersionConvert(item.Version) >= osVersion)
                            {
                                filteredFirmwares.Add(item);
                            }
                        }
                        else
                        {
                            // Without an OS version, a single entry is kept, and it is replaced
                            // whenever a later Version compares greater as a string.
                            if (filteredFirmwares.Count == 0)
                            {
                                filteredFirmwares.Add(item);
                                continue;
                            }

                            if (filteredFirmwares[0].Version?.CompareTo(item.Version) < 0)
                            {
                                filteredFirmwares.Clear();
                                filteredFirmwares.Add(item);
                            }
                        }
                    }
                    else
                    {
                        //固件数量
                        if (filteredFirmwares.Count == 0)
                        {
                            // Only the first entry survives, because the list is no longer empty
                            // when later entries are tested.
                            filteredFirmwares.Add(item);
                        }
                    }
                }
            }

            FirmwareInfos = filteredFirmwares;
            // The selection is set before CFState so that the title refresh and folder check
            // triggered by CFState see the new firmware, with the first entry as the default. An
            // empty list sets CheckFailed.
            if (FirmwareInfos.Count > 0)
            {
                //成功获取固件信息
                CurrentSelectFirmware = FirmwareInfos[0];
                CFState = CheckFirmwareState.CheckSuccessed;
                // Logs every kept entry so the chosen file name, size and URL can be matched
                // against later download or repair steps.
                foreach (var item in FirmwareInfos)
                {
                    LogHelper.WriteLog("Filename:" + item?.Filename + ",Version:" + item?.Version + ",Size:" + item?.Size + ",Url:" + item?.Url + ",Device:" + item?.Device);
                }
            }
            else
            {
                CFState = CheckFirmwareState.CheckFailed;
            }
        }

        #region 判断命令是否可执行
        /// <summary>
        /// CommandCanExecute
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected bool CommandCanExecute(object obj)
        {
            // Only a disabled ContentElement parameter blocks the command. Null, or any other
            // parameter, allows it, including a disabled UIElement, which is not a ContentElement.
            bool canExec = true;
            ContentElement ele = obj as ContentElement;
            if (ele != null && !ele.IsEnabled)
            {
                canExec = false;
            }
            return canExec;
        }
        #endregion

        #region 导入固件
        /// <summary>
        /// 导入固件
        /// </summary>
        /// <param name="obj"></param>
        protected void ImportFirmware(object obj)
        {
            // Cleared first, so an import that is cancelled or rejected below does not leave an
            // earlier import flag in place.
            _isUserImport = false;
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.R_SelectTheFirmware002,
                Label = string.Empty
            });
            //选中固件
            OpenFileDialog ofd = new OpenFileDialog();
            //选择用户最后一次打开的目录
            string lastFilePath = ConfigHelper.GetAppConfig("LastOpenFilePath");
            //如果用户最后一次打开的不存在
            if (string.IsNullOrEmpty(lastFilePath))
            {
                // The dialog opens in the folder of the last imported file, or in the user's
                // documents folder when none was saved.
                ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                string path = Path.GetDirectoryName(lastFilePath);
                ofd.InitialDirectory = path;
            }

            // The filter lists only .ipsw files, and only one file can be chosen.
            ofd.Filter = "ipsw files (*.ipsw)|*.ipsw";
            ofd.FilterIndex = 2;
            ofd.RestoreDirectory = true;
            ofd.Multiselect = false;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // A file that does not match is not imported. Choosing Yes in the dialog sends the
                // user down the download path instead; any other answer leaves the page as it is.
                if (!CheckFileMatch(ofd.FileName))
                {
                    TS.UI.Controls.MessageBoxResult result = CustomMessageDialog.ShowMessage<YesCancelDialog>(Components.LanSer.GetString("The_firmware_package_doesn_t_match_your_device_mod"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, System.Windows.Application.Current.MainWindow);
                    if (TS.UI.Controls.MessageBoxResult.Yes == result)
                    {
                        GoDownloadPage(obj);
                    }
                    return;
                }

                //保存用户最后一次打开的文件目录
                ConfigHelper.SaveConfig("LastOpenFilePath", ofd.FileName);

                // Fills the same shared fields as RepairCommand and GoDownloadPage, but
                // IsLocalFile true marks a file the user supplied.
                ParamesMgr.CurParames.FirmwareFile = ofd.FileName;
                ParamesMgr.CurParames.IsLocalFile = true;
                ParamesMgr.CurParames.FirmwareVersion = this.FirmwareVersion;
                ParamesMgr.CurParames.DeviceType = this.DeviceType;
                ParamesMgr.CurParames.ProductVersion = DeviceManager.Instance.CurrentDevice.ProductVersion;

                //文件导入成功
                GA.GetInstance().SendMessageToGA(new GAMessageEx()
                {
                    EnumAction = GAAction.R_SelectTheFirmware007,
                    Label = string.Empty
                });
                //跳转到下一页
                _isUserImport = true;
                // The flag is set just before navigating, so the next repair is labelled as an
                // import.
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ReadyFirmwareView.xaml", null);
            }
        }

        /// <summary>
        /// 检查固件文件是否匹配
        /// </summary>
        /// <param name="ipsw">固件路径</param>
        /// <returns>true匹配,false不匹配</returns>
        protected bool CheckFileMatch(string ipsw)
        {
            //测试功能，暂时跳过该步骤
            if (TestConfigHelper.IsTestForRepair)
            {
                LogHelper.WriteLog($"IsTestForRepair:{TestConfigHelper.IsTestForRepair}");
                return true;
            }

            // A file matches when it is a valid ipsw, its firmware version equals the selected
            // FirmwareVersion after VersionHelper.VersionConvert, and one of its product types
            // equals the connected device's ProductVersion. In test configuration every check is
            // skipped.
            bool productMatch = false;//产品型号 是否匹配
            try
            {
                ipswInfoManager ipsman = new ipswInfoManager(ipsw);
                if (!ipsman.IsValid)
                {
                    return false;
                }

                //固件版本不匹配
                if(VersionHelper.VersionConvert(this.FirmwareVersion) != ipsman.FirmwareVersion)
                {
                    return false;
                }

                // The loop stops at the first equal product type. If none is equal, productMatch
                // stays false and the file is rejected.
                foreach (var p in ipsman.ProductTypes)
                {
                    //检查是否有与连接设备相同的型号则匹配
                    if (p.Equals(DeviceManager.Instance.CurrentDevice.ProductVersion))
                    {
                        productMatch = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("CheckFileMatch " + e.Message);
                return true;
            }

            return productMatch;
        }

        #endregion

        #region 检查固件下载状态

        /// <summary>
        /// 异步检查当前路径是否已经包含可用固件
        /// </summary>
        protected void AsyncCheckIPSWDownloadState()
        {
            // Without a successful lookup there is no firmware to look for, so the flag is cleared
            // at once on the calling thread. Otherwise the file check runs on the thread pool and
            // sets IsDownloaded from there.
            if (this.CFState != CheckFirmwareState.CheckSuccessed)
            {
                this.IsDownloaded = false;
                return;
            }

            //异步检查
            Task.Factory.StartNew(() =>
            {
                // Reads FirmwareDownloadPath when the task runs, not when it was queued, so a path
                // changed in between is the one checked.
                if (CheckFolderHaveIPSW(FirmwareDownloadPath))
                {
                    this.IsDownloaded = true;
                }
                else
                {
                    this.IsDownloaded = false;
                }
            }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }

        /// <summary>
        /// 检查文件夹是否已经包含可用固件
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        protected bool CheckFolderHaveIPSW(string folder)
        {
            try
            {
                // A file counts as downloaded only when "<folder>\<Filename>" exists and its
                // length equals the firmware's Size. For example, a Size of "5000000000" and a
                // 5000000000-byte file give true; a partial file, or a Size that does not parse so
                // the length stays 0, gives false. Exceptions are logged and also give false.
                FirmwareInfo fwInfo = ParamesMgr.CurParames.CurrentDeviceFirmwareVersion;
                if (fwInfo == null)
                {
                    return false;
                }

                //检查文件是否存在
                var filepath = Path.Combine(folder, fwInfo.Filename);
                if (!System.IO.File.Exists(filepath))
                {
                    return false;
                }
                //检查文件大小
                FileInfo fi = new FileInfo(filepath);
                long length = 0;
                //校验文件大小
                long.TryParse(fwInfo.Size, out length);


                //只要大小相等就判定下载成功
                if (length != 0 && fi.Length == length )
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog($"CheckFolderHaveIPSW：{e}");
            }
            return false;
        }

        #endregion

        #region 固件保存路径
        /// <summary>
        /// 保存路径
        /// </summary>
        /// <param name="obj"></param>
        protected void SelectDownloadPath(object obj)
        {
            // The browse click is reported before the dialog opens. The path is stored, and the
            // change reported, only when the user picks a different folder; setting it re-checks
            // that folder for the firmware.
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.R_DownloadPathBrowseButton,
                Label = string.Empty
            });
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.SelectedPath = this.FirmwareDownloadPath;
            if (DialogResult.OK == fbd.ShowDialog())
            {
                if (fbd.SelectedPath != FirmwareDownloadPath)
                {
                    this.FirmwareDownloadPath = fbd.SelectedPath;
                    ConfigHelper.SaveConfig("firmware_lastSavePath", this.FirmwareDownloadPath);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.R_DownloadPathChange,
                        Label = string.Empty
                    });
                }
            }
        }

        private void OpenDownload(object obj)
        {
            // Opens Explorer on the folder, quoted so that a path with spaces stays a single
            // argument. Nothing happens when the folder does not exist yet.
            string path = FirmwareDownloadPath;
            if (Directory.Exists(path))
            {
                Process.Start("explorer", "\"" + path + "\"");
            }
        }

        #endregion

        #region 下载界面逻辑
        /// <summary>
        /// 下载固件
        /// </summary>
        /// <param name="obj"></param>
        protected void GoDownloadPage(object obj)
        {
            // Sends the click messages, then runs the write test, FAT32 test, free-space test and
            // network test, each of which stops with a message on failure. Only when all of them
            // pass are the download source and target written to the shared parameters and the
            // download view opened.
            string repairModeLabel = string.Empty;
            if (IsDeepRepair)
            {
                repairModeLabel = "Deep";
            }
            else
            {
                repairModeLabel = "Standard";
            }

            //开始下载点击
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.R_ClickDownload,
                Label = repairModeLabel
            });
            // The label is "<function>_<version>", for example "RepairSystem_17.0"; the version
            // part is empty when no firmware is selected.
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.BeginDownload,
                Label = $"{ProductFunctionHelper.CurFunctionType}_{ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version}"
            });
            Dictionary<string, string> beginDownloadLabels = new Dictionary<string, string>();
            beginDownloadLabels.Add("Label0", $"{ProductFunctionHelper.CurFunctionType}");
            beginDownloadLabels.Add("Label2", "ClickDownload");
            beginDownloadLabels.Add("Label5", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version ?? "");
            GAMessageEx game = new GAMessageEx
            {
                EnumAction = GAAction.Begin_Download,
                Labels = beginDownloadLabels,
            };
            GA.GetInstance().SendMessageToGA(game);

            // Free space is read before the folder may be created by the write test below.
            long freeSpace = DiskHelper.GetSpecifyDirectoryFreeSpace(FirmwareDownloadPath);

            //至少4G空间 固件校验需要至少2G的空间
            double fileSize = 4.0 * 1024 * 1024 * 1024;
            // When the firmware Size is missing or not a number, double.Parse throws before the
            // assignment, so the 4 GiB default remains.
            try
            {
                fileSize = double.Parse(ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Size);
            }
            catch
            {

            }
            // Probe: create the folder if needed, then create and delete a file with a GUID name.
            // Any exception leaves IsWritable false, which blocks the download.
            bool IsWritable = false;
            try
            {
                string path = FirmwareDownloadPath;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                //尝试建立检查文件，以确定可以在此目录创建文件
                var checkFile = Path.Combine(path, System.Guid.NewGuid().ToString());
                var filestream = File.Create(checkFile, 1);
                filestream.Flush();
                filestream.Close();
                if (File.Exists(checkFile))
                {
                    IsWritable = true;
                    File.Delete(checkFile);
                }
            }
            catch
            {
                ;
            }
            if (!IsWritable)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.ClickDownloadError,
                    Label = "PathError"
                });
                CustomMessageDialog.ShowMessage<OkMessageDialog>(Components.LanSer.GetString("This_storage_path_is_not_writable_please_change_th"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, System.Windows.Application.Current.MainWindow);
                return;
            }

            //存储路径格式为FAT32时
            try
            {
                // A drive formatted as FAT32, compared case-insensitively, is refused. Exceptions
                // while reading the drive are ignored, and the check then passes.
                DriveInfo driveInfo = new DriveInfo(FirmwareDownloadPath);
                if (driveInfo.DriveFormat.Equals("fat32", StringComparison.InvariantCultureIgnoreCase))
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.ClickDownloadError,
                        Label = "Fat32"
                    });
                    CustomMessageDialog.ShowMessage<OkMessageDialog>(Components.LanSer.GetString("The_disk_you_choose_to_store_the_firmware_package_"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, System.Windows.Application.Current.MainWindow);
                    return;
                }
            }
            catch { }

            // Requires 2.5 times the firmware size: with the 4 GiB default that is 10 GiB, and a
            // Size of 6000000000 bytes needs 15000000000. The message names the drive by the
            // path's first character, for example 'D' for "D:\Firmware".
            double requiredSpace = fileSize * 2.5;
            if (freeSpace < requiredSpace)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.ClickDownloadError,
                    Label = "PathError-2"
                });
                PublicTipsHelper.ShowFreeSpace(string.Format(Components.LanSer.GetString("The_repair_failed_due_to_insufficient_storage_on_X"), FirmwareDownloadPath[0], requiredSpace.ToStorage()));
                return;
            }
            //检查网络是否可用
            bool isOnline = NetworkStatus.IsAvailable;
            // Network availability is read once, at click time; a later drop is not seen by this
            // page before navigating.
            LogHelper.WriteLog($"network：{isOnline}");
            if (!isOnline)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.ClickDownloadError,
                    Label = "InternetError"
                });
                LogHelper.WriteLog($"No network");
                CustomMessageDialog.ShowMessage<OkMessageDialog>(Components.LanSer.GetString("Failed_to_download_firmware_package_Please_check_y"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, System.Windows.Application.Current.MainWindow);

                return;
            }

            // These are the values the download view consumes: the selected firmware's URL as the
            // source and this folder as the target. IsLocalFile is false because the file will
            // come from the network.
            ParamesMgr.CurParames.IsLocalFile = false;
            DownloadParamesMgr.Instance.LocalSavePath = this.FirmwareDownloadPath;
            DownloadParamesMgr.Instance.DownloadUrl = ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Url;
            ParamesMgr.CurParames.FirmwareVersion = this.FirmwareVersion;
            ParamesMgr.CurParames.DeviceType = this.DeviceType;
            ParamesMgr.CurParames.ProductVersion = DeviceManager.Instance.CurrentDevice.ProductVersion;

            //记录设备状态
            try
            {
                if (DeviceManager.CheckHasDeviceConnected())
                {
                    // The label is the state name after its last underscore, lowercased:
                    // "Normal_iOS" gives "ios", and a name with no underscore, such as "DfuMode",
                    // stays whole as "dfumode" because LastIndexOf returns -1.
                    string str = System.Enum.GetName(typeof(DeviceState), DeviceManager.Instance.CurrentDevice.State);
                    str = str.Substring(str.LastIndexOf('_') + 1).ToLower();
                    GA.GetInstance().SendMessageToGA(new GAMessageEx()
                    {
                        EnumAction = GAAction.R_DownloadFirmwarePage,
                        Label = str
                    });
                }
            }
            catch (Exception)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx()
                {
                    EnumAction = GAAction.R_DownloadFirmwarePage,
                    Label = "Exception",
                });
            }
            // Navigation happens only after every check has passed and the shared parameters are
            // filled.
            NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/DownloadFirmwareView.xaml", null);
        }
        #endregion

        #region 设备变化的处理
        /// <summary>
        /// 模式变化时 刷新界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            //功能为 还原设备时 执行
            bool IsDevicesConnect = DeviceManager.CheckHasDeviceConnected();
            // When a view is attached, losing the device during a reset function, or gaining one
            // during RepairSystem, navigates back instead of refreshing. With no view, or in any
            // other case, the device info and the combo state are refreshed in place.
            if (!IsDevicesConnect && this.View != null)
            {
                if (
                    Helper.ProductFunctionHelper.CurFunctionType == ProductFunction.ResetDevice ||
                    Helper.ProductFunctionHelper.CurFunctionType == ProductFunction.MacResetDevice
                    )
                {
                    // Returns right after going back, so a page that is being left does not start
                    // a firmware lookup.
                    NavigationHelper.BrowseBack();
                    return;
                }
            }
            if (IsDevicesConnect && this.View != null)
            {
                //1999 功能的时候
                if (Helper.ProductFunctionHelper.CurFunctionType == ProductFunction.RepairSystem)
                {
                    //返回连接设备界面
                    NavigationHelper.BrowseBack();
                    return;
                }
            }

            //刷新
            UpdateDeviceInfo();
            UpdateFirmwaresComboBoxState();
        }


        /// <summary>
        /// 记录设备状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GAHandleWithDeviceModeChanged(object sender, DeviceModeEventArg e)
        {
            // The whole handler is wrapped, so an error while building or sending messages never
            // reaches the device event. Messages go out in three groups: a ModeConnect message per
            // function on every event, one-time device details per ECID, and ModeSucceed messages
            // on every DFU or recovery event.
            try
            {
                bool devicesConnect = DeviceManager.CheckHasDeviceConnected();
                // Computed before the connection test and used for the State label near the end.
                string modeToString = System.Enum.GetName(typeof(DeviceState), e.State);
                if (devicesConnect)
                {
                    // Nothing is sent unless a device is connected and the sender is a DeviceInfo
                    // with a ProductVersion.
                    if (sender is DeviceInfo deviceInfo && deviceInfo.ProductVersion != null)
                    {
                    Dictionary<string, string> labelDic = new Dictionary<string, string>();
                    switch (ProductFunctionHelper.CurFunctionType)
                    {
                        case ProductFunction.RepairSystem:
                            if (NavigationHistoryHelper.IsHistoryPage<ProblemGuideMainView>())
                            {
                                labelDic.Add("Label0", "4013_Error");
                            }
                            else
                            {
                                labelDic.Add("Label0", IsDeepRepair ? "DeepRe" : "StandardRe");
                            }
                            GAMessageEx gameRepair = new GAMessageEx
                            {
                                EnumAction = GAAction.ModeConnect,
                                Labels = labelDic,
                            };
                            GA.GetInstance().SendMessageToGA(gameRepair);
                            break;
                        case ProductFunction.PreventDataRecovery:
                            labelDic.Add("Label0", "Antidata");
                            GAMessageEx antidataMessage = new GAMessageEx
                            {
                                EnumAction = GAAction.ModeConnect,
                                Labels = labelDic
                            };
                            GA.GetInstance().SendMessageToGA(antidataMessage);
                            break;
                        case ProductFunction.Error1110:
                            labelDic.Add("Label0", "1110_Error");
                            GAMessageEx game1110 = new GAMessageEx
                            {
                                EnumAction = GAAction.ModeConnect,
                                Labels = labelDic
                            };
                            GA.GetInstance().SendMessageToGA(game1110);
                            break;
                        case ProductFunction.iOSToBetaVersion:
                            labelDic.Add("Label0", "Explorebeta");
                            GAMessageEx gameUpgrade = new GAMessageEx
                            {
                                EnumAction = GAAction.ModeConnect,
                                Labels = labelDic,
                            };
                            GA.GetInstance().SendMessageToGA(gameUpgrade);
                            break;
                        case ProductFunction.ResetDevice:
                            if (IsDeepRepair)
                            {
                                labelDic.Add("Label0", "Factory_Configuration");
                                GAMessageEx gameReset = new GAMessageEx
                                {
                                    EnumAction = GAAction.ModeConnect,
                                    Labels = labelDic,
                                };
                                GA.GetInstance().SendMessageToGA(gameReset);
                            }
                            break;
                        case ProductFunction.MacResetDevice:
                            break;
                    }

                    // A null ECID makes Hashtable.Contains throw. The outer catch then ends the
                    // handler, so the later messages are not sent for that event.
                    string ecid=deviceInfo.ECID;
                    //因为分别在Main.cs和DeviceModeManager.cs中都有ga，为防止统计量足够，对同一个设备统计两次ga相同的数据，此处需要对相同设备进行过滤，只统计一次
                    if (!_gaDeviceFlag.Contains(ecid))
                    {
                        // The device is marked before any send, so an exception in the sends below
                        // still leaves it marked and it is not reported again.
                        _gaDeviceFlag.Add(ecid, null);
                        string productVersion=deviceInfo.ProductVersion;
                        // The stored DeviceType is mapped to an AppleDevice value, and that
                        // value's name becomes the Type1 label.
                        AppleDevice type = ParamesMgr.String2AppleDeviceType(deviceInfo.DeviceType);
                        string deviceType = System.Enum.GetName(typeof(AppleDevice), type);

                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.EnterModePage_Type_Suc,
                            Label = IsDeepRepair ? "Deep" : "Standard"
                        });
                        //进入成功的手机系统
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.SystemVersion,
                            Label = (sender as DeviceInfo).OSVersion
                        });
                        //进入成功手机类型
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.Type1,
                            Label =  deviceType
                        });
                        //进入成功手机型号
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.Model,
                            Label = (sender as DeviceInfo).DeviceType
                        });

                        // DFU and recovery success labels take the form
                        // "<ProRepair|StaRepair>_message_type_<DeviceType>".
                        string deepRe = ParamesMgr.CurParames.IsDeepRepair ? "ProRepair" : "StaRepair";
                        if (e.State == DeviceState.DfuMode)
                        {
                            //进入DFU模式成功
                            GA.GetInstance().SendMessageToGA(new GAMessageEx
                            {
                                EnumAction = GAAction.guide_enter_DFU_success,
                                Label = deepRe + "_message_type_" + (sender as DeviceInfo).DeviceType
                            });
                        }
                        else if (e.State == DeviceState.RecoveryMode)
                        {
                            //进入Recorcy模式成功
                            GA.GetInstance().SendMessageToGA(new GAMessageEx
                            {
                                EnumAction = GAAction.guide_enter_recovery_success,
                                Label = deepRe + "_message_type_" + (sender as DeviceInfo).DeviceType
                            });
                            //进入DFU模式成功
                            GA.GetInstance().SendMessageToGA(new GAMessageEx
                            {
                                EnumAction = GAAction.guide_enter_DFU_success,
                                Label = deepRe + "_message_type_" + (sender as DeviceInfo).DeviceType
                            });
                        }
                        else if (e.State == DeviceState.Normal_iOS)
                        {
                            //功能为修复界面
                            string repairMethod = string.Empty;
                            // ModeSucceed messages for normal mode are sent only on a device's
                            // first report, because they sit inside the ECID check.
                            Dictionary<string, string> labelDicOne = new Dictionary<string, string>();
                            switch (ProductFunctionHelper.CurFunctionType)
                            {
                                case ProductFunction.RepairSystem:
                                    repairMethod = IsDeepRepair ? "DeepRe" : "StandardRe";
                                    labelDicOne.Add("Label0", repairMethod);
                                    labelDicOne.Add("Label1", "Nomal");
                                    GAMessageEx gameRepair = new GAMessageEx
                                    {
                                        EnumAction = GAAction.ModeSucceed,
                                        Labels = labelDicOne,
                                    };
                                    GA.GetInstance().SendMessageToGA(gameRepair);
                                    break;
                                case ProductFunction.ResetDevice:
                                    if (IsDeepRepair)
                                    {
                                        repairMethod = "Factory_Configuration";
                                        labelDicOne.Add("Label0", repairMethod);
                                        labelDicOne.Add("Label1", "Nomal");
                                        GAMessageEx gameReset = new GAMessageEx
                                        {
                                            EnumAction = GAAction.ModeSucceed,
                                            Labels = labelDicOne,
                                        };
                                        GA.GetInstance().SendMessageToGA(gameReset);
                                    }
                                    break;
                                case ProductFunction.iOSToBetaVersion:
                                    if (IsDeepRepair)
                                    {
                                        repairMethod = "Explorebeta";
                                        labelDicOne.Add("Label0", repairMethod);
                                        labelDicOne.Add("Label1", "Nomal");
                                        GAMessageEx gameUpgrade = new GAMessageEx
                                        {
                                            EnumAction = GAAction.ModeSucceed,
                                            Labels = labelDicOne,
                                        };
                                        GA.GetInstance().SendMessageToGA(gameUpgrade);
                                    }
                                    break;
                                case ProductFunction.PreventDataRecovery:
                                    labelDicOne.Add("Label0", "Antidata");
                                    labelDicOne.Add("Label1", "Nomal");
                                    GAMessageEx antidataMessage = new GAMessageEx
                                    {
                                        EnumAction = GAAction.ModeSucceed,
                                        Labels = labelDicOne,
                                    };
                                    GA.GetInstance().SendMessageToGA(antidataMessage);
                                    break;
                                case ProductFunction.Error1110:
                                    labelDicOne.Add("Label0", "1110_Error");
                                    labelDicOne.Add("Label1", "Nomal");
                                    GAMessageEx game1110 = new GAMessageEx
                                    {
                                        EnumAction = GAAction.ModeSucceed,
                                        Labels = labelDicOne,
                                    };
                                    GA.GetInstance().SendMessageToGA(game1110);
                                    break;
                            }
                        }
                        //进入成功的设备模式
                        if (e.State == DeviceState.Normal_iOS || e.State == DeviceState.DfuMode || e.State == DeviceState.RecoveryMode)
                        {
                            // Uses the same last-underscore rule as GoDownloadPage, so
                            // RecoveryMode gives "recoverymode" and Normal_iOS gives "ios".
                            GA.GetInstance().SendMessageToGA(new GAMessageEx
                            {
                                EnumAction = GAAction.State,
                                Label = modeToString.Substring(modeToString.LastIndexOf('_') + 1).ToLower()
                            });
                        }
                    }
                    //Dfu模式下计算时间
                    if (e.State == DeviceState.DfuMode)
                    {
                        //功能为修复界面
                        string repairMethod = string.Empty;
                        // These ModeSucceed messages sit outside the ECID check, so they repeat
                        // every time the device reports DFU mode. Label1 "DFU" separates them from
                        // the recovery ("REC") and normal ("Nomal") variants.
                        Dictionary<string, string> labelDicOne = new Dictionary<string, string>();
                        switch (ProductFunctionHelper.CurFunctionType)
                        {
                            case ProductFunction.RepairSystem:
                                repairMethod = IsDeepRepair ? "DeepRe" : "StandardRe";
                                labelDicOne.Add("Label0", repairMethod);
                                labelDicOne.Add("Label1", "DFU");
                                GAMessageEx gameRepair = new GAMessageEx
                                {
                                    EnumAction = GAAction.ModeSucceed,
                                    Labels = labelDicOne,
                                };
                                GA.GetInstance().SendMessageToGA(gameRepair);
                                break;
                            case ProductFunction.ResetDevice:
                                if (IsDeepRepair)
                                {
                                    repairMethod = "Factory_Configuration";
                                    labelDicOne.Add("Label0", repairMethod);
                                    labelDicOne.Add("Label1", "DFU");
                                    GAMessageEx gameReset = new GAMessageEx
                                    {
                                        EnumAction = GAAction.ModeSucceed,
                                        Labels = labelDicOne,
                                    };
                                    GA.GetInstance().SendMessageToGA(gameReset);
                                }
                                break;
                            case ProductFunction.iOSToBetaVersion:
                                if (IsDeepRepair)
                                {
                                    repairMethod = "Explorebeta";
                                    labelDicOne.Add("Label0", repairMethod);
                                    labelDicOne.Add("Label1", "DFU");
                                    GAMessageEx gameUpgrade = new GAMessageEx
                                    {
                                        EnumAction = GAAction.ModeSucceed,
                                        Labels = labelDicOne,
                                    };
                                    GA.GetInstance().SendMessageToGA(gameUpgrade);
                                }
                                break;
                            case ProductFunction.PreventDataRecovery:
                                labelDicOne.Add("Label0", "Antidata");
                                labelDicOne.Add("Label1", "DFU");
                                GAMessageEx antidataMessage = new GAMessageEx
                                {
                                    EnumAction = GAAction.ModeSucceed,
                                    Labels = labelDicOne,
                                };
                                GA.GetInstance().SendMessageToGA(antidataMessage);
                                break;
                            case ProductFunction.Error1110:
                                labelDicOne.Add("Label0", "1110_Error");
                                labelDicOne.Add("Label1", "DFU");
                                GAMessageEx game1110 = new GAMessageEx
                                {
                                    EnumAction = GAAction.ModeSucceed,
                                    Labels = labelDicOne,
                                };
                                GA.GetInstance().SendMessageToGA(game1110);
                                break;
                        }
                    }
                    if (e.State == DeviceState.RecoveryMode)
                    {
                        //功能为修复界面
                        string repairMethod = string.Empty;
                        // Repeats on every recovery-mode report, with Label1 "REC"; otherwise the
                        // rules match the DFU block above.
                        Dictionary<string, string> labelDicOne = new Dictionary<string, string>();
                        switch (ProductFunctionHelper.CurFunctionType)
                        {
                            case ProductFunction.RepairSystem:
                                repairMethod = IsDeepRepair ? "DeepRe" : "StandardRe";
                                labelDicOne.Add("Label0", repairMethod);
                                labelDicOne.Add("Label1", "REC");
                                GAMessageEx gameRepair = new GAMessageEx
                                {
                                    EnumAction = GAAction.ModeSucceed,
                                    Labels = labelDicOne,
                                };
                                GA.GetInstance().SendMessageToGA(gameRepair);
                                break;
                            case ProductFunction.ResetDevice:
                                if (IsDeepRepair)
                                {
                                    repairMethod = "Factory_Configuration";
                                    labelDicOne.Add("Label0", repairMethod);
                                    labelDicOne.Add("Label1", "REC");
                                    GAMessageEx gameReset = new GAMessageEx
                                    {
                                        EnumAction = GAAction.ModeSucceed,
                                        Labels = labelDicOne,
                                    };
                                    GA.GetInstance().SendMessageToGA(gameReset);
                                }
                                break;
                            case ProductFunction.iOSToBetaVersion:
                                if (IsDeepRepair)
                                {
                                    repairMethod = "Explorebeta";
                                    labelDicOne.Add("Label0", repairMethod);
                                    labelDicOne.Add("Label1", "REC");
                                    GAMessageEx gameUpgrade = new GAMessageEx
                                    {
                                        EnumAction = GAAction.ModeSucceed,
                                        Labels = labelDicOne,
                                    };
                                    GA.GetInstance().SendMessageToGA(gameUpgrade);
                                }
                                break;
                            case ProductFunction.PreventDataRecovery:
                                labelDicOne.Add("Label0", "Antidata");
                                labelDicOne.Add("Label1", "REC");
                                GAMessageEx antidataMessage = new GAMessageEx
                                {
                                    EnumAction = GAAction.ModeSucceed,
                                    Labels = labelDicOne,
                                };
                                GA.GetInstance().SendMessageToGA(antidataMessage);
                                break;
                            case ProductFunction.Error1110:
                                labelDicOne.Add("Label0", "1110_Error");
                                labelDicOne.Add("Label1", "REC");
                                GAMessageEx game1110 = new GAMessageEx
                                {
                                    EnumAction = GAAction.ModeSucceed,
                                    Labels = labelDicOne,
                                };
                                GA.GetInstance().SendMessageToGA(game1110);
                                break;
                        }
                    }
                    }
                }
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// 刷新设备信息
        /// </summary>
        protected void UpdateDeviceInfo()
        {
            // With a device connected: show the firmware panel, refresh the titles, and use cached
            // firmware info when the manager has it for this product version, or start a lookup
            // when it does not. With no device: show the DFU guide with the Mac type for Mac
            // functions, or the recovery guide otherwise.
            if (DeviceManager.CheckHasDeviceConnected())
            {
                PageType = ConnectDevicePage.CheckFirmware;
                this.RaisePropertyChanged("DeviceType");
                this.RaisePropertyChanged("CurrentDeviceSystemVersion");
                this.UpdateConnectDeviceTitle();

                #region 获取固件数据
                string productVersion = DeviceManager.Instance.CurrentDevice.ProductVersion;
                if (string.IsNullOrEmpty(productVersion))
                {
                    // An empty product version cannot be looked up, so the state goes straight to
                    // CheckFailed. The chip test and the GA messages below are then skipped.
                    CFState = CheckFirmwareState.CheckFailed;
                    return;
                }

                var curFirmwareMgr = FirmwareInfoMgr.CurFirmwareMgr;
                // ChangeDevice runs first. UpdateFirmwareInfosAndCDFSate then reads
                // CurrentDeviceFirmwareInfos from the same manager.
                curFirmwareMgr.ChangeDevice(productVersion);
                if (curFirmwareMgr.HasDeviceFirmwareInfo(productVersion))
                {
                    UpdateFirmwareInfosAndCDFSate();
                }
                else
                {
                    string ecid = DeviceManager.Instance.CurrentDevice.ECID;
                    CheckFirmware(productVersion, ecid);
                }

                //判断是否为MAC芯片T2或者M1设备
                this.IsM1M2Mac = MacHandleHelper.CheckIsMacChipDevice(productVersion);
                #endregion

                #region GA
                //进入连接成功模式页面
                switch (ProductFunctionHelper.CurFunctionType)
                {
                    // RepairSystem and RepairMac share the "Fix" label. The second message adds
                    // the repair mode, so both are sent for either function.
                    case ProductFunction.RepairSystem:
                    case ProductFunction.RepairMac:
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.R_EnterFirmwarePage,
                            Label = "Fix"
                        });
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.R_EnterFirmwarePage_Type,
                            Label = IsDeepRepair ? "Deep" : "Standard"
                        });
                        break;
                    case ProductFunction.ResetDevice:
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.R_EnterFirmwarePage,
                            Label = "Reset"
                        });
                        break;
                    case ProductFunction.MacResetDevice:
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.R_EnterFirmwarePage,
                            Label = "Reset Mac"
                        });
                        break;
                    case ProductFunction.iOSUpgrade:
                    case ProductFunction.iOSDowngrade:
                    case ProductFunction.MacUpgrade:
                    case ProductFunction.MacDowngrade:
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.R_EnterFirmwarePage,
                            Label = "Grade"
                        });
                        break;
                }
                #endregion
            }
            else
            {
                // Mac functions skip the device list and go straight to the DFU guide.
                if (ProductFunctionHelper.IsMacFunction)
                {
                    PageType = ConnectDevicePage.DFUGuide;
                    CurrentAppleDeviceType = AppleDevice.Mac;
                }
                else
                {
                    PageType = ConnectDevicePage.RecoveryGuide;
                    // A type left at Mac by a Mac function goes back to the list's first entry.
                    if (CurrentAppleDeviceType == AppleDevice.Mac)
                    {
                        CurrentAppleDeviceType = AppleDevice.iPhone;
                    }
                }

                //进入模式页面   
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.EnterModePage,
                    Label = IsDeepRepair ? "Deep" : "Standard"
                });

                // Sends ModePage messages labelled per function. ResetDevice and iOSToBetaVersion
                // send them only in deep mode, and other functions send none.
                string repairMethod = string.Empty;
                Dictionary<string, string> labelDic = new Dictionary<string, string>();
                switch (ProductFunctionHelper.CurFunctionType)
                {
                    case ProductFunction.RepairSystem:
                        repairMethod = IsDeepRepair ? "DeepRe" : "StandardRe";
                        labelDic.Add("Label0", repairMethod);
                        GAMessageEx gameRepair = new GAMessageEx
                        {
                            EnumAction = GAAction.ModePage,
                            Labels = labelDic,
                        };
                        GA.GetInstance().SendMessageToGA(gameRepair);
                        break;
                    case ProductFunction.ResetDevice:
                        if (IsDeepRepair)
                        {
                            repairMethod = "Factory_Configuration";
                            labelDic.Add("Label0", repairMethod);
                            GAMessageEx gameReset = new GAMessageEx
                            {
                                EnumAction = GAAction.ModePage,
                                Labels = labelDic,
                            };
                            GA.GetInstance().SendMessageToGA(gameReset);
                        }
                        break;
                    case ProductFunction.iOSToBetaVersion:
                        if (IsDeepRepair)
                        {
                            repairMethod = "Explorebeta";
                            labelDic.Add("Label0", repairMethod);
                            GAMessageEx gameUpgrade = new GAMessageEx
                            {
                                EnumAction = GAAction.ModePage,
                                Labels = labelDic,
                            };
                            GA.GetInstance().SendMessageToGA(gameUpgrade);
                        }
                        break;
                    case ProductFunction.PreventDataRecovery:
                        labelDic.Add("Label0", "Antidata");
                        GAMessageEx antidataMessage = new GAMessageEx
                        {
                            EnumAction = GAAction.ModePage,
                            Labels = labelDic
                        };
                        GA.GetInstance().SendMessageToGA(antidataMessage);
                        break;
                    case ProductFunction.Error1110:
                        labelDic.Add("Label0", "1110_Error");
                        GAMessageEx game11110 = new GAMessageEx
                        {
                            EnumAction = GAAction.ModePage,
                            Labels = labelDic,
                        };
                        GA.GetInstance().SendMessageToGA(game11110);
                        break;
                }
            }
        }

        /// <summary>
        /// 更新固件下载框的状态
        /// </summary>
        protected void UpdateFirmwaresComboBoxState()
        {
            // Shown for every non-Mac function. For Mac functions it is hidden on a T2-chip device
            // or outside deep repair, so among Mac functions only deep repair on a non-T2 device
            // shows it.
            bool shouldShow = true;

            if (ProductFunctionHelper.IsMacFunction)
            {
                //先确定是不是Mac， 再判断是不是芯片设备
                if (MacHandleHelper.CheckIsT2ChipDevice(DeviceManager.Instance.CurrentDevice?.ProductVersion))
                {
                    shouldShow = false;
                }
                else if(!ParamesMgr.CurParames.IsDeepRepair)
                {
                    shouldShow = false;
                }
            }

            this.IsShowFirmwaresComboBox = shouldShow;
        }

        /// <summary>
        /// 刷新固件标题
        /// </summary>
        protected void UpdateFirmwareTitle()
        {
            // Does nothing until a lookup succeeds, leaving the old title in place.
            // FirmwareVersion is copied from the selection first, so a formatted title such as
            // version 17.0 in the ready-for-download text shows the current choice.
            if (CFState == CheckFirmwareState.CheckSuccessed)
            {
                if (CurrentSelectFirmware != null)
                {
                    FirmwareVersion = CurrentSelectFirmware.Version;
                }

                //是否显示版本号标记位
                if (this.IsShowVersionInfo)
                {
                    var str = Components.LanSer.GetString("Firmware_version_number_XXX_is_ready_for_download");
                    FirmwareTitle = string.Format(str, FirmwareVersion);
                }
                else
                {
                    var str = Components.LanSer.GetString("Firmware_is_ready_to_download");
                    FirmwareTitle = str;
                }
            }
        }

        /// <summary>
        /// 刷新下载了固件的标题
        /// </summary>
        protected void UpdateDownloadedTitle()
        {
            // Written only while IsDownloaded is true; when the flag goes false, the old text
            // remains.
            if (this.IsDownloaded)
            {
                //是否显示版本号标记位
                if (this.IsShowVersionInfo)
                {
                    var str = Components.LanSer.GetString("The_firmware_package_0_is_ready");
                    DownloadedTitle = string.Format(str, this.FirmwareVersion);
                }
                else
                {
                    var str = Components.LanSer.GetString("The_firmware_package_is_ready_to_install");
                    DownloadedTitle = str;
                }
            }
        }

        /// <summary>
        /// 是否显示版本号标记位
        /// </summary>
        protected bool IsShowVersionInfo
        {
            get
            {
                // Follows the same rule as the combo box: false for Mac functions outside deep
                // repair or on T2 devices, and true otherwise.
                if (ProductFunctionHelper.IsMacFunction)
                {
                    if(!ParamesMgr.CurParames.IsDeepRepair)
                    {
                        return false;
                    }

                    if (MacHandleHelper.CheckIsT2ChipDevice(DeviceManager.Instance.CurrentDevice.ProductVersion))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// 刷新按钮文本信息
        /// </summary>
        protected void UpdateBtnString()
        {
            // Functions not listed here leave the previous button text in place.
            switch (ProductFunctionHelper.CurFunctionType)
            {
                case ProductFunction.RepairSystem:
                case ProductFunction.RepairMac:
                    this.StrBtnText = ParamesMgr.CurParames.IsDeepRepair ? Components.LanSer.GetString("Deep_Repair_Now") : Components.LanSer.GetString("Standard_Repair_Now");
                    break;
                case ProductFunction.ResetDevice:
                case ProductFunction.MacResetDevice:
                    this.StrBtnText = Components.LanSer.GetString("Start_Reset");
                    break;
                case ProductFunction.iOSUpgrade:
                case ProductFunction.MacUpgrade:
                case ProductFunction.iOSToBetaVersion:
                    this.StrBtnText = Components.LanSer.GetString("Initiating_upgrade");
                    break;
                case ProductFunction.iOSDowngrade:
                case ProductFunction.MacDowngrade:
                    this.StrBtnText = Components.LanSer.GetString("Initiating_downgrade");
                    break;
                case ProductFunction.PreventDataRecovery:
                case ProductFunction.Error1110:
                    this.StrBtnText = Components.LanSer.GetString("Start_Repair");
                    break;
            }

        }

        /// <summary>
        /// 刷新连接设备标题
        /// </summary>
        protected void UpdateConnectDeviceTitle()
        {
            // Returns without touching the title when no device is connected. The DFU and recovery
            // titles format only the device type; the normal-mode title also takes the device
            // name.
            if (!DeviceManager.CheckHasDeviceConnected())
            {
                return;
            }

            DeviceState state = DeviceManager.Instance.CurrentDevice.State;
            switch (state)
            {
                case DeviceState.DfuMode:
                    {
                        string str = Components.LanSer.GetString("Aria_yang_iPhone_6s_is_Connected_Now_DFU_Mode_");
                        // Mac functions use the "Connected" text in DFU mode in place of the
                        // mode-specific one.
                        if (ProductFunctionHelper.IsMacFunction)
                        {
                            str = Components.LanSer.GetString("Connected");
                        }
                        ConnectDeviceTitle = string.Format(str, DeviceType);
                    }
                    break;
                case DeviceState.RecoveryMode:
                    {
                        string str = Components.LanSer.GetString("iPhone_5_is_Connected_Now_Recovery_Mode_");
                        ConnectDeviceTitle = string.Format(str, DeviceType);
                    }
                    break;
                default:
                    {
                        string str = Components.LanSer.GetString("Aria_yang_iPhone_6s_is_Connected_Now");
                        // Names longer than 30 characters are cut to 30 and followed by "...", so
                        // a 35-character name becomes 33 characters.
                        string name = DeviceManager.Instance.CurrentDevice.DeviceName;
                        //设备名称太长时，截取30字符，不包括“...”
                        if (name.Length > 30)
                        {
                            name = name.Substring(0, 30) + "...";
                        }
                        ConnectDeviceTitle = string.Format(str, DeviceType, name);
                    }
                    break;
            }
        }

        /// <summary>
        /// 检查固件
        /// </summary>
        /// <param name="productVersion"></param>
        /// <param name="ecid"></param>
        protected void CheckFirmware(string productVersion, string ecid)
        {
            //为空获取失败
            if (string.IsNullOrEmpty(productVersion))
            {
                // An empty product version fails at once on the calling thread, and no task is
                // started.
                CFState = CheckFirmwareState.CheckFailed;
                return;
            }

            //获取到的设备类型
            DeviceState State = DeviceManager.Instance.CurrentDevice.State;
            // The state and OS version are read before the task starts, so the labels describe the
            // device as it was when the lookup began.
            string deviceOsVersion = DeviceManager.Instance.CurrentDevice.OSVersion;

            //开线程获取
            Task.Factory.StartNew(() =>
            {
                //开始获取固件
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.R_GetingFirmwareVersion002,
                    Label = State.ToString()
                });
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.R_GetFirmwareVersionOK002_Type,
                    Label = IsDeepRepair ? "Deep" : "Standard"
                });
                // CFState becomes Checking on the worker thread. That disables the download button
                // and, through the handler chain, sets IsDownloaded to false.
                CFState = CheckFirmwareState.Checking;

                var curFirmwareMgr = FirmwareInfoMgr.CurFirmwareMgr;
                // UpdateFirmwareInfo runs on this worker thread. Success is judged afterwards by
                // whether the manager now has info for the product version, not by a return value.
                curFirmwareMgr.UpdateFirmwareInfo(productVersion, ecid);

                if (curFirmwareMgr.HasDeviceFirmwareInfo(productVersion))
                {
                    UpdateFirmwareInfosAndCDFSate();
                    //获取固件成功
                    FirmwareInfo item = CurrentSelectFirmware;
                    // When filtering left nothing, UpdateFirmwareInfosAndCDFSate has already set
                    // CheckFailed, and no success message is sent.
                    if (item == null)
                    {
                        return;
                    }

                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.R_GetFirmwareVersionOK002,
                        Label = State.ToString(),
                    });
                    //正常获取固件系统版本
                    string versionLabel = string.Empty;
                    // The label is "<OS>-<firmware>"; for example, OS 16.1 and firmware 17.0 give
                    // "16.1-17.0", and a null or empty OS gives "000-17.0".
                    if (deviceOsVersion != null && deviceOsVersion.Length > 0)
                    {
                        versionLabel = deviceOsVersion + "-" + item.Version;
                    }
                    else
                    {
                        versionLabel = "000-" + item.Version;
                        
                    }
                    //成功获取固件设备版本
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.FirmwareVersion,
                        Label = versionLabel
                    });

                }
                else
                {
                    // On failure the label is "<OS>-ErrorInternet", or "000-ErrorInternet" when
                    // the OS version is empty.
                    CFState = CheckFirmwareState.CheckFailed;
                    //无网络 获取固件失败
                    string versionLabel = string.Empty;
                    if (deviceOsVersion != null && deviceOsVersion.Length > 0)
                    {
                        versionLabel = deviceOsVersion + "-ErrorInternet";
                    }
                    else
                    {
                        versionLabel = "000-ErrorInternet";
                    }
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.FirmwareVersion,
                        Label = versionLabel
                    });
                }
            }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }
    }
}
