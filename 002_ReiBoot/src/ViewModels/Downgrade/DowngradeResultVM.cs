/*
 * Shows the result of an iOS upgrade, downgrade, beta or reset run and offers next steps after a
 * failure. On activation it copies the success flag and error code from RepairResultMgr and sends
 * GAMessageEx records chosen by the current ProductFunction. It then maps the error code and the
 * shared deep-repair flag to a RepairFailType. Setting FailType raises PropertyChanged, which this
 * class listens to itself, so each failed run sends one more message keyed by the fail type. The
 * commands navigate back to the main view or into the fix pages, updating the shared function type
 * and deep-repair flag. Exiting recovery runs in the background and finishes in
 * OnExitRecoveryFinished on the UI thread.
 */
using AppService.Core;
using AppService.VVM;
using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Manager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using TS.UI.Controls;
using TS.UI.Presentations;
using TSCommon;

namespace ReiBoot.ViewModels.Downgrade
{
    /// <summary>
    /// Result page view model; as INavigationBack it always allows going back, and the back target
    /// is the main view.
    /// </summary>
    internal class DowngradeResultVM : ViewModelBase, INavigationBack
    {
        /// <summary>
        /// Starts true and is overwritten from RepairResultMgr on each activation.
        /// </summary>
        protected bool _repairSuccess = true;

        protected int _repairErrorCode;

        protected RepairFailType _failType;

        /// <summary>
        /// Starts true and changes only when UpdateDeviceIsRecovery runs, which happens only on the
        /// error-68 path, so other paths keep the previous value.
        /// </summary>
        protected bool _deviceIsRecovery = true;

        private AppService.Component.ILanguageService _lanSer = IoC.Get<AppService.Component.ILanguageService>();

        /// <summary>
        /// Set by ExitRecoveryCommand through an out parameter and closed and cleared by
        /// OnExitRecoveryFinished.
        /// </summary>
        private WaittingDialog _waittingDlg;

        public bool RepairSuccess
        {
            get
            {
                return _repairSuccess;
            }
            set
            {
                _repairSuccess = value;
                RaisePropertyChanged("RepairSuccess");
            }
        }

        public int RepairErrorCode
        {
            get
            {
                return _repairErrorCode;
            }
            set
            {
                _repairErrorCode = value;
                RaisePropertyChanged("RepairErrorCode");
            }
        }

        public RepairFailType FailType
        {
            get
            {
                return _failType;
            }
            set
            {
                _failType = value;
                RaisePropertyChanged("FailType");
            }
        }

        /// <summary>
        /// Reads straight through to the shared ParamesMgr.CurParames, so bindings only see a new
        /// value when this notification is raised, as OnActivate does.
        /// </summary>
        public bool IsDeepRepair
        {
            get
            {
                return ParamesMgr.CurParames.IsDeepRepair;
            }
            set
            {
                RaisePropertyChanged("IsDeepRepair");
            }
        }

        string INavigationBack.BackTarget => "/ReiBoot;component/View/MainView.xaml";

        public bool DeviceIsRecovery
        {
            get
            {
                return _deviceIsRecovery;
            }
            set
            {
                _deviceIsRecovery = value;
                RaisePropertyChanged("DeviceIsRecovery");
            }
        }

        /// <summary>
        /// Each read builds a new RelayCommand. Browsing back to the main view first puts the
        /// select-fix-mode page directly on top of it, and setting IsDeepRepair to true sends the
        /// next result through the deep branch of OnActivate.
        /// </summary>
        public RelayCommand DeepRepairCommand => new RelayCommand(delegate
        {
            NavigationHelper.BrowseBack("/ReiBoot;component/View/MainView.xaml");
            NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml");
            ProductFunctionHelper.CurFunctionType = ProductFunction.RepairSystem;
            ParamesMgr.CurParames.IsDeepRepair = true;
        });

