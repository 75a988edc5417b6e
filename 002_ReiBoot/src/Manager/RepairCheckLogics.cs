/*
 * Runs the chain of checks between the user pressing the repair button and the start of a repair,
 * upgrade, downgrade or reset. CheckRepairConditions calls the protected checks in a fixed order
 * and stops at the first that returns false. Each check reads the per-function settings from
 * ParamesMgr.CurParames and the connected device from DeviceManager, and many show a modal dialog
 * whose answer decides the result. ContinueWithDowngrade can switch the settings to deep repair,
 * so the entry method saves that flag and restores it when a later check fails. Each step sends
 * analytics events naming the choice or the failing check.
 */
using AppService;
using AppService.Component;
using AppService.Core;
using CommonRegister.Helpers;
using CommonRegister.Models.HttpJsons;
using System;
using System.Text;
using TSCommon;
using TS.Common.Helper;
using ReiBoot.Enum;
using ReiBoot.Dialog;
using ReiBoot.Controls;
using ReiBoot.Helper;
using System.IO;
using ReiBoot.ViewModels.DialogVM;
using System.Windows;
using MessageBoxResult = TS.UI.Controls.MessageBoxResult;

namespace ReiBoot.Manager
{
    internal class RepairCheckLogics
    {
        #region 公共方法
        private ILanguageService _lanSer = IoC.Get<ILanguageService>();

