/*
 * Backs the main window: keeps a localized title in step with the current product function and
 * language, and reacts to device mode changes. The constructor wires it to the language service,
 * to AppVM's PropertyChanged, to three DeviceModePropertyChanged handlers and to network
 * availability; every title change goes through UpdateTitle. On a device mode change one handler
 * sends GAMessageEx messages through GA.GetInstance(), one starts a background firmware-info
 * preload, and one shows a one-time notice when the device's ProductVersion is in a fixed list.
 * Command properties build a fresh RelayCommand on each read.
 */
using AppService.Component;
using AppService.VVM;
using CommonRegister.Helpers;
using ReiBoot.Controls;
using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Helper.Network;
using ReiBoot.Manager;
using ReiBoot.View.BackupRestore;
using ReiBoot.View.DeviceReset;
using iTunesRepairCommon.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TS.Framework;
using TS.UI.Controls;
using TS.UI.Presentations;
using ReiBoot.ViewModels.DialogVM;

namespace ReiBoot.ViewModels
{
    class MainWindowVM : ViewModelBase
    {
        #region property define

        //窗体Title
        private string _strTitle = String.Empty;
        /// <summary>
        /// Unlike the AppVM setters, this one raises StrTitle on every assignment, even when the
        /// text is unchanged, so each UpdateTitle call that hits a case notifies bindings.
        /// </summary>
        public string StrTitle
        {
            get { return _strTitle; }
            set
            {
                _strTitle = value;
                RaisePropertyChanged("StrTitle");
            }
        }

        //主窗体返回按钮是否启用
        private bool _backBtnEnable = true;
        public bool BackBtnEnable
        {
            get { return _backBtnEnable; }
            set
            {
                _backBtnEnable = value;
                RaisePropertyChanged("BackBtnEnable");
            }
        }

        private System.Collections.Hashtable _gaDeviceFlag = new System.Collections.Hashtable();
        public System.Windows.Visibility ItunesBtnVisibility
        {
            get { return _itunesBtnVisibility; }
            set
            {
                _itunesBtnVisibility = value;
                RaisePropertyChanged("ItunesBtnVisibility");
            }
        }
        private System.Windows.Visibility _itunesBtnVisibility = Visibility.Collapsed;
        public System.Globalization.CultureInfo CurrentCultureInfo
        {
            get { return _currentCultureInfo; }
            set
            {
                _currentCultureInfo = value;
                RaisePropertyChanged("CurrentCultureInfo");
            }
        }
        private System.Globalization.CultureInfo _currentCultureInfo;

        public System.Windows.Visibility DiscountBtnVisibility
        {
            get { return _discountBtnVisibility; }
            set
            {
                _discountBtnVisibility = value;
                RaisePropertyChanged("DiscountBtnVisibility");
            }
        }
        private System.Windows.Visibility _discountBtnVisibility = Visibility.Collapsed;
        #endregion
        #region GA

        bool _globalflag = true;

        private DateTime _openProgramsTime = DateTime.Now;

        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public MainWindowVM():base()
        {
            // Subscriptions come before UpdateTitle so the first title and later language or
            // function changes all pass through the same method; of these handlers only the
            // unsupported-device one is ever removed, so the sources keep this instance
            // referenced.
            Components.LanSer.LanguageChangedEvent += OnLanguageChanged;
            AppVM.Instance.PropertyChanged += OnAppvmPropertyChanged;

            // Three independent handlers share this event: GA messages, firmware preload and the
            // unsupported-device check.
            DeviceManager.Instance.DeviceModePropertyChanged += this.DeviceModePropertyChangedForGA;
            //移动固件下载到设备连接之后再进行
            DeviceManager.Instance.DeviceModePropertyChanged += this.DeviceModePropertyChangedForUpdateFirmware;
            DeviceManager.Instance.DeviceModePropertyChanged += this.DeviceModePropertyChangedForDetectUnsuportDevice;
            

            NetworkStatus.AvailabilityChanged += NetworkStatus_AvailabilityChanged;

            UpdateTitle();
            // Copied once at construction; a later change to NewRegisterBuyHelper.IsRegisted is
            // not picked up here.
            AppVM.Instance.IsRegister = NewRegisterBuyHelper.IsRegisted;
            // Reset after the subscriptions so the two-second start_connect window in
            // DeviceModePropertyChangedForGA is measured from the end of construction.
            _openProgramsTime = DateTime.Now;

            // Appends a handler each time a MainWindowVM is constructed, so GAHelper.UploadClose
            // runs once per instance whenever RestartAction is invoked.
            iTunesFixHelper.RestartAction += () =>
            {
                GAHelper.UploadClose();
            };
        }

