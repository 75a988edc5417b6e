/*
 * Drives the page shown once a firmware package is in place, before a repair, reset, upgrade or
 * downgrade starts. OnActivate subscribes to language changes and computes Title and StrBtnText
 * through UpdateString, which runs again on each language change; OnDeactivate detaches the
 * handler. RepairCommand sends a function-specific GA message, confirms the firmware file still
 * exists, and runs RepairCheckLogics. It navigates to the repair page only after both pass, and
 * returns to the BackTarget page if the file is gone. BackTarget follows the download-failure
 * page's rules, except that iOSToBetaVersion and Error1110 always return to the device connection
 * page.
 */
using TSCommon;
using AppService.Component;
using AppService.VVM;
using ReiBoot.Enum;
using ReiBoot.Interface;
using ReiBoot.Manager;
using ReiBoot.View.FixiOS;
using ReiBoot.View.ProblemGuide;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using TS.UI.Controls;
using ReiBoot.Controls;
using TS.UI.Presentations;
using ReiBoot.Helper;
using ReiBoot.View;

namespace ReiBoot.ViewModels.FixiOS
{
    internal class ReadyFirmwareVM : ViewModelBase, INavigationBack
    {
        #region Properties
        public string StrBtnText
        {
            get { return _strBtnText; }
            set
            {
                _strBtnText = value;
                RaisePropertyChanged("StrBtnText");
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Read-only passthrough with no change notification of its own, which is why OnActivate
        /// raises it explicitly.
        /// </summary>
        public string DeviceType { get { return ParamesMgr.CurParames.DeviceType; } }

        /// <summary>
        /// Each read of the property builds a new command. Every invocation re-runs the messages,
        /// file check and repair checks from the start.
        /// </summary>
        public RelayCommand RepairCommand
        {
            get
            {
                return new RelayCommand(delegate
                {
                    // Shared by the PreventDataRecovery and Error1110 branches. Label2 records the
                    // firmware source and Label5 the firmware version; for example, a local file
                    // gives "ImportFile".
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    switch (ProductFunctionHelper.CurFunctionType)
                    {
                        case ProductFunction.iOSUpgrade:

                            GA.GetInstance().SendMessageToGA(new GAMessageEx
                            {
                                EnumAction = GAAction.start_UD_Type,
                                Label = "up"
                            });
                            break;

                        case ProductFunction.iOSDowngrade:

                            GA.GetInstance().SendMessageToGA(new GAMessageEx
                            {
                                EnumAction = GAAction.start_UD_Type,
                                Label = "down"
                            });
                            break;

                        case ProductFunction.PreventDataRecovery:
                            dict.Add("Label2", ParamesMgr.CurParames.IsLocalFile ? "ImportFile" : "DownloadFile");
                            dict.Add("Label5", ParamesMgr.CurParames.FirmwareVersion);
                            GA.GetInstance().SendMessageToGA(new GAMessageEx
                            {
                                EnumAction = GAAction.Click_Antidata,
                                Labels = dict
                            });
                            break;

                        case ProductFunction.Error1110:
                            dict.Add("Label2", ParamesMgr.CurParames.IsLocalFile ? "ImportFile" : "DownloadFile");
                            dict.Add("Label5", ParamesMgr.CurParames.FirmwareVersion);
                            GA.GetInstance().SendMessageToGA(new GAMessageEx
                            {
                                EnumAction = GAAction.Click_1110,
                                Labels = dict
                            });
                            break;

                        default:
                            break;
                    }

                    // 防止用户放置的固件丢失
                    if (!File.Exists(ParamesMgr.CurParames.FirmwareFile))
                    {
                        // The first GA message has already been sent by this point. The dialog is
                        // shown, and then the page returns to whatever BackTarget resolves for the
                        // current function.
                        CustomMessageDialog.ShowMessage<ConfirmMessageDialog>(Components.LanSer.GetString("Your_firmware_has_been_detected_as_lost_please_dow"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, Application.Current.MainWindow);
                        NavigationHelper.BrowseBack(((INavigationBack)this).BackTarget);
                        return;
                    }

                    // 开始修复前检查
                    RepairCheckLogics check = new RepairCheckLogics();
                    // A failed check returns without navigating and leaves the user on this page.
                    if (check.CheckRepairConditions() == false)
                    {
                        return;
                    }

                    // Created empty, so Begin_1110 is sent with no labels.
                    Dictionary<string, string> dictLabels = new Dictionary<string, string>();
                    switch (ProductFunctionHelper.CurFunctionType)
                    {
                        case ProductFunction.Error1110:
                            GA.GetInstance().SendMessageToGA(new GAMessageEx
                            {
                                EnumAction = GAAction.Begin_1110,
                                Labels = dictLabels
                            });
                            break;

                        default:
                            break;
                    }
                    // Reached only when the firmware file exists and all repair conditions pass.
                    NavigationHelper.GoToPage(_uriRepairing);
                });
            }
        }
        #endregion
        #region INavigationBack
        /// <summary>
        /// Functions not listed get string.Empty.
        /// </summary>
        string INavigationBack.BackTarget
        {
            get
            {
                string backTarget = string.Empty;
                switch (ProductFunctionHelper.CurFunctionType)
                {
                    case ProductFunction.RepairSystem:
                    case ProductFunction.RepairMac:
                    case ProductFunction.MacUpgrade:
                    case ProductFunction.MacDowngrade:
                        if (NavigationHistoryHelper.IsHistoryPage<ProblemGuideMainView>())
                        {
                            backTarget = _uriConnect;
                        }
                        else if (DeviceManager.CheckHasDeviceConnected())
                        {
                            backTarget = _uriConnect;
                        }
                        else
                        {
                            backTarget = _uriMode;
                        }
                        break;

                    case ProductFunction.ResetDevice:
                    case ProductFunction.MacResetDevice:
                        if (DeviceManager.CheckHasDeviceConnected())
                        {
                            backTarget = _uriConnect;
                        }
                        else
                        {
                            backTarget = _uriReset;
                        }
                        break;

                    case ProductFunction.iOSUpgrade:
                    case ProductFunction.iOSDowngrade:
                        if (DeviceManager.CheckHasDeviceConnected() && DeviceManager.Instance.CurrentDevice.State == DeviceState.Normal)
                        {
                            backTarget = _uriVersion;
                        }
                        else
                        {
                            backTarget = _uriMode;
                        }
                        break;

                    case ProductFunction.iOSToBetaVersion:
                    case ProductFunction.Error1110:
                        // Both functions go straight back to the connect page, whatever the device
                        // state or history.
                        backTarget = _uriConnect;
                        break;

                    case ProductFunction.PreventDataRecovery:
                        if (DeviceManager.CheckHasDeviceConnected())
                        {
                            backTarget = _uriConnect;
                        }
                        else
                        {
                            backTarget = _uriPreventData;
                        }
                        break;

                    default:
                        break;
                }

                return backTarget;
            }
        }

        /// <summary>
        /// The order matters here. The subscription is made first, then DeviceType is raised and
        /// both strings are built, all before the base activation runs.
        /// </summary>
        public override void OnActivate()
        {
            LogHelper.WriteLog(String.Format("ReadyFirmwareVM OnActivate"));
            _lanSer.LanguageChangedEvent += OnLanguageChanged;
            RaisePropertyChanged("DeviceType");
            UpdateString();
            base.OnActivate();
        }

        public override void OnDeactivate()
        {
            _lanSer.LanguageChangedEvent -= OnLanguageChanged;
            base.OnDeactivate();
        }

        /// <summary>
        /// Always returns true, so back navigation from this page is never blocked.
        /// </summary>
        public bool CanNavigationBack()
        {
            return true;
        }

        public override void OnClosing(ref bool isCancel)
        {
            // Only sends the message; isCancel is never changed, so closing proceeds.
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.ReadyFirmwareVM_ClosePage, Label = "CloseStartRepairPage" });
        }
        #endregion

        #region function
        /// <summary>
        /// Controls whether the title includes the firmware version. It is false for a local file.
        /// For RepairMac it is also false unless deep repair is selected on a device that
        /// CheckIsT2ChipDevice does not flag. For example, RepairMac with deep repair on a flagged
        /// device gives false, and the generic title is shown.
        /// </summary>
        protected bool IsShowVersionInfo
        {
            get
            {
                bool res = true;

                if (ParamesMgr.CurParames.IsLocalFile)
                {
                    res = false;
                }
                else if (ProductFunction.RepairMac == ProductFunctionHelper.CurFunctionType)
                {
                    if (!ParamesMgr.CurParames.IsDeepRepair)
                    {
                        res = false;
                    }
                    else if (MacHandleHelper.CheckIsT2ChipDevice(DeviceManager.Instance.CurrentDevice.ProductVersion))
                    {
                        res = false;
                    }
                }

                return res;
            }
        }

        protected void UpdateString()
        {
            // The versioned title fills placeholder 0 with the current firmware version.
            if (IsShowVersionInfo)
            {
                string text = Components.LanSer.GetString("The_firmware_package_0_is_ready");
                Title = string.Format(text, ParamesMgr.CurParames.FirmwareVersion);
            }
            else
            {
                Title = Components.LanSer.GetString("The_firmware_package_is_ready_to_install");
            }
            // A function not listed leaves StrBtnText at its previous value, or empty on first
            // use.
            switch (ProductFunctionHelper.CurFunctionType)
            {
                case ProductFunction.RepairSystem:
                case ProductFunction.RepairMac:
                    // Repair functions pick their label from the deep-repair flag, so a change to
                    // that flag shows up only after UpdateString runs again.
                    StrBtnText = ParamesMgr.CurParames.IsDeepRepair ? Components.LanSer.GetString("Deep_Repair_Now") : Components.LanSer.GetString("Standard_Repair_Now");
                    break;

                case ProductFunction.ResetDevice:
                case ProductFunction.MacResetDevice:
                    StrBtnText = Components.LanSer.GetString("Start_Reset");
                    break;

                case ProductFunction.iOSUpgrade:
                case ProductFunction.MacUpgrade:
                case ProductFunction.iOSToBetaVersion:
                    StrBtnText = Components.LanSer.GetString("Initiating_upgrade");
                    break;

                case ProductFunction.iOSDowngrade:
                case ProductFunction.MacDowngrade:
                    StrBtnText = Components.LanSer.GetString("Initiating_downgrade");
                    break;

                case ProductFunction.PreventDataRecovery:
                case ProductFunction.Error1110:
                    StrBtnText = Components.LanSer.GetString("Start_Repair");
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds both localized strings so the title and button follow the new language without
        /// reactivating the page.
        /// </summary>
        protected void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
        {
            UpdateString();
        }
        #endregion
        #region Fields

        /// <summary>
        /// Starts empty until UpdateString assigns a label.
        /// </summary>
        protected string _strBtnText = string.Empty;

        protected string _title = String.Empty;
        /// <summary>
        /// Resolved from the IoC container at construction and used only for subscribing to and
        /// unsubscribing from language changes.
        /// </summary>
        ILanguageService _lanSer = AppService.Core.IoC.Get<ILanguageService>();

        private const string _uriConnect = "/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
        private const string _uriMode = "/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml";
        private const string _uriReset = "/ReiBoot;component/View/DeviceReset/DeviceResetMainView.xaml";
        private const string _uriVersion = "/ReiBoot;component/View/Downgrade/CheckDowngradeFirmwareView.xaml";
        private const string _uriPreventData = "/ReiBoot;component/View/PreventDataRecovery/PreventDataMainView.xaml";
        /// <summary>
        /// The only forward navigation target, used once all repair checks pass.
        /// </summary>
        private const string _uriRepairing = "/ReiBoot;component/View/FixiOS/RepairView.xaml";
        #endregion
    }
}