        /// <summary>
        /// Same as DeepRepairCommand, but it goes to the connect-device page and clears
        /// IsDeepRepair, so the next result uses the standard branch.
        /// </summary>
        public RelayCommand StandeRepairCommand => new RelayCommand(delegate
        {
            NavigationHelper.BrowseBack("/ReiBoot;component/View/MainView.xaml");
            NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml");
            ProductFunctionHelper.CurFunctionType = ProductFunction.RepairSystem;
            ParamesMgr.CurParames.IsDeepRepair = false;
        });

        public RelayCommand DoneCommand => new RelayCommand(delegate
        {
            NavigationHelper.BrowseBack("/ReiBoot;component/View/MainView.xaml");
        });

        /// <summary>
        /// Returns only to the select-fix-mode page and leaves the function type and deep-repair
        /// flag as they are.
        /// </summary>
        public RelayCommand TryagainCommand => new RelayCommand(delegate
        {
            NavigationHelper.BrowseBack("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml");
        });

        public RelayCommand ContactUSCommand => new RelayCommand(delegate
        {
            MenuCommands.MenuFeedbackCommand.Execute(null);
        });

        public RelayCommand ExitRecoveryCommand => new RelayCommand(delegate
        {
            // Device fields are read with ?., so if there is no current device the dictionary
            // simply holds null values.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("Label0", "Upgrade_Downgrade");
            dictionary.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
            dictionary.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.ClickRecoverExit,
                Labels = dictionary
            });
            // The exit request starts with the completion callback. The close button is then
            // disabled and the waiting dialog is shown and stored in _waittingDlg, where
            // OnExitRecoveryFinished closes it and re-enables the button.
            DeviceManager.Instance.ExitRecoveryMode(OnExitRecoveryFinished, true);
            AppVM.Instance.IsEnabledCloseBtn = false;
            WaittingDialog.ShowMessage(AppService.Component.Components.LanSer.GetString("Exiting_Recovery_Mode_please_wait_"), MainAssemblyHelper.Instance.Title, out _waittingDlg, Application.Current.MainWindow, 30);
        });

        public RelayCommand ViewInstructionsCommand => new RelayCommand(delegate
        {
            TSCommon.__nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.RepairFail, "RepairFail");
        });

        public override void OnActivate()
        {
            LogHelper.WriteLog("DowngradeResultVM OnActivate");
            // Subscribing before FailType is assigned below lets OnPropertyChanged see that
            // assignment. OnDeactivate removes the handler, so repeated activations don't stack
            // handlers.
            base.PropertyChanged += OnPropertyChanged;
            // RepairSuccess is set before FailType so that the handler's early return for
            // successful runs already sees the new value.
            RepairSuccess = RepairResultMgr.Instance.IsSuccessed;
            RepairErrorCode = RepairResultMgr.Instance.ErrorCode;
            RaisePropertyChanged("IsDeepRepair");
            // Only ResetDevice, iOSUpgrade, iOSDowngrade and iOSToBetaVersion send a message here.
            // A failed ResetDevice run sends nothing from this block.
            if (RepairSuccess)
            {
                if (object.Equals(ProductFunction.ResetDevice, ProductFunctionHelper.CurFunctionType))
                {
                    Dictionary<string, string> labels = new Dictionary<string, string>();
                    labels.Add("Label1", "Factory_Configuration");
                    labels.Add("Label7", ParamesMgr.CurParames.DeviceType);
                    labels.Add("Label5", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.ResetSucceed,
                        Labels = labels
                    });
                }
                else if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSUpgrade || ProductFunctionHelper.CurFunctionType == ProductFunction.iOSDowngrade)
                {
                    // For example, iOSDowngrade fails the Equals test and gives "Downgrade_Click".
                    string clickLabel = (object.Equals(ProductFunction.iOSUpgrade, ProductFunctionHelper.CurFunctionType) ? "Upgrade_Click" : "Downgrade_Click");
                    Dictionary<string, string> labels = new Dictionary<string, string>();
                    labels.Add("Label1", clickLabel);
                    labels.Add("Label5", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.SucceedUpgrade_Downgrade,
                        Labels = labels
                    });
                }
                else if (object.Equals(ProductFunction.iOSToBetaVersion, ProductFunctionHelper.CurFunctionType))
                {
                    Dictionary<string, string> labels = new Dictionary<string, string>();
                    labels.Add("Label1", "Explorebeta_Click");
                    labels.Add("Label5", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.SucceedUpgrade_Downgrade,
                        Labels = labels
                    });
                }
            }
            else if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSUpgrade || ProductFunctionHelper.CurFunctionType == ProductFunction.iOSDowngrade)
            {
                string clickLabel = (object.Equals(ProductFunction.iOSUpgrade, ProductFunctionHelper.CurFunctionType) ? "Upgrade_Click" : "Downgrade_Click");
                Dictionary<string, string> labels = new Dictionary<string, string>();
                labels.Add("Label1", clickLabel);
                // Failure messages add the error code as decimal text under Label4; for example,
                // 4013 becomes "4013".
                labels.Add("Label4", $"{RepairErrorCode}");
                labels.Add("Label5", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version);
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.FailUpgrade_Downgrade,
                    Labels = labels
                });
            }
            else if (object.Equals(ProductFunction.iOSToBetaVersion, ProductFunctionHelper.CurFunctionType))
            {
                Dictionary<string, string> labels = new Dictionary<string, string>();
                labels.Add("Label1", "Explorebeta_Click");
                labels.Add("Label4", $"{RepairErrorCode}");
                labels.Add("Label5", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version);
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.FailUpgrade_Downgrade,
                    Labels = labels
                });
            }
            // FailType is assigned on every path, even after a success; the handler ignores it
            // then. In deep mode a 4013 from a device that was Normal before the run is neither
            // Deep4013 nor 3194, so it becomes DeepUnknow.
            if (ParamesMgr.CurParames.IsDeepRepair)
            {
                if (RepairErrorCode == 4013 && RepairResultMgr.Instance.DeviceStateBefoneRepair != DeviceState.Normal)
                {
                    FailType = RepairFailType.Deep4013;
                }
                else if (RepairErrorCode == 3194)
                {
                    FailType = RepairFailType.ServiceSignedClose;
                }
                else
                {
                    FailType = RepairFailType.DeepUnknow;
                }
            }
            else if (RepairErrorCode == 268439554 || RepairErrorCode == 75 || RepairErrorCode == 14 || RepairErrorCode == 1110)
            {
                // The standard-mode tests run in order, so a code that matches an earlier test
                // never reaches a later one; the four codes listed above all give Standar1002.
                FailType = RepairFailType.Standar1002;
            }
            else if (RepairErrorCode == 4013 && RepairResultMgr.Instance.DeviceStateBefoneRepair != DeviceState.Normal)
            {
                // A 4013 counts here only if the device was not Normal before the repair. From a
                // Normal device it also fails the 3194 and 68 tests and ends as StandarUnknow.
                FailType = RepairFailType.Standar4013;
            }
            else if (RepairErrorCode == 3194)
            {
                FailType = RepairFailType.ServiceSignedClose;
            }
            else if (_repairErrorCode == 68)
            {
                FailType = RepairFailType.Standar68;
                // Only this case follows device-mode changes, so DeviceIsRecovery tracks the live
                // state for error 68 alone. The immediate call sets it before any event arrives.
                DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
                UpdateDeviceIsRecovery();
            }
            else
            {
                FailType = RepairFailType.StandarUnknow;
            }
            base.OnActivate();
        }

        public override void OnDeactivate()
        {
            // Removes the device-mode handler added on the error-68 path and the self-subscription
            // from OnActivate.
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
            base.PropertyChanged -= OnPropertyChanged;
            base.OnDeactivate();
        }

        public bool CanNavigationBack()
        {
            return true;
        }

        protected void OnPropertyChanged(object obj, PropertyChangedEventArgs args)
        {
            if (args == null)
            {
                return;
            }
            if (args.PropertyName.Equals("FailType"))
            {
                if (RepairSuccess)
                {
                    // Successful runs send no fail-type message, even though OnActivate still
                    // assigns FailType for them.
                    return;
                }
                // These defaults are used for any value the switch does not list. Standar68, for
                // example, is sent as standard_downgrade_failed with an empty label.
                GAAction failAction = GAAction.standard_downgrade_failed;
                string failLabel = string.Empty;
                switch (FailType)
                {
                    case RepairFailType.StandarUnknow:
                        failAction = GAAction.standard_downgrade_failed;
                        failLabel = "StaDowngradeFailed";
                        break;
                    case RepairFailType.DeepUnknow:
                        failAction = GAAction.depth_downgrade_failed;
                        failLabel = "DeepDowngradeFailed";
                        break;
                    case RepairFailType.Standar4013:
                        failAction = GAAction.standard_downgrade_failed;
                        failLabel = "StdDowngrade4013";
                        break;
                    case RepairFailType.Deep4013:
                        failAction = GAAction.depth_downgrade_failed;
                        failLabel = "AdvDowngrade4013";
                        break;
                    case RepairFailType.Standar1002:
                        failAction = GAAction.standard_downgrade_failed;
                        failLabel = "1002DowngradeFailed";
                        break;
                    case RepairFailType.ServiceSignedClose:
                        failAction = GAAction.standard_downgrade_failed;
                        failLabel = "server_authentication_failed";
                        break;
                }
                // This message uses the single Label field, not the Labels dictionary used
                // elsewhere in this class.
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = failAction,
                    Label = failLabel
                });
            }
        }

        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            // Ignores the event data and re-reads the current device state instead.
            UpdateDeviceIsRecovery();
        }

        /// <summary>
        /// DeviceIsRecovery is true only for Recovery (as the device layer reports it) and
        /// RecoveryOrDFU. Every other state, including Normal, gives false.
        /// </summary>
        protected void UpdateDeviceIsRecovery()
        {
            // With no current device the nullable state is null, which matches neither test, so
            // DeviceIsRecovery becomes false.
            DeviceState? state = DeviceManager.Instance.CurrentDevice?.State;
            if (DeviceState.Recovery == state || DeviceState.RecoveryOrDFU == state)
            {
                DeviceIsRecovery = true;
            }
            else
            {
                DeviceIsRecovery = false;
            }
        }

        protected void OnExitRecoveryFinished(bool success)
        {
            // The work is posted to the UI thread because it closes a window, changes a bound
            // property on AppVM and shows a dialog.
            Execute.UIThreadBeginInvoke(delegate
            {
                // The dialog is closed only if it is still shown. Clearing the field means the
                // next exit attempt starts with a fresh dialog reference.
                if (_waittingDlg != null && _waittingDlg.IsVisible)
                {
                    _waittingDlg.Close();
                    _waittingDlg = null;
                }
                // Re-enables the close button that ExitRecoveryCommand disabled, whichever way the
                // exit ended.
                AppVM.Instance.IsEnabledCloseBtn = true;
                if (success)
                {
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add("Label0", "Upgrade_Downgrade");
                    dictionary.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
                    dictionary.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.RecoverExitSucceed,
                        Labels = dictionary
                    });
                    // Only the success path shows a message to the user; a failure only sends the
                    // RecoverExitFail record.
                    CustomMessageDialog.ShowMessage<ReiBoot.Controls.OkMessageDialog>(AppService.Component.Components.LanSer.GetString("Exit_Recovery_Mode_successfully_Your_device_will_r"), MainAssemblyHelper.Instance.Title, MessageBoxImage.None, Application.Current.MainWindow);
                }
                else
                {
                    Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
                    dictionary2.Add("Label0", "Upgrade_Downgrade");
                    dictionary2.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
                    dictionary2.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.RecoverExitFail,
                        Labels = dictionary2
                    });
                }
            });
        }
    }
}