        #endregion
      
        /// <summary>
        /// Exact, case-sensitive strings compared with the connected device's ProductVersion in
        /// DeviceModePropertyChangedForDetectUnsuportDevice.
        /// </summary>
        protected List<String> _unsuportInfos = new List<String>()
        {
            "iPhone1,1","iPhone1,2","iPhone2,1"
        };

        public override void OnActivate()
        {
            base.OnActivate();
        }


        #region EventHandlers
        /// <summary>
        /// Rebuilds the title with strings from the new language; a null NewValue sets
        /// CurrentCultureInfo to null instead of keeping the old culture.
        /// </summary>
        protected void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
        {
            UpdateTitle();
            CurrentCultureInfo = args.NewValue == null ? null : args.NewValue.Culture;
        }

        protected void OnAppvmPropertyChanged(object obj, PropertyChangedEventArgs args)
        {
            if(args == null)
            {
                return;
            }

            // Only CurFunctionType changes matter here; every other AppVM notification is ignored.
            if (args.PropertyName.Equals("CurFunctionType"))
            {
                UpdateTitle();
            }
        }

        private void DeviceModePropertyChangedForGA(object sender, DeviceModeEventArg e)
        {
            // Seconds since _openProgramsTime was set: an event 1.5 s after construction gives
            // 1.5, which passes the <= 2 test below, while 3.0 does not.
            double connectTime = (DateTime.Now - _openProgramsTime).TotalSeconds;
            if (DeviceManager.CheckHasDeviceConnected())
            { 
                if (connectTime <= 2)
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = ReiBoot.Helper.GAAction.start_connect, Label = String.Empty });
                }
                // _globalflag starts true and is cleared after the first send, so global_connect
                // goes out once per instance, labelled with the function active at that first
                // connection.
                if (_globalflag)
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = ReiBoot.Helper.GAAction.global_connect, Label = ProductFunctionHelper.CurFunctionType.ToString() });
                    _globalflag = false;
                }
                // Sent on every mode change while a device is connected, with no deduplication.
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = ReiBoot.Helper.GAAction.Deviceldentified_App, Label = "NULL" });
            }
            // Uses the event's own State rather than CheckHasDeviceConnected, so this can send
            // even when the block above did not; only this send is wrapped, and any exception from
            // it is swallowed inside the handler.
            if (e.State != DeviceMode.Unknown)
            {
                try
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = ReiBoot.Helper.GAAction.USB_connect_success, Label = ProductFunctionHelper.CurFunctionType.ToString() });
                }
                catch { }
            }
        }

        private void DeviceModePropertyChangedForUpdateFirmware(object sender, DeviceModeEventArg e)
        {
            if (DeviceManager.CheckHasDeviceConnected())
            {
                // Version and ECID are read here, before the task starts, so the preload uses the
                // device seen at this event; a null CurrentDevice passes both as null.
                var version = DeviceManager.Instance.CurrentDevice?.ProductVersion;
                var ecid = DeviceManager.Instance.CurrentDevice?.ECID;

                // Starts PreloadFirmwareInfo on the default thread-pool scheduler without waiting,
                // so the handler returns at once; DenyChildAttach stops tasks created inside from
                // attaching to this one.
                Task.Factory.StartNew(() =>
                {
                    ReiBoot.Manager.FirmwareInfoMgr.FirmwareInfoMgr.CurFirmwareMgr.PreloadFirmwareInfo(version, ecid);
                }, CancellationToken.None,
                TaskCreationOptions.DenyChildAttach,
                TaskScheduler.Default);
            }
        }

        private void DeviceModePropertyChangedForDetectUnsuportDevice(object sender, DeviceModeEventArg e)
        {
            // Nothing to check without a connected device; the handler stays subscribed for later
            // events.
            if (!DeviceManager.CheckHasDeviceConnected())
            {
                return;
            }

            if (_unsuportInfos.Contains(DeviceManager.Instance.CurrentDevice?.ProductVersion))
            {
                // Unsubscribes before showing the notice, so later mode changes skip this check
                // and the notice appears at most once per instance.
                DeviceManager.Instance.DeviceModePropertyChanged -= this.DeviceModePropertyChangedForDetectUnsuportDevice;
                // The dialog is created on the UI thread with the application's main window as
                // owner; the assembly title fills the localized string's format placeholder and is
                // also the caption.
                AppService.Core.Execute.OnUIThread(() =>
                {
                    CustomMessageDialog.ShowMessage<OkMessageDialog>(
                            String.Format(Components.LanSer.GetString("Your_device_is_not_supported_by_ReiBoot_Please_try"), MainAssemblyHelper.Instance.Title),
                            MainAssemblyHelper.Instance.Title, System.Windows.MessageBoxImage.Asterisk, System.Windows.Application.Current.MainWindow);
                });
            }
        }
        private void NetworkStatus_AvailabilityChanged(object sender, NetworkStatusChangedArgs e)
        {
        }
        #endregion

        #region Commands
        public RelayCommand iTunesCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                }, null);
            }
        }

        public RelayCommand ShowShareitDialogCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    Dictionary<String, String> dicGaMsg = new Dictionary<string, string>();
                }, null);
            }
        }

        /// <summary>
        /// Like the other command properties, returns a new RelayCommand on each read; running it
        /// shows DiscountDialog on the UI thread with IsShowCloseProgram set to false.
        /// </summary>
        public RelayCommand DiscountCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    AppService.Core.Execute.OnUIThread(() =>
                    {
                        DialogManager.ShowDialog<DiscountDialog>(new ReiBoot.ViewModels.DialogVM.DiscountDlgVM { IsShowCloseProgram = false });
                    });
                }, null);
            }
        }

        #endregion

        /// <summary>
        /// Maps ProductFunctionHelper.CurFunctionType, not the AppVM property that triggers the
        /// call, to a localized title key; paired functions share a title, e.g. iOSUpgrade and
        /// iOSDowngrade both yield iOS_Upgrade_Downgrade, and Backup and Restore both yield
        /// data_backuprestore.
        /// </summary>
        private void UpdateTitle()
        {
            switch (ProductFunctionHelper.CurFunctionType)
            {
                case ReiBoot.Enum.ProductFunction.MainWindows:
                    StrTitle = "";
                    break;
                case ReiBoot.Enum.ProductFunction.RepairSystem:
                    StrTitle = Components.LanSer.GetString("iOS_System_Repair");
                    break;
                case ReiBoot.Enum.ProductFunction.EnterExitRecovery:
                    StrTitle = Components.LanSer.GetString("Enter_Exit_Recovery_Mode");
                    break;
                case ReiBoot.Enum.ProductFunction.ResetDevice:
                    StrTitle = Components.LanSer.GetString("Reset_Device");
                    break;
                case ReiBoot.Enum.ProductFunction.MacResetDevice:
                    StrTitle = Components.LanSer.GetString("Mac_OS_Reset");
                    break;
                case ReiBoot.Enum.ProductFunction.MoreTools:
                    StrTitle = Components.LanSer.GetString("More_Features");
                    break;
                case ReiBoot.Enum.ProductFunction.iOSUpgrade:
                case ReiBoot.Enum.ProductFunction.iOSDowngrade:
                    StrTitle = Components.LanSer.GetString("iOS_Upgrade_Downgrade");
                    break;
                case ReiBoot.Enum.ProductFunction.RepairMac:
                    StrTitle = Components.LanSer.GetString("Repair_MacOS_system_issues");
                    break;
                case ReiBoot.Enum.ProductFunction.MacUpgrade:
                case ReiBoot.Enum.ProductFunction.MacDowngrade:
                    StrTitle = Components.LanSer.GetString("macOS_Upgrade_Downgrade");
                    break;
                case ReiBoot.Enum.ProductFunction.iOSToBetaVersion:
                    StrTitle = Components.LanSer.GetString("Explore_iOS_Beta_features_");
                    break;
                case ReiBoot.Enum.ProductFunction.PreventDataRecovery:
                    StrTitle = Components.LanSer.GetString("antidata_recovery_mode");
                    break;
                case ReiBoot.Enum.ProductFunction.Error1110:
                    StrTitle = Components.LanSer.GetString("1110_error_repair");
                    break;
                case ProductFunction.Backup:
                case ProductFunction.Restore:
                    StrTitle = Components.LanSer.GetString("data_backuprestore");
                    break;
                // Any other function leaves StrTitle as it was, so the previous title stays in
                // place and no notification is raised.
                default:
                    break;
            }
        }
    }
}
