/*
 * Drives the fix-mode page, where the user chooses standard or deep repair, or upgrade or
 * downgrade. Its commands send analytics messages, settle the product function and the deep-repair
 * flag in ParamesMgr.CurParames, and move to the next page. The iOS upgrade/downgrade command
 * first looks at the connected device's state. One state goes straight to the firmware check,
 * others show a prompt, and a device in recovery can be taken out of it. Leaving recovery takes
 * two steps: ExitRecoveryWithUpAndDown starts the exit, disables the close button and keeps the
 * waiting dialog in _waittingDlg. OnExitRecoveryFinished runs when the exit ends; it closes that
 * dialog, re-enables the button and decides which page comes next.
 */
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using CommonRegister.Helpers;
using ReiBoot.Controls;
using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.ViewModels.DialogVM;
using System;
using System.Collections.Generic;
using System.Windows;
using TS.UI.Controls;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.FixiOS
{
    class SelectFixModeVM : ViewModelBase
    {
        /// <summary>
        /// Unlike IsDeepRepair, the downgrade choice lives only in this object and starts as false.
        /// </summary>
        bool _isDowngrade = false;
        string _upFlagFilename;
        string _downFlagFilename;
        /// <summary>
        /// Set through the out parameter of WaittingDialog.ShowMessage, and cleared in
        /// OnExitRecoveryFinished once the dialog has been closed.
        /// </summary>
        WaittingDialog _waittingDlg;

        /// <summary>
        /// Backed by ParamesMgr.CurParames. FixCommand and iOSUpgradeOrDowngradeCommand write the
        /// flag there directly, bypassing this setter, which is why OnActivate raises the notice
        /// again.
        /// </summary>
        public bool IsDeepRepair
        {
            get
            {
                return ParamesMgr.CurParames.IsDeepRepair;
            }
            set
            {
                ParamesMgr.CurParames.IsDeepRepair = value;
                this.RaisePropertyChanged("IsDeepRepair");
            }
        }

        public bool IsDowngrade
        {
            get
            {
                return _isDowngrade;
            }
            set
            {
                _isDowngrade = value;
                this.RaisePropertyChanged("IsDowngrade");
            }
        }


        /// <summary>
        /// Icon file names for the upgrade and downgrade options; OnActivate fills them from
        /// FunctionConfigMgr.
        /// </summary>
        public string UpFlagFilename
        {
            get { return _upFlagFilename; }
            set
            {
                _upFlagFilename = value;
                RaisePropertyChanged("UpFlagFilename");
            }
        }


        public string DownFlagFilename
        {
            get { return _downFlagFilename; }
            set
            {
                _downFlagFilename = value;
                RaisePropertyChanged("DownFlagFilename");
            }
        }

        public RelayCommand FixCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // This switch only sends analytics. The repair functions report Deep or
                    // Standard from IsDeepRepair, and the Mac upgrade and downgrade report Up or
                    // Down from the toggle. The other listed functions, and any unlisted one, send
                    // nothing.
                    switch(ProductFunctionHelper.CurFunctionType)
                    {
                        case ProductFunction.RepairSystem:
                        case ProductFunction.RepairMac:
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickFixType, Label = IsDeepRepair ? "Deep" : "Standard" });
                            break;
                        case ProductFunction.MacUpgrade:
                        case ProductFunction.MacDowngrade:
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Up_Down, Label = _isDowngrade ? "Down" : "Up"});
                            break;
                        case ProductFunction.iOSToBetaVersion:
                            break;
                        case ProductFunction.MacResetDevice:
                            break;
                    }
                    // For the Mac upgrade and downgrade functions, the IsDowngrade toggle picks
                    // the final function, and deep repair is always forced on (in the parameters
                    // of that function, so the function is set first).
                    if (ProductFunctionHelper.CurFunctionType == ProductFunction.MacUpgrade || ProductFunctionHelper.CurFunctionType == ProductFunction.MacDowngrade)
                    {
                        ProductFunctionHelper.CurFunctionType = IsDowngrade ? ProductFunction.MacDowngrade : ProductFunction.MacUpgrade;
                        ParamesMgr.CurParames.IsDeepRepair = true;
                    }

                    // Every function type ends on the connect-device page.
                    NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml");
                });
            }
        }

        public RelayCommand BackiOSCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // BackiOSCommand and BackupCommand differ only in the Label0 value, DeepFix or
                    // IOSDowngrade; both open the same backup and restore page.
                    var eventValues = new Dictionary<string, string>();
                    eventValues.Add("Label0", "DeepFix");
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.TapBkupRestore, Labels = eventValues });
                    NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml");
                });
            }
        }

        public RelayCommand BackupCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    var eventValues = new Dictionary<string, string>();
                    eventValues.Add("Label0", "IOSDowngrade");
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.TapBkupRestore, Labels = eventValues });
                    NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml");
                });
            }
        }

        public RelayCommand iOSUpgradeOrDowngradeCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // The action is chosen from the toggle and sent before any device check, so it
                    // is recorded even when the flow stops at a prompt.
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = IsDowngrade ? GAAction.iOS_Downgrade : GAAction.iOS_Upgrade, Label = string.Empty });
                    // The deep repair flag follows the direction chosen: a downgrade sets it to
                    // true and an upgrade clears it, in the parameters of the function chosen.
                    ProductFunctionHelper.CurFunctionType = IsDowngrade ? ProductFunction.RepairSystem_iOS_Downgrade : ProductFunction.RepairSystem_iOS_Upgrade;
                    ParamesMgr.CurParames.IsDeepRepair = IsDowngrade;
                    
                    // bNext decides how the command ends: true goes to the firmware check, and
                    // false shows content in a dialog. The DFU and recovery cases return early and
                    // skip that ending.
                    bool bNext = false;
                    CustomMessageDlgVM vm = new CustomMessageDlgVM();
                    string content = string.Empty;
                    CustomMessageDialog2 dlg = null;
                    if (DeviceManager.CheckHasDeviceConnected())
                    {
                        DeviceState state = DeviceManager.Instance.CurrentDevice.State;
                        // Subtracting DeviceState.Disconnected turns the cases into offsets: 0 is
                        // Disconnected itself, and 1 to 3 are the states whose values lie one to
                        // three above it. Any other state falls to default, which leaves bNext
                        // false and content empty.
                        switch (state - DeviceState.Disconnected)
                        {
                            // A device that is connected but reports Disconnected gets the same
                            // reconnect message as no device at all.
                            case 0:
                                vm.ResourceKey = "dt_really_unlock_Device";
                                content = Components.LanSer.GetString(@"Device_not_recognized_Please_reconnect_the_device_");
                                break;

                            case 1:
                                bNext = true;
                                break;

                            case 2:
                                content = Components.LanSer.GetString(@"Currently_in_DFU_mode_you_need_to_exit_the_current");
                                // Yes opens the problem guide and then the guide for leaving DFU
                                // mode, in that order. Either answer ends the command here.
                                TS.UI.Controls.MessageBoxResult answer = CustomMessageDialog.ShowMessage<CancelYesDialog>(content, MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, new Window[] { Application.Current.MainWindow });
                                
                                if ((TS.UI.Controls.MessageBoxResult.Yes) == answer)
                                {
                                    NavigationHelper.GoToPage("/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml");
                                    NavigationHelper.GoToPage("/ReiBoot;component/View/ProblemGuide/ExitDFUGuideView.xaml");
                                }
                                return; // DFU

                            case 3:
                                // An unregistered user sees the features dialog instead of the
                                // exit prompt, and the command ends. A registered user is asked
                                // instead, and Yes starts ExitRecoveryWithUpAndDown.
                                if (!NewRegisterBuyHelper.IsRegisted)
                                {
                                    FeaturesDlgVM vmDlgVm = new FeaturesDlgVM();
                                    GAHelper.SendFeaturesGA();
                                    DialogManager.ShowDialog<FeaturesDialog>(vmDlgVm);
                                    return;
                                }
                                else
                                {
                                    content = Components.LanSer.GetString(@"Currently_in_recovery_mode_you_need_to_exit_the_cu");
                                    TS.UI.Controls.MessageBoxResult result = CustomMessageDialog.ShowMessage<CancelYesDialog>(content, MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, new Window[] { Application.Current.MainWindow });

                                    if ((TS.UI.Controls.MessageBoxResult.Yes) == result)
                                    {
                                        ExitRecoveryWithUpAndDown();
                                    }

                                    return;
                                }

                            default:
                                {
                                    break;
                                }
                        }
                    }
                    else
                    {
                        vm.ResourceKey = "dt_really_unlock_Device";
                        content = Components.LanSer.GetString(@"Device_not_recognized_Please_reconnect_the_device_");
                    }
                    // When bNext is false, the message dialog is shown only if
                    // ProductFunctionHelper.IsMacFunction is false. It uses the reconnect text and
                    // vm.ResourceKey set above, when those were set.
                    if (bNext)
                    {
                        NavigationHelper.GoToPage("/ReiBoot;component/View/Downgrade/CheckDowngradeFirmwareView.xaml");
                    }
                    else if(!bNext && !ProductFunctionHelper.IsMacFunction)
                    {
                        CustomMessageDialog.ShowMessage<CustomMessageDialog2>(content, MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, out dlg, vm, new Window[] { Application.Current.MainWindow });
                    }
                });
            }
        }

        #region Member Function

        public override void OnActivate()
        {
            ReiBoot.Helper.LogHelper.WriteLog("SelectFixModeVM OnActivate");

            // These notices make bindings read again values that may have changed elsewhere, such
            // as IsDeepRepair written straight into ParamesMgr.CurParames.
            this.RaisePropertyChanged("IsDeepRepair");
            this.RaisePropertyChanged("IsDowngrade");

            UpFlagFilename = FunctionConfigMgr.Instance.GetIconFilename("Upgrade");
            DownFlagFilename = FunctionConfigMgr.Instance.GetIconFilename("Downgrade");

            base.OnActivate();
        }

        public override void OnDeactivate()
        {
            base.OnDeactivate();
        }

        /// <summary>
        /// Does nothing unless the current device is in Recovery. The state is read twice, once
        /// before the usage-limit check and once before starting the exit. So a device that leaves
        /// Recovery while the features dialog is open is not sent the exit request.
        /// </summary>
        public void ExitRecoveryWithUpAndDown()
        {
            if (DeviceManager.Instance.CurrentDevice.State == DeviceState.Recovery)
            {
                bool flag = true;
                // The limit applies only to unregistered users with no tries left; for example,
                // when SurplusTryCount returns 0, the prompt appears. IsRegisted is read again
                // after ShowDialog returns, so the exit goes ahead if the user is registered by
                // then.
                if (!NewRegisterBuyHelper.IsRegisted && limitHelper.Instance.SurplusTryCount(LimitFunction.ExitRecovery) <= 0)
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() {
                        EnumAction = GAAction.ExitRecoveryModeRegisterPrompt,
                        Label = "iOS_UP_AND_DOWN"
                    });
                    FeaturesDlgVM vmDlgVm = new FeaturesDlgVM();
                    GAHelper.SendFeaturesGA();
                    DialogManager.ShowDialog<FeaturesDialog>(vmDlgVm);
                    if (!NewRegisterBuyHelper.IsRegisted)
                    {
                        flag = false;
                    }
                }
                if (!flag)
                {
                    return;
                }
            }
            if (DeviceManager.Instance.CurrentDevice.State == DeviceState.Recovery)
            {
					GA.GetInstance().SendMessageToGA(new GAMessageEx() {
						EnumAction = GAAction.BeginExitRecovery,
						Label = string.Empty
					});
					// These are the same three labels sent with the success and failure messages
					// in OnExitRecoveryFinished: the flow name Upgrade_Downgrade, the device type
					// and the OS version.
					var eventValues = new Dictionary<string, string>();
					eventValues.Add("Label0", "Upgrade_Downgrade");
					eventValues.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
					eventValues.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
					GA.GetInstance().SendMessageToGA( new GAMessageEx() { EnumAction = GAAction.ClickRecoverExit, Labels = eventValues});
                // The callback is handed over before the close button is disabled and the waiting
                // dialog is shown. OnExitRecoveryFinished undoes both.
                DeviceManager.Instance.ExitRecoveryMode(OnExitRecoveryFinished, true);
                AppVM.Instance.IsEnabledCloseBtn = false;
                WaittingDialog.ShowMessage(Components.LanSer.GetString("Exiting_Recovery_Mode_please_wait_"), MainAssemblyHelper.Instance.Title, out _waittingDlg, Application.Current.MainWindow, 30);
            }
        }

        /// <summary>
        /// All dialog, navigation and button work is posted through Execute.UIThreadBeginInvoke.
        /// The ExitRecoverySuccess002 message at the end is sent outside that posted action.
        /// </summary>
        protected void OnExitRecoveryFinished(bool success)
        {
            Execute.UIThreadBeginInvoke(new Action(() =>
            {
                // The check covers a dialog that was never assigned or is already closed. Clearing
                // the field keeps a later call from closing it again.
                if (_waittingDlg != null && _waittingDlg.IsVisible)
                {
                    _waittingDlg.Close();
                    _waittingDlg = null;
                }

                if (success)
                {
					var eventValues = new Dictionary<string, string>();
					eventValues.Add("Label0", "Upgrade_Downgrade");
					eventValues.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
					eventValues.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
					GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.RecoverExitSucceed, Labels = eventValues });

					// A try is counted only when the exit succeeds, so failed exits do not use up
					// the limit checked in ExitRecoveryWithUpAndDown.
					limitHelper.Instance.IncreaseUseCount(LimitFunction.ExitRecovery);
                    // A successful exit is not enough on its own. The device must also report
                    // Normal to go on to the firmware check; otherwise a reconnect message is
                    // shown.
                    if (DeviceManager.Instance.CurrentDevice.State == DeviceState.Normal)
                    {
                        NavigationHelper.GoToPage("/ReiBoot;component/View/Downgrade/CheckDowngradeFirmwareView.xaml");
                    }
                    else
                    {
                        CustomMessageDialog.ShowMessage<OkMessageDialog>(Components.LanSer.GetString(@"Device_not_recognized_Please_reconnect_the_device_"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, new Window[] { Application.Current.MainWindow });
                    }
                }
                else
                {
					var eventValues = new Dictionary<string, string>();
					eventValues.Add("Label0", "Upgrade_Downgrade");
					eventValues.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
					eventValues.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
					GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.RecoverExitFail, Labels = eventValues });
					TS.UI.Controls.MessageBoxResult result = CustomMessageDialog.ShowMessage<StartRepairMessageDialog>(Components.LanSer.GetString(@"Exited_Recovery_Mode_failed_Please_try_to_repair_y"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, new Window[] { Application.Current.MainWindow });
                    if (result == TS.UI.Controls.MessageBoxResult.Yes)
                    {
                        // 执行修复操作
                        ProductFunctionHelper.CurFunctionType = ProductFunction.RepairSystem;
                        // A registered user returns to this fix-mode page, while an unregistered
                        // one goes back to the first repair page.
                        if (NewRegisterBuyHelper.IsRegisted)
                            NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml");
                        else
                        {
                            NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/FixMainView.xaml");
                        }
                    }
                }

                // Runs after either branch, so the close button disabled in
                // ExitRecoveryWithUpAndDown is enabled again whether the exit succeeded or failed.
                AppVM.Instance.IsEnabledCloseBtn = true;
            }));

            if (success)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx()
                {
                    EnumAction = GAAction.ExitRecoverySuccess002,
                    Label = string.Empty
                });
            }
        }


        #endregion
    }
}
