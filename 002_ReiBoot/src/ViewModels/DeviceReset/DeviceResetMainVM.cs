/*
 * Drives the device reset screen. Its commands log analytics events and then go to the deep-repair
 * connect page, the quick reset guide, the backup page or the one-click reset flow. The one-click
 * flow runs PushButtonReset, which checks the connection and the device mode. From recovery mode
 * it goes through ExitRecoveryWithReset, whose asynchronous callback OnExitRecoveryFinished
 * rejoins the trust, activation, lock and confirmation checks in CheckDeviceGotoPushButtonView
 * before the push-button reset page opens. OnActivate and OnDeactivate add and remove the device
 * mode subscription that keeps DeviceType matched to the connected device.
 */
using AppService.VVM;
using AppService.Core;

using TS.UI.Presentations;
using ReiBoot.Manager;
using ReiBoot.Helper;
using TS.UI.Controls;
using ReiBoot.Dialog;
using ReiBoot.ViewModels.DialogVM;
using CommonRegister.Helpers;
using AppService.Component;
using System.Windows;
using ReiBoot.Controls;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using System.Xml.Serialization;
using ReiBoot.Enum;
using MessageBoxResult = TS.UI.Controls.MessageBoxResult;

namespace ReiBoot.ViewModels.DeviceReset
{
    class DeviceResetMainVM : ViewModelBase
    {
        bool _isOnExitRecoverySuccess;
        /// <summary>
        /// Waiting dialog for the recovery exit. ExitRecoveryWithReset fills it through the out
        /// parameter, and OnExitRecoveryFinished closes and clears it.
        /// </summary>
        WaittingDialog _waittingDlg;
        AppleDevice _deviceType;
        /// <summary>
        /// Bound device kind. It raises change notification on every set, even when the value is
        /// unchanged.
        /// </summary>
        public AppleDevice DeviceType
        {
            get { return _deviceType; }
            set
            {
                _deviceType = value;
                RaisePropertyChanged("DeviceType");
            }
        }

        #region 命令