        /// <summary>
        /// Returns true only when every check passes. Order matters: the downgrade prompt can turn
        /// on deep repair before the disk and erase checks that read IsDeepRepair, and the erase
        /// confirmation runs last, after all other checks have passed.
        /// </summary>
        internal bool CheckRepairConditions()
        {
            // Records, before any check runs, whether the firmware is a chosen local file or a
            // download, and whether deep or standard mode was picked.
            GA.GetInstance().SendMessageToGA(new GAMessageEx()
            {
                EnumAction = GAAction.R_RepairNowButton002,
                Label = ParamesMgr.CurParames.IsLocalFile ? "Select" : "Download"
            });

            GA.GetInstance().SendMessageToGA(new GAMessageEx()
            {
                EnumAction = GAAction.R_RepairNowButton002_Type,
                Label = ParamesMgr.CurParames.IsDeepRepair ? "Deep" : "Standard"
            });

            // ifElseResult ends as "Success" or as the name of the first failing check, and is
            // sent as the analytics label at the end. saveIsDeepRepair keeps the mode the user
            // picked.
            string ifElseResult = "Success";
            bool saveIsDeepRepair = ParamesMgr.CurParames.IsDeepRepair;
            bool finalResult = false;
            // Each else-if runs only when every earlier check passed, so a failing check stops all
            // later dialogs from appearing.
            if (!this.CheckReigsterState())
            {
                ifElseResult = "CheckReigsterState";
            }
            else if (!DeviceManager.CheckHasDeviceConnected())
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ConnectDeviceTips, Label = string.Empty });
                // The message names the device type stored in the parameters and tells the user it
                // was disconnected.
                TS.UI.Controls.CustomMessageDialog.ShowMessage<OkMessageDialog>(string.Format(Components.LanSer.GetString("_xxx_has_been_disconnected_Please_reconnect_the_de"), ParamesMgr.CurParames.DeviceType), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, Application.Current.MainWindow);
                ifElseResult = "CheckHasDeviceConnected";
            }
            else if (!this.CheckDeviceIdentifier())
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.NoPreDevice, Label = string.Empty });
                TS.UI.Controls.CustomMessageDialog.ShowMessage<OkMessageDialog>(Components.LanSer.GetString("The_original_device_has_been_disconnected_If_you_w"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, Application.Current.MainWindow);
                ifElseResult = "CheckDeviceIdentifier";
            }
            else if (!this.CheckDeviceForTrust())
            {
                ifElseResult = "CheckDeviceForTrust";
            }
            else if (!this.CheckDeviceCountLimit())
            {
                ifElseResult = "CheckDeviceCountLimit";
            }
            else if (!this.ContinueWithDowngrade())
            {
                ifElseResult = "ContinueWithDowngrade";
            }
            else if (!this.CheckDiskSpace())
            {
                ifElseResult = "CheckDiskSpace";
            }
            else if (!this.ContinueWithClearData())
            {
                ifElseResult = "ConfirmAtResetOrDeep";
            }
            else
            {
                finalResult = true;
            }
            // On any failure, restore the mode chosen before the checks. ContinueWithDowngrade
            // sets IsDeepRepair to true when the user accepts its dialog, and a later refusal
            // would otherwise leave deep repair selected.
            if (!finalResult)
            {
                //用户如果取消 恢复用户上次单击的状态
                ParamesMgr.CurParames.IsDeepRepair = saveIsDeepRepair;
            }
            // Sent whether or not the checks passed.
            GA.GetInstance().SendMessageToGA(new GAMessageEx()
            {
                EnumAction = GAAction.ReadyFirmwareVM_CheckRepairConditions,
                Label = ifElseResult
            });
            return finalResult;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 检查授权状态
        /// </summary>
        /// <returns></returns>
        protected bool CheckReigsterState()
        {
            // Registered users pass at once. Unregistered users pass only when the current
            // function is a Mac function and the site allows free Mac repair. Otherwise an
            // analytics event for the function is sent, the features dialog is shown modally, and
            // the registration state is read again afterwards, so registering from inside that
            // dialog lets the check pass.
            bool registResult = true;
            if (!NewRegisterBuyHelper.IsRegisted)
            {
                if (!ProductFunctionHelper.IsMacFunction || !SiteHelper.IsFreeMacRepair)
                {
                    // Functions not listed here send no function-specific event but still get the
                    // features dialog.
                    switch (ProductFunctionHelper.CurFunctionType)
                    {
                        case ProductFunction.RepairSystem:
                        case ProductFunction.RepairMac:
                        case ProductFunction.ResetDevice:
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.LimitRepair, Label = ParamesMgr.CurParames.IsDeepRepair ? "Deep" : "Standard" });
                            break;
                        case ProductFunction.MacUpgrade:
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Limit_Grade_Mac, Label = "Up" });
                            break;
                        case ProductFunction.MacDowngrade:
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Limit_Grade_Mac, Label = "Down" });
                            break;
                        case ProductFunction.iOSUpgrade:
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Popup_UD_Type, Label = "up" });
                            break;
                        case ProductFunction.iOSDowngrade:
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Popup_UD_Type, Label = "down" });
                            break;
                    }
                    FeaturesDlgVM vm = new FeaturesDlgVM();
                    GAHelper.SendFeaturesGA();
                    DialogManager.ShowDialog<FeaturesDialog>(vm, false);
                    registResult = NewRegisterBuyHelper.IsRegisted;
                }
            }
            return registResult;
        }

        /// <summary>
        /// 检查设备是否一致
        /// </summary>
        /// <returns></returns>
        protected bool CheckDeviceIdentifier()
        {
            // True only when the Identifier of the stored firmware info equals the connected
            // device's ProductVersion, ignoring case. Any exception, such as a null firmware info
            // or null current device, is swallowed and yields false. The caller reports a false
            // result as the original device being gone.
            bool result = false;
            try
            {
                if (string.Equals(ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Identifier, DeviceManager.Instance.CurrentDevice.ProductVersion, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = true;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// 检查设备还没信任
        /// </summary>
        /// <returns></returns>
        protected bool CheckDeviceForTrust()
        {
            // Only a device in the Normal state with a non-empty OS version is checked; any other
            // state, or an empty version, passes. For a device on 14.5 or later that is not
            // trusted, the trust dialog is shown and trust is read again, so trusting the computer
            // while the dialog is open lets the check pass. Example: a 14.4 device passes
            // untouched, while a 15.0 device that stays untrusted fails.
            bool result = true;
            if (DeviceState.Normal == DeviceManager.Instance.CurrentDevice.State)
            {
                if (!string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice.OSVersion))
                {
                    Version baseDeviceVersion = new Version(14, 5);
                    Version deviceVersion = DeviceManager.Instance.GetDeviceVersion();
                    Version currentDeviceVersion = new Version(DeviceManager.Instance.CurrentDevice.OSVersion);

                    if (deviceVersion >= baseDeviceVersion)
                    {
                        if (!DeviceManager.Instance.IsTrusted())
                        {
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_TrustUnlock, Label = string.Empty });
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Trustpopup });
                            DialogManager.ShowDialog<TrustDialog>(false);
                            if (!DeviceManager.Instance.IsTrusted())
                            {
                                result = false;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 检查授权数量
        /// </summary>
        /// <returns></returns>
        protected bool CheckDeviceCountLimit()
        {
            // Passes for free Mac repair. Otherwise the logged-in account must have license data
            // and one of these must hold: a device total of -1, ExistDeviceID returns true for the
            // current device's ECID, or fewer devices used than the total. Example: total 3 and
            // used 3 fails for a new ECID but passes for a known one. Missing user info or auth
            // data fails, and every failure shows the device limit dialog.
            LogonResponseData userInfo = NewRegisterBuyHelper.UserInfo;
            bool result = false;
            if (ProductFunctionHelper.IsMacFunction && SiteHelper.IsFreeMacRepair)
            {
                result = true;
            }
            else if (userInfo != null && userInfo.auth != null)
            {
                int totalCount = userInfo.auth.total_devices;
                if (-1 == totalCount)
                {
                    result = true;
                }
                else if (NewRegisterBuyHelper.ExistDeviceID(DeviceManager.Instance.CurrentDevice.ECID))
                {
                    result = true;
                }
                else if (userInfo.auth.used_devices < totalCount)
                {
                    result = true;
                }
            }
            if (!result)
            {
                NewRegisterBuyHelper.ShowDeviceLimitDialog();
            }
            return result;
        }

        /// <summary>
        /// 当存在数据清除时 确认
        /// </summary>
        protected bool ContinueWithClearData()
        {
            // Asks the user to confirm when the chosen function erases data, and returns false on
            // refusal. System repair, Mac repair, data-recovery prevention and error 1110 ask only
            // in deep mode and use RepairCancelDialog. Reset, Mac reset, Mac downgrade and Mac
            // upgrade always ask, using RepairYesDialog. iOS downgrade is handed to
            // ConfirmDeepDowngrade, and functions not listed return true without asking.
            bool result = true;
            bool showDialog = false;

            string dlgContent = string.Empty;
            bool cancelButtonVisibility = false;
            switch (ProductFunctionHelper.CurFunctionType)
            {
                case ProductFunction.RepairSystem:
                case ProductFunction.RepairMac:
                case ProductFunction.PreventDataRecovery:
                    cancelButtonVisibility = true;
                    if (ParamesMgr.CurParames.IsDeepRepair)
                    {
                        showDialog = true;
                        // Data-recovery prevention gets its own wording; system and Mac repair
                        // share the deep repair warning.
                        dlgContent = object.Equals(ProductFunction.PreventDataRecovery, ProductFunctionHelper.CurFunctionType) ?
                                Components.LanSer.GetString("starting_repair_will_erase_all_data_on_the")
                                : Components.LanSer.GetString("Deep_Repair_will_erase_all_data_Are_you_sure_you_w");
                    }
                    break;
                case ProductFunction.Error1110:
                    cancelButtonVisibility = true;
                    if (ParamesMgr.CurParames.IsDeepRepair)
                    {
                        showDialog = true;
                        dlgContent = Components.LanSer.GetString("repairing_1110_error_will_erase_the_data_on");
                    }
                    break;
                case ProductFunction.ResetDevice:
                case ProductFunction.MacResetDevice:
                    showDialog = true;
                    dlgContent = Components.LanSer.GetString("All_data_and_settings_on_the_device_will_be_erased");
                    break;
                case ProductFunction.iOSDowngrade:
                    result = ConfirmDeepDowngrade();
                    break;
                case ProductFunction.MacDowngrade:
                    showDialog = true;
                    dlgContent = Components.LanSer.GetString("Downgrading_will_erase_all_data_Are_you_sure_you_w");
                    break;
                case ProductFunction.MacUpgrade:
                    showDialog = true;
                    dlgContent = Components.LanSer.GetString("Upgrading_will_erase_all_data_Are_you_sure_you_wan");
                    break;
            }

            if (showDialog)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.EraseDeviceData, Label = string.Empty });
                MessageBoxResult dialogResult = MessageBoxResult.No;
                // For these functions the backup helper is asked first, with the device UUID (null
                // when no device is current). When it wants to be shown, its answer replaces the
                // normal dialog. Mac repair, Mac reset, Mac downgrade and Mac upgrade go straight
                // to the normal dialog.
                if (ProductFunction.Error1110 == ProductFunctionHelper.CurFunctionType || ProductFunction.iOSDowngrade == ProductFunctionHelper.CurFunctionType
                    || ProductFunction.PreventDataRecovery == ProductFunctionHelper.CurFunctionType || ProductFunction.ResetDevice == ProductFunctionHelper.CurFunctionType
                    || (ProductFunction.RepairSystem == ProductFunctionHelper.CurFunctionType && ParamesMgr.CurParames.IsDeepRepair))
                {
                    if (DowngradToBackupHelper.IsNeedShow(DeviceManager.Instance.CurrentDevice?.UUID))
                    {
                        result = DowngradToBackupHelper.ShowSelfMessage();
                    }
                    else
                    {
                        if (cancelButtonVisibility)
                        {
                            dialogResult = TS.UI.Controls.CustomMessageDialog.ShowMessage<RepairCancelDialog>(dlgContent, MainAssemblyHelper.Instance.Title, MessageBoxImage.Question, Application.Current.MainWindow);
                        }
                        else
                        {
                            dialogResult = TS.UI.Controls.CustomMessageDialog.ShowMessage<RepairYesDialog>(dlgContent, MainAssemblyHelper.Instance.Title, MessageBoxImage.Question, Application.Current.MainWindow);
                        }
                        // Only OK or Yes counts as consent; any other result, such as No or
                        // Cancel, makes the check fail.
                        if (MessageBoxResult.OK != dialogResult && MessageBoxResult.Yes != dialogResult)
                        {
                            result = false;
                        }
                    }
                }
                else
                {
                    if (cancelButtonVisibility)
                    {
                        dialogResult = TS.UI.Controls.CustomMessageDialog.ShowMessage<RepairCancelDialog>(dlgContent, MainAssemblyHelper.Instance.Title, MessageBoxImage.Question, Application.Current.MainWindow);
                    }
                    else
                    {
                        dialogResult = TS.UI.Controls.CustomMessageDialog.ShowMessage<RepairYesDialog>(dlgContent, MainAssemblyHelper.Instance.Title, MessageBoxImage.Question, Application.Current.MainWindow);
                    }

                    if (MessageBoxResult.OK != dialogResult && MessageBoxResult.Yes != dialogResult)
                    {
                        result = false;
                    }
                }
                // Sent only when a dialog was involved, with "1" for go ahead and "0" for refused.
                GA.GetInstance().SendMessageToGA(new GAMessageEx()
                {
                    EnumAction = GAAction.ifElseReset,
                    Label = result ? "1" : "0"
                });

            }

            return result;
        }

        /// <summary>
        /// 当时降级修复或者检查有降级时 确认
        /// </summary>
        protected bool ContinueWithDowngrade()
        {
            // Acts only for standard-mode system repair and compares the device's current OS
            // version with the matched firmware's version. When the firmware's major version is
            // lower, the degraded dialog asks whether to switch to deep repair. Accepting sets
            // IsDeepRepair and passes; declining fails. Example: a 16.2 device with 15.7 firmware
            // shows the dialog, but 16.2 with 16.0 does not, since only major numbers decide it.
            bool result = true;
            if (!ParamesMgr.CurParames.IsDeepRepair)
            {
                if (ProductFunction.RepairSystem == ProductFunctionHelper.CurFunctionType)
                {
                    Version curVersion = DeviceManager.Instance.GetDeviceVersion();
                    Version modelVersion = VersionHelper.VersionConvert(ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Version);
                    // The analytics event is skipped when the device's major version is 0 or less.
                    // Otherwise the label is "current-firmware" whenever the full device version
                    // is higher, such as "16.2-16.0", and "0" in all other cases.
                    if (curVersion.Major > 0)
                    {
                        if (curVersion > modelVersion)
                        {
                            GA.GetInstance().SendMessageToGA(new GAMessageEx()
                            {
                                EnumAction = GAAction.IfElseDowngrade,
                                Label = curVersion.ToString() + "-" + modelVersion.ToString()
                            });
                        }
                        else
                        {
                            GA.GetInstance().SendMessageToGA(new GAMessageEx()
                            {
                                EnumAction = GAAction.IfElseDowngrade,
                                Label = "0"
                            });
                        }
                    }

                    if (curVersion.Major > modelVersion.Major)
                    {
                        // IsDegraded is set to true when the firmware is on a lower major version,
                        // and reset to false when it is not.
                        GAHelper.IsDegraded = true;
                        bool? dResult = DialogManager.ShowDialog<DegradedDialog>(false);
                        if (dResult == true)
                        {
                            GA.GetInstance().SendMessageToGA(new GAMessageEx()
                            {
                                EnumAction = GAAction.DowngradeYesOrNo,
                                Label = "1"
                            });
                            ParamesMgr.CurParames.IsDeepRepair = true;
                        }
                        else
                        {
                            GA.GetInstance().SendMessageToGA(new GAMessageEx()
                            {
                                EnumAction = GAAction.DowngradeYesOrNo,
                                Label = "0"
                            });
                            result = false;
                        }
                    }
                    else
                    {
                        GAHelper.IsDegraded = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Called from ContinueWithClearData for iOS downgrade, and only acts in deep mode;
        /// standard mode returns true without asking. When the firmware's major version is equal to
        /// or higher than the device's, the erase warning is shown, or the backup helper's message
        /// if it asks to be shown. When it is lower, a major-version dialog is shown instead. OK or
        /// Yes accepts, and the analytics action records which of the two prompts was answered.
        /// </summary>
        protected bool ConfirmDeepDowngrade()
        {
            bool result = true;
            if (ParamesMgr.CurParames.IsDeepRepair)
            {
                Version curVersion = DeviceManager.Instance.GetDeviceVersion();
                Version modelVersion = VersionHelper.VersionConvert(ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Version);
                MessageBoxResult dialogResult = MessageBoxResult.OK;
                if (curVersion.Major <= modelVersion.Major)
                {
                    if (DowngradToBackupHelper.IsNeedShow(DeviceManager.Instance.CurrentDevice?.UUID))
                    {
                        // The helper's true or false is mapped to Yes or Cancel, so the shared
                        // consent test below handles both paths.
                        dialogResult = DowngradToBackupHelper.ShowMessage() ? MessageBoxResult.Yes : MessageBoxResult.Cancel;
                    }
                    else
                    {
                        dialogResult = TS.UI.Controls.CustomMessageDialog.ShowMessage<DowngradeCancelDialog>(Components.LanSer.GetString("The_Deep_Downgrade_will_erase_all_data_on_the_devi1"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Question, Application.Current.MainWindow);
                    }
                }
                else
                {
                    var vm = new CustomMessageDlgVM();
                    vm.ResourceKey = "dt_deep_downgrade";
                    // The handler opens the backup link for keeping data and logs a tutorial
                    // event.
                    vm.UserEvent += (obj, args) =>
                    {
                        BackupFlowHelper.JumpLinkBakUp(LinkBlockType.MenuKeepData);
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.major_versions_prompt, Label = "tutorial" });
                    };
                    dialogResult = TS.UI.Controls.CustomMessageDialog.ShowMessage<DowngradeMessageDialog>(string.Empty, MainAssemblyHelper.Instance.Title, MessageBoxImage.None, vm, Application.Current.MainWindow);
                }

                if (dialogResult == MessageBoxResult.OK || dialogResult == MessageBoxResult.Yes)
                {
                    result = true;
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = curVersion.Major <= modelVersion.Major ? GAAction.carriage_prompt_2 : GAAction.major_versions_prompt, Label = "downgrade" });
                }
                else
                {
                    result = false;
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = curVersion.Major <= modelVersion.Major ? GAAction.carriage_prompt_2 : GAAction.major_versions_prompt, Label = "cancel" });
                }
            }
            return result;
        }



        /// <summary>
        /// 检查磁盘空间，用于固件下载
        /// </summary>
        protected bool CheckDiskSpace()
        {
            // Only runs when the firmware file exists, so a firmware not yet on disk or a missing
            // path passes. When the firmware sits on the system drive, that drive needs twice the
            // file size free. Otherwise the system drive needs the file size, and the firmware's
            // drive needs 1.2 times it. Example: a 6 GB file on C: (the system drive) needs 12 GB
            // free on C:; on D: it needs 6 GB on C: and 7.2 GB on D:.
            bool result = true;
            string ipswFilePath = ParamesMgr.CurParames.FirmwareFile;
            if (File.Exists(ipswFilePath))
            {
                string systemPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
                long systemDiskFreeSpace = DiskHelper.GetSpecifyDirectoryFreeSpace(systemPath);
                FileInfo fileInfo = new FileInfo(ipswFilePath);

                // Drives are matched by the first character of each path, ignoring case.
                if (string.Equals(systemPath[0].ToString(), ipswFilePath[0].ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    if (systemDiskFreeSpace < fileInfo.Length * 2)
                    {
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.NoEnoughDiskSpace, Label = string.Empty });
                        // Each failure shows the free-space tip with the drive letter and the
                        // needed size, formatted by ToStorage.
                        PublicTipsHelper.ShowFreeSpace(string.Format(Components.LanSer.GetString("The_repair_failed_due_to_insufficient_storage_on_X"), systemPath[0], (fileInfo.Length * 2).ToStorage()));
                        result = false;
                    }
                }
                else if (systemDiskFreeSpace < fileInfo.Length)
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.NoEnoughDiskSpace, Label = string.Empty });
                    PublicTipsHelper.ShowFreeSpace(string.Format(Components.LanSer.GetString("The_repair_failed_due_to_insufficient_storage_on_X"), systemPath[0], fileInfo.Length.ToStorage()));
                    result = false;
                }
                //对固件所在盘符判断，固件+固件存放的空间暂定大小 为1.2
                else if (DiskHelper.GetSpecifyDirectoryFreeSpace(ipswFilePath) < fileInfo.Length * 1.2)
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx()
                    {
                        EnumAction = GAAction.NoEnoughDiskSpace,
                        Label = string.Empty
                    });
                    PublicTipsHelper.ShowFreeSpace(string.Format(Components.LanSer.GetString("The_repair_failed_due_to_insufficient_storage_on_X"), ipswFilePath[0], (fileInfo.Length * 1.2).ToStorage()));
                    result = false;
                }
            }
            return result;
        }
        #endregion
    }
}
