/*
 * Gates backup and restore on the state of the connected device and drives the exit from recovery
 * mode. CheckDeviceState runs its checks in order: connection, device state, IsTrusted, activation
 * and lock. At the first check that fails it shows a message or dialog and returns false, while
 * IsOkDeviceState runs the same kind of checks without any UI. ExitRecoveryWithReset applies the
 * try limit for unregistered users, then starts the exit through DeviceManager with
 * OnExitRecoveryFinished as the callback. It also opens a waiting dialog kept in the static
 * _waittingDlg. The callback, posted to the UI thread, closes that dialog, sends GA events, and
 * then either counts the use or offers the system repair pages.
 */
using ReiBoot.Controls;
using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Models;
using ReiBoot.ViewModels;
using ReiBoot.ViewModels.DialogVM;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using TS.UI.Controls;
using AppService.VVM;
using CommonRegister.Helpers;
namespace ReiBoot.Manager
{
    public class BackUpRestoreCheckMgr
    {
        /// <summary>
        /// Static, so it holds only the most recently shown waiting dialog; OnExitRecoveryFinished
        /// closes it and sets it back to null.
        /// </summary>
        static private WaittingDialog _waittingDlg;
        /// <summary>
        /// Returns true only when a device is connected, is not in DFU, is not left in recovery or
        /// None after the recovery prompt, passes IsTrusted (showing the trust dialog if needed),
        /// is activated and is not locked. Each failing step shows its own localized message first,
        /// so callers don't need to report why it failed. A device already in None state at the
        /// switch passes it here.
        /// </summary>
        static public bool CheckDeviceState()
        {
            CustomMessageDlgVM customMessageVM = new CustomMessageDlgVM();
            string messgage = string.Empty;
            // With no device connected, the method stops before CurrentDevice is read.
            if (!DeviceManager.CheckHasDeviceConnected())
            {
                messgage = AppService.Component.Components.LanSer.GetString("Device_not_recognized_Please_reconnect_the_device_");
                CustomMessageDialog.ShowMessage<ConfirmMessageDialog>(messgage, MainAssemblyHelper.Instance.Title, System.Windows.MessageBoxImage.Asterisk,Application.Current.MainWindow);
                return false;
            }
            switch (DeviceManager.Instance.CurrentDevice.State)
            {
                case DeviceState.None:
                break;
                case DeviceState.Normal:
                break;
                // DFU can't be handled here. On Yes the user is sent to the exit-DFU guide page,
                // and the check fails either way.
                case DeviceState.DFU:
                messgage = AppService.Component.Components.LanSer.GetString("Currently_in_DFU_mode_you_need_to_exit_the_current");
                if (TS.UI.Controls.MessageBoxResult.Yes == CustomMessageDialog.ShowMessage<CancelYesDialog>(messgage, MainAssemblyHelper.Instance.Title, System.Windows.MessageBoxImage.Asterisk,Application.Current.MainWindow))
                {
                    NavigationHelper.GoToPage("/ReiBoot;component/View/ProblemGuide/ExitDFUGuideView.xaml", null);
                }

                return false;
                // On Yes the exit from recovery is started, and the state is read again straight
                // away. If it still reads Recory or None the check fails; otherwise the remaining
                // checks run.
                case DeviceState.Recory:
                messgage = AppService.Component.Components.LanSer.GetString("Currently_in_recovery_mode_you_need_to_exit_the_cu");
                if (TS.UI.Controls.MessageBoxResult.Yes == CustomMessageDialog.ShowMessage<CancelYesDialog>(messgage, MainAssemblyHelper.Instance.Title, System.Windows.MessageBoxImage.Asterisk,Application.Current.MainWindow))
                {
                    ExitRecoveryWithReset();
                }
                if (DeviceManager.Instance.CurrentDevice.State == DeviceState.Recory || DeviceManager.Instance.CurrentDevice.State == DeviceState.None)
                {
                    return false;
                }
                break;
                default:
                break;
            }
            // If IsTrusted is false, the trust dialog is shown and IsTrusted is asked again. Only
            // a true answer lets the checks go on.
            if (!DeviceManager.Instance.IsTrusted())
            {
                DialogManager.ShowDialog<TrustDialog>(false);
                if (!DeviceManager.Instance.IsTrusted())
                {
                    return false;
                }

            }
            // Activation and lock each end the check with an OK message naming the problem.
            if (!DeviceManager.Instance.IsDeviceActived())
            {
                messgage = AppService.Component.Components.LanSer.GetString("the_device_is_not_activated_so_theres_no_need");
                CustomMessageDialog.ShowMessage<OkMessageDialog>(messgage, MainAssemblyHelper.Instance.Title, System.Windows.MessageBoxImage.Asterisk, Application.Current.MainWindow);
                return false;
            }
            if (DeviceManager.Instance.IsDeviceLocked())
            {
                messgage= AppService.Component.Components.LanSer.GetString("Please_connect_your_device_and_unlock_with_passcod");
                CustomMessageDialog.ShowMessage<OkMessageDialog>(messgage, MainAssemblyHelper.Instance.Title, System.Windows.MessageBoxImage.Asterisk, Application.Current.MainWindow);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs the same checks as CheckDeviceState with no dialogs or navigation, so it can be
        /// called repeatedly. Unlike CheckDeviceState, it also rejects the None state.
        /// </summary>
        static public bool IsOkDeviceState()
        {
            if (!DeviceManager.CheckHasDeviceConnected())
            {
                return false;
            }
            switch (DeviceManager.Instance.CurrentDevice.State)
            {
                case DeviceState.None:
                case DeviceState.DFU:
                case DeviceState.Recory:
                return false;
            }
            if (!DeviceManager.Instance.IsTrusted())
            {
                return false;
            }
            else if (!DeviceManager.Instance.IsDeviceActived())
            {
                return false;
            }
            else if (DeviceManager.Instance.IsDeviceLocked())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Exit recovery
        /// </summary>
        static public void ExitRecoveryWithReset()
        {
            // For an unregistered user whose ExitRecovery allowance is used up (SurplusTryCount at
            // or below zero), the features dialog is shown. If the user is still not registered
            // once it closes, the method returns without starting the exit. Registered users, and
            // users with tries left, go straight on.
            if (DeviceManager.Instance.CurrentDevice.State == DeviceState.Recory)
            {
                bool isok = true;
                if (!(NewRegisterBuyHelper.IsRegisted))
                {

                    if (limitHelper.Instance.SurplusTryCount(LimitFunction.ExitRecovery) <= 0)
                    {
                        FeaturesDlgVM dlgVM = new FeaturesDlgVM();
                        GAHelper.SendFeaturesGA();
                        DialogManager.ShowDialog<FeaturesDialog>(dlgVM, false);
                        if (!(NewRegisterBuyHelper.IsRegisted))
                        {
                            isok = false;
                        }

                    }
                }
                if (!isok)
                {
                    return;
                }
            }
            

            // Nothing happens unless the device is in Recory state.
            if (DeviceManager.Instance.CurrentDevice.State == DeviceState.Recory)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.BeginExitRecovery,Label=string.Empty});
                System.Collections.Generic.Dictionary<string, string> labels = new System.Collections.Generic.Dictionary<string, string>();
                labels.Add("Label0", "Reset_Click");
                labels.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
                labels.Add("Label5",DeviceManager.Instance.CurrentDevice?.OSVersion);
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.ClickRecoverExit, Labels=labels});
                // OnExitRecoveryFinished is passed as the completion callback. The close button is
                // disabled until that callback runs, and the waiting dialog is stored in
                // _waittingDlg so the callback can close it.
                DeviceManager.Instance.ExitRecoveryMode(OnExitRecoveryFinished, true);
                ViewModels.AppVM.Instance.IsEnabledCloseBtn = false;
                WaittingDialog.ShowMessage(AppService.Component.Components.LanSer.GetString("Exiting_Recovery_Mode_please_wait_"), MainAssemblyHelper.Instance.Title, out _waittingDlg, System.Windows.Application.Current.MainWindow, 30);
            }

        }

        /// <summary>
        /// All work is posted to the UI thread because it closes and opens dialogs. Every path,
        /// including the early return, ends with the close button enabled again.
        /// </summary>
        static protected void OnExitRecoveryFinished(bool success)
        {
            AppService.Core.Execute.UIThreadBeginInvoke(new Action(() =>
            {
                if (null != _waittingDlg && _waittingDlg.IsVisible)
                {
                    _waittingDlg.Close();
                    _waittingDlg = null;
                }
                // Only a successful exit is counted with IncreaseUseCount; a failed attempt is not
                // counted.
                if (success)
                {
                    System.Collections.Generic.Dictionary<string, string> labels = new System.Collections.Generic.Dictionary<string, string>();
                    labels.Add("Label0", "Reset_Click");
                    labels.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
                    labels.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx {EnumAction=GAAction.RecoverExitSucceed,Labels=labels});
                    
                    limitHelper.Instance.IncreaseUseCount(LimitFunction.ExitRecovery);
                    
                    // A reported success with the device not in Normal state is treated as a
                    // device that is not recognized.
                    if (DeviceManager.Instance.CurrentDevice.State != DeviceState.Normal)
                    {
                        CustomMessageDialog.ShowMessage<OkMessageDialog>(AppService.Component.Components.LanSer.GetString("Device_not_recognized_Please_reconnect_the_device_"), MainAssemblyHelper.Instance.Title, System.Windows.MessageBoxImage.Asterisk, Application.Current.MainWindow);
                        // This early return skips the line at the end, so the close button is
                        // turned back on here.
                        ViewModels.AppVM.Instance.IsEnabledCloseBtn = true;
                        return;
                    }
                }
                else
                {
                    // On failure, a Yes in the repair dialog goes back to the main view and sets
                    // the current function to system repair. It then opens the fix-mode selection
                    // page for registered users, or the fix main page otherwise.
                    System.Collections.Generic.Dictionary<string, string> labels = new System.Collections.Generic.Dictionary<string, string>();
                    labels.Add("Label0", "Reset_Click");
                    labels.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
                    labels.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.RecoverExitFail, Labels = labels });
                    TS.UI.Controls.MessageBoxResult boxResult=CustomMessageDialog.ShowMessage<StartRepairMessageDialog>(AppService.Component.Components.LanSer.GetString("Exited_Recovery_Mode_failed_Please_try_to_repair_y"), MainAssemblyHelper.Instance.Title, System.Windows.MessageBoxImage.Asterisk, Application.Current.MainWindow);
                    if (boxResult == TS.UI.Controls.MessageBoxResult.Yes)
                    {
                        NavigationHelper.BrowseBack("/ReiBoot;component/View/MainView.xaml", null);
                        ProductFunctionHelper.CurFunctionType = ProductFunction.RepairSystem;
                        if (CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted)
                        {
                            NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml", null);
                        }
                        else
                        {
                            NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/FixMainView.xaml", null);
                        }
                    }
                }


                ViewModels.AppVM.Instance.IsEnabledCloseBtn = true;
            }));
        }

    }
}