        /// <summary>
        /// Each read builds a new command. It logs a reset start with the factory configuration
        /// method before HardReset runs, and logs the hard reset selection after HardReset returns.
        /// </summary>
        public RelayCommand HardResetCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    var labels = new Dictionary<string, string>();
                    labels.Add("Label1", "Factory_Configuration");//Reset_Method是恢复方式
                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.BeginReset, Labels = labels });
                    HardReset();
                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.SelectHardReset, Label = string.Empty });
                });
            }
        }

        public RelayCommand QuickResetCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    QuickReset();
                });
            }
        }

        /// <summary>
        /// Opens the backup and restore function page and tags the analytics event with the factory
        /// reset screen as its origin.
        /// </summary>
        public RelayCommand BackiOSCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    var labels = new Dictionary<string, string>();
                    labels.Add("Label0", "FactoryReset");//备份数据储存的路径为出厂设置界面调出来时
                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.TapBkupRestore, Labels = labels });
                    NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml");
                });
            }
        }

        public RelayCommand AutoResetCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    AutoReset();
                });
            }
        }

        #endregion 命令

        #region 私有方法

        #region 一键方式

        /// <summary>
        /// Logs the selection and a reset start labelled as manual, then opens the quick reset
        /// guide page. No device check is made on this path.
        /// </summary>
        protected void AutoReset()
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.SelectQuickReset, Label = string.Empty });
            var labels = new Dictionary<string, string>();
            labels.Add("Label1", "Manual_Reset");//Reset_Method是恢复方式
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.BeginReset, Labels = labels });
            NavigationHelper.GoToPage("/ReiBoot;component/View/DeviceReset/QuickResetView.xaml");
        }

        protected void BackiOS()
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.click_backup_data, Label = string.Empty });
            GuideHelper.GuideBackup();
        }

        #endregion 一键方式

        #region 深修复方式

        protected void HardReset()
        {
            // Sets the deep repair flag in the shared parameters only for the Mac reset function.
            // Other functions leave the flag as it is.
            if (AppVM.Instance.CurFunctionType == ProductFunction.MacResetDevice)
            {
                ParamesMgr.CurParames.IsDeepRepair = true;
            }
            // Both branches open the same connect page. The connection check only decides whether
            // the no-device event is logged.
            if (DeviceManager.CheckHasDeviceConnected())
            {
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml");
            }
            else
            {
                //没连接设备
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml");
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.DeviceNoConnect, Label = string.Empty });
            }
        }

        protected void QuickReset()
        {
            // Outside Mac reset this is the one-click flow. The Mac reset function goes to the
            // quick reset guide page instead.
            if (ProductFunction.MacResetDevice != AppVM.Instance.CurFunctionType)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.SelectOneClickReset, Label = string.Empty });       // 选择一键还原 步骤四
                var labels = new Dictionary<string, string>();
                labels.Add("Label1", "OneClick_Reset");//Reset_Method是恢复方式
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.BeginReset, Labels = labels });

                // Unregistered users get the features dialog and the method returns, so
                // EnterResetGuide is not logged for them. Registered users continue through
                // PushButtonReset.
                if (NewRegisterBuyHelper.IsRegisted == false)
                {
                    FeaturesDlgVM vm = new FeaturesDlgVM();
                    ReiBoot.Helper.GAHelper.SendFeaturesGA();
                    DialogManager.ShowDialog<FeaturesDialog>(vm, false);
                    return;
                }
                else
                {
                    PushButtonReset();
                }
            }
            else
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.SelectQuickReset, Label = string.Empty });
                NavigationHelper.GoToPage("/ReiBoot;component/View/DeviceReset/QuickResetView.xaml");
            }
            // Logged on both the registered one-click path and the Mac path, after PushButtonReset
            // or the navigation has returned.
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.EnterResetGuide, Label = string.Empty });
        }

        /// <summary>
        /// 点击开始恢复
        /// </summary>
        protected void PushButtonReset()
        {
            CustomMessageDlgVM vm = new CustomMessageDlgVM();
            string message = string.Empty;

            // With no device connected, the user is asked to reconnect and nothing else happens.
            if (DeviceManager.CheckHasDeviceConnected() == false)
            {
                message = Components.LanSer.GetString("Device_not_recognized_Please_reconnect_the_device_");
                CustomMessageDialog.ShowMessage<ConfirmMessageDialog>(message, MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, Application.Current.MainWindow);
                return;
            }

            var curState = DeviceManager.Instance.CurrentDevice.State;
            // Normal and Repairing go on to the checks below. DFU and Recovery each ask the user
            // first and always return. Because the switch has no default, any state not named here
            // also falls through to the checks.
            switch (curState)
            {
                case DeviceState.Normal:
                case DeviceState.Repairing:
                    break;
                case DeviceState.Dfu:
                    //提示用户退出DFU模式继续流程
                    message = Components.LanSer.GetString("Currently_in_DFU_mode_you_need_to_exit_the_current");
                    // Yes only opens the exit DFU guide. The reset is not resumed from here.
                    if (MessageBoxResult.Yes == CustomMessageDialog.ShowMessage<CancelYesDialog>(message, MainAssemblyHelper.Instance.Title,
                                                    MessageBoxImage.Asterisk, Application.Current.MainWindow))
                    {
                        NavigationHelper.GoToPage("/ReiBoot;component/View/ProblemGuide/ExitDFUGuideView.xaml");
                    }
                    return;
                case DeviceState.Recovery:
                    message = Components.LanSer.GetString("Currently_in_recovery_mode_you_need_to_exit_the_cu");
                    if (MessageBoxResult.Yes == CustomMessageDialog.ShowMessage<CancelYesDialog>(message, MainAssemblyHelper.Instance.Title,
                                                    MessageBoxImage.Asterisk, Application.Current.MainWindow))
                    {
                        // On success, the reset checks continue later from OnExitRecoveryFinished,
                        // not from this method.
                        ExitRecoveryWithReset();
                    }
                    return;
            }
            CheckDeviceGotoPushButtonView();
        }

        #endregion 深修复方式

        public override void OnActivate()
        {
            // Derives the device kind from the connected device's product version, or falls back
            // to iPhone when none is connected.
            if (DeviceManager.CheckHasDeviceConnected())
            {
                DeviceType = ParamesMgr.String2AppleDeviceType(DeviceManager.Instance.CurrentDevice.ProductVersion);
            }
            else
            {
                DeviceType = AppleDevice.iPhone;
            }
            // OnDeactivate removes this handler. An activation without a matching deactivation
            // would add the handler a second time.
            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
            // Marks the current function as reset for the shared helpers while this screen is
            // shown. The Mac reset card opens this screen too: its function is kept, or the Mac
            // branches of the reset commands and the repair pages would never run.
            if (ProductFunctionHelper.CurFunctionType != ProductFunction.MacResetDevice)
            {
                ProductFunctionHelper.CurFunctionType = ProductFunction.ResetDevice;
            }
            base.OnActivate();
        }

        public override void OnDeactivate()
        {
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
        }

        private void CheckDeviceGotoPushButtonView()
        {
            string message = string.Empty;

            // Shows the trust dialog once and then checks again, so the flow continues if the
            // device was trusted while the dialog was open.
            if (DeviceManager.Instance.IsTrusted() == false)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.OneClickReset_State, Label = "NO_Trust" });
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.Trustpopup });
                DialogManager.ShowDialog<TrustDialog>(false);
                if (DeviceManager.Instance.IsTrusted() == false)
                {
                    return;
                }
            }

            // Each failed check shows a message and stops the flow. The order is trust,
            // activation, lock, then the erase confirmation.
            if (DeviceManager.Instance.IsDeviceActived() == false)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.OneClickReset_State, Label = "NO_Activation" });
                message = Components.LanSer.GetString("The_current_device_is_not_activated_it_is_already_");
                CustomMessageDialog.ShowMessage<OkMessageDialog>(message, MainAssemblyHelper.Instance.Title,
                                                MessageBoxImage.Asterisk, Application.Current.MainWindow);
                return;
            }

            if (DeviceManager.Instance.IsDeviceLocked())
            {
                message = Components.LanSer.GetString("Please_connect_your_device_and_unlock_with_passcod");
                CustomMessageDialog.ShowMessage<OkMessageDialog>(message, MainAssemblyHelper.Instance.Title,
                                                MessageBoxImage.Asterisk, Application.Current.MainWindow);
                return;
            }

            message = Components.LanSer.GetString("Resetting_your_device_will_erase_all_data_and_sett");
            // Only an explicit Yes opens the push-button reset page. Any other result returns.
            if (MessageBoxResult.Yes != CustomMessageDialog.ShowMessage<CancelYesDialog>(message, MainAssemblyHelper.Instance.Title,
                                                    MessageBoxImage.Asterisk, Application.Current.MainWindow))
            {
                return;
            }

            NavigationHelper.GoToPage("/ReiBoot;component/View/DeviceReset/PushButtonResetView.xaml");
        }

        public void ExitRecoveryWithReset()
        {
            // The purchase gate applies only while the device is in recovery mode. An unregistered
            // user with no trial exits left sees the features dialog, and registration is checked
            // again after it closes, so registering there lets the exit go ahead. Example:
            // unregistered, SurplusTryCount 0, still unregistered after the dialog, so the method
            // returns. A registered user skips the gate whatever the count.
            if (DeviceManager.Instance.CurrentDevice.State == DeviceState.Recovery)
            {
                var canUse = true;

                if (NewRegisterBuyHelper.IsRegisted == false && limitHelper.Instance.SurplusTryCount(LimitFunction.ExitRecovery) <= 0)
                {
                    FeaturesDlgVM vm = new FeaturesDlgVM();
                    ReiBoot.Helper.GAHelper.SendFeaturesGA();
                    DialogManager.ShowDialog<FeaturesDialog>(vm, false);

                    if (NewRegisterBuyHelper.IsRegisted == false)
                    {
                        canUse = false;
                    }
                }

                if (canUse == false) //如果注册验证失败
                {
                    return;
                }
            }

            // The state is read again, so nothing starts if the device is no longer in recovery
            // mode.
            if (DeviceManager.Instance.CurrentDevice.State == DeviceState.Recovery)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.BeginExitRecovery, Label = string.Empty });
                var labels = new Dictionary<string, string>();
                labels.Add("Label0", "Reset_Click");
                labels.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
                labels.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);

                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.ClickRecoverExit, Labels = labels });
                // The exit starts before the waiting dialog is shown and reports its result
                // through OnExitRecoveryFinished. The close button stays disabled until that
                // callback enables it again.
                DeviceManager.Instance.ExitRecoveryMode(OnExitRecoveryFinished, true);
                AppVM.Instance.IsEnabledCloseBtn = false;
                WaittingDialog.ShowMessage(Components.LanSer.GetString("Exiting_Recovery_Mode_please_wait_"), MainAssemblyHelper.Instance.Title, out _waittingDlg, Application.Current.MainWindow, 30);
            }
        }

        /// <summary>
        /// ExitRecoveryMode calls this with the outcome. The body is queued onto the UI thread
        /// because it closes dialogs, shows new ones and navigates.
        /// </summary>
        protected void OnExitRecoveryFinished(bool success)
        {
            //若想成功对话框内提示更新 需要先关闭 退出模式时的对话框
            Execute.UIThreadBeginInvoke(new Action(() =>
            {
                // Checks for null and visibility, so a dialog that was never shown or is already
                // closed is skipped. Clearing the field prepares it for the next exit attempt.
                if (_waittingDlg != null && _waittingDlg.IsVisible)
                {
                    _waittingDlg.Close();
                    _waittingDlg = null;
                }

                if (success == true)
                {
                    var labels = new Dictionary<string, string>();
                    labels.Add("Label0", "Reset_Click");
                    labels.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
                    labels.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);

                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.RecoverExitSucceed, Labels = labels });
                    // Only a successful exit uses up a trial. This is the count that
                    // ExitRecoveryWithReset compares against zero.
                    limitHelper.Instance.IncreaseUseCount(LimitFunction.ExitRecovery);
                    // The reset checks run only if the device now reports the normal state. Any
                    // other state asks the user to reconnect.
                    if (DeviceManager.Instance.CurrentDevice.State != DeviceState.Normal)
                    {
                        CustomMessageDialog.ShowMessage<OkMessageDialog>(Components.LanSer.GetString("Device_not_recognized_Please_reconnect_the_device_"), MainAssemblyHelper.Instance.Title,
                        MessageBoxImage.Asterisk, Application.Current.MainWindow);
                    }
                    else
                    {
                        CheckDeviceGotoPushButtonView();
                    }
                }
                else
                {
                    var labels = new Dictionary<string, string>();
                    labels.Add("Label0", "Reset_Click");
                    labels.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
                    labels.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.RecoverExitFail, Labels = labels });
                    //如果这里失败了，询问用户是否弹出出厂设置功能进入深度修复
                    var ret = CustomMessageDialog.ShowMessage<StartRepairMessageDialog>(Components.LanSer.GetString("Exited_Recovery_Mode_failed_Please_try_to_repair_y"),
                        MainAssemblyHelper.Instance.Title,
                        MessageBoxImage.Asterisk, Application.Current.MainWindow);

                    // Only Start repair (Yes) starts deep repair. Any other result leaves the user on
                    // this screen.
                    if (ret == MessageBoxResult.Yes)
                    {
                        // Returns to the main page and switches the function to system repair
                        // before opening a repair page. Registered users get the fix mode choice,
                        // and others get the repair main page.
                        NavigationHelper.BrowseBack("/ReiBoot;component/View/MainView.xaml");
                        ProductFunctionHelper.CurFunctionType = ProductFunction.RepairSystem;
                        if (NewRegisterBuyHelper.IsRegisted)
                        {
                            NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml");
                        }
                        else
                        {
                            NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/FixMainView.xaml");
                        }
                    }
                }
                // Runs on both success and failure, undoing the close button lock set in
                // ExitRecoveryWithReset.
                AppVM.Instance.IsEnabledCloseBtn = true;
            }));
        }

        #endregion 私有方法

        #region 处理设备的处理
        //代理事件处理
        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            // Recomputes DeviceType on every mode change, the same way OnActivate does, so the
            // bound device kind follows reconnects and disconnects.
            if (DeviceManager.CheckHasDeviceConnected())
            {
                DeviceType = ParamesMgr.String2AppleDeviceType(DeviceManager.Instance.CurrentDevice.ProductVersion);
            }
            else
            {
                DeviceType = AppleDevice.iPhone;
            }
        }
        #endregion
    }
}
