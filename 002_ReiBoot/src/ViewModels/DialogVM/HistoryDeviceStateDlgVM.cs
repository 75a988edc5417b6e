/*
 * Builds the list a device-state history dialog shows and handles its buttons. The constructor
 * puts a live entry for the connected device first, when its state is known, then appends entries
 * read through SQLiteHelper, and sets IsHaveHistory from the final count. Both check commands
 * raise the static Close event and then route on the entry's state-name string to a fix page, a
 * backup guide, the DFU exit guide or OutReceiver. OutReceiver starts the recovery exit and keeps
 * the waiting dialog in _waittingDlg; OnExitRecoveryFinished closes that dialog and reports the
 * result on the UI thread. Deleting history clears the list at once and removes stored records on
 * a background task.
 */
using AppService.Component;

using AppService.Core;

using AppService.VVM;

using ReiBoot.Controls;

using ReiBoot.Dialog;

using ReiBoot.Enum;

using ReiBoot.Helper;

using ReiBoot.Manager;

using ReiBoot.Models;

using System;

using System.Collections.Generic;

using System.Collections.ObjectModel;


using System.Threading.Tasks;

using System.Windows;

using System.Windows.Controls;

using TS.Common.iOSUtil;

using TS.MvvmLight.Command;

using TS.UI.Controls;

using TS.UI.Presentations;



namespace ReiBoot.ViewModels.DialogVM

{
    class HistoryDeviceStateDlgVM : ViewModelBase

    {

        /// <summary>
        /// Returns the view model itself, so bindings can reach it as a property.
        /// </summary>
        public HistoryDeviceStateDlgVM Instance => this;

        /// <summary>
        /// The live device entry, when one is built, sits at index 0; stored entries follow in the
        /// order GetDeviceInfoList returns them.
        /// </summary>
        private ObservableCollection<DeviceStateModel> _deviceStateList;

        /// <summary>
        /// Starts true, is recomputed at the end of the constructor, and is set false by
        /// DelectAllDeviceStateInfo.
        /// </summary>
        private bool _isHaveHistory;



        /// <summary>
        /// Set through the out argument in OutReceiver; OnExitRecoveryFinished closes it and nulls
        /// it.
        /// </summary>
        private  WaittingDialog _waittingDlg;



        /// <summary>
        /// Static, so every subscriber hears Close from any instance; both check commands raise it
        /// before they navigate.
        /// </summary>
        public static event EventHandler Close;

        public ObservableCollection<DeviceStateModel> DeviceStateList

        {

            get => _deviceStateList;

            set

            {

                _deviceStateList = value;

                RaisePropertyChanged("DeviceStateList");

            }

        }

        public bool IsHaveHistory

        {

            get => _isHaveHistory;

            set

            {

                _isHaveHistory = value;

                RaisePropertyChanged("IsHaveHistory");

            }

        }

        /// <summary>
        /// Fills the list in two passes: the live device first, then the stored history.
        /// IsHaveHistory is derived only after both passes have run.
        /// </summary>
        public HistoryDeviceStateDlgVM()

        {

            _deviceStateList = new ObservableCollection<DeviceStateModel>();

            _isHaveHistory = true;

            DeviceStateList?.Clear();

            List<DeviceStateModel> deviceStateModels = new List<DeviceStateModel>();

            try

            {

                // A read failure is reported to analytics as SqlError and leaves deviceStateModels
                // as the empty list created above, so only the live entry can appear.
                deviceStateModels = SQLiteHelper.Instance.GetDeviceInfoList();

            }

            catch (Exception ex)

            {

                GA.GetInstance().SendMessageToGA(new GAMessageEx()

                {

                    EnumAction = GAAction.SqlError,

                    Label = ex?.ToString(),

                });

            }

            // Only a device in a known state gets a live entry. STATE_UNKNOWN skips straight to
            // the stored history.
            if (DeviceManager.Instance.CurrentDevice.State != DeviceState.STATE_UNKNOWN)

            {

                string DetectionTime = string.Empty;

                try

                {

                    DeviceStateModel item = new DeviceStateModel();

                    DetectionTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    // The format has a single space between date and time, so Split gives two
                    // parts; FormatDetectionTime shows the date with the time on a second line
                    // under it.
                    string[] time = DetectionTime.Split(' ');

                    item.FormatDetectionTime = time[0] + "\n" + time[1];

                    item.DetectionTime = DetectionTime;

                    // The state's enum name is stored as text. The comparisons below and the
                    // command parameters match against these names. DeviceState has several names
                    // per value, so ToString() gives no fixed one: the three names are spelled out.
                    item.DeviceState = DeviceManager.Instance.CurrentDevice?.State switch
                    {
                        DeviceState.Normal => "ENUM_DEVICE_STATE_NORMAL",
                        DeviceState.Recovery => "ENUM_DEVICE_STATE_RECOVERY",
                        DeviceState.DFU => "ENUM_DEVICE_STATE_DFU",
                        var state => state.ToString()
                    };

                    // The live entry shows the raw DeviceType in brackets, whereas stored entries
                    // map the type through iOSDeviceNameHelper first.
                    item.DeviceNameModel = "(" + DeviceManager.Instance.CurrentDevice.DeviceType + ")";

                    item.ECID = DeviceManager.Instance.CurrentDevice.ECID;

                    item.DeviceType = DeviceManager.Instance.CurrentDevice.DeviceType;

                    // A null or empty name is shown as "- -", as it is for stored entries.
                    item.DeviceName = string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice.DeviceName) ? "- -" : DeviceManager.Instance.CurrentDevice.DeviceName;

                    item.IsMacDevice = MacHandleHelper.IsMacDevice(DeviceManager.Instance.CurrentDevice.DeviceType);

                    // A Mac in DFU gets MacButton and a Mac in normal state gets MacText.
                    // Everything else gets Button, including a Mac in recovery. Stored entries
                    // below always get Text.
                    if (item.IsMacDevice && item.DeviceState.Equals("ENUM_DEVICE_STATE_DFU"))

                    {

                        item.DeviceShowType = Enum.ShowType.MacButton;

                    }

                    else if (item.IsMacDevice && item.DeviceState.Equals("ENUM_DEVICE_STATE_NORMAL"))

                    {

                        item.DeviceShowType = Enum.ShowType.MacText;

                    }

                    else

                    {

                        item.DeviceShowType = Enum.ShowType.Button;

                    }

                    DeviceStateList.Add(item);

                }

                catch (Exception)

                {

                    // Any failure while building the live entry is only logged with the time and
                    // device; the entry is skipped and the stored history still loads.
                    LogHelper.WriteLog("HistoryDeviceStateDlgVMTime:" + DetectionTime);

                    LogHelper.WriteLog($"HistoryDeviceStateDlgVMDeviceManager.Instance.CurrentDevice:{DeviceManager.Instance.CurrentDevice}");

                    LogHelper.WriteLog($"HistoryDeviceStateDlgVMTime:{ DateTime.Now}");

                }

            }

            if (deviceStateModels?.Count != 0)

            {

                foreach (var storedModel in deviceStateModels)

                {

                    DeviceStateModel item = new DeviceStateModel();

                    string detectionTime = storedModel.DetectionTime;

                    // Stored times are split in the same way, so they are expected in the same
                    // "date time" form written for the live entry.
                    string[] time = detectionTime.Split(' ');

                    item.FormatDetectionTime = time[0] + "\n" + time[1];

                    item.DetectionTime = detectionTime;

                    item.DeviceState = storedModel.DeviceState;

                    item.DeviceName = string.IsNullOrEmpty(storedModel.DeviceName) ? "- -" : storedModel.DeviceName;

                    item.DeviceType = storedModel.DeviceType;

                    string name = iOSDeviceNameHelper.GetDeviceName(item.DeviceType);

                    item.DeviceNameModel = "(" + name + ")";

                    item.ECID = storedModel.ECID;

                    item.DeviceShowType = Enum.ShowType.Text;

                    // The Mac flag of a stored entry comes from the currently connected device's
                    // type, not from the entry's own DeviceType.
                    item.IsMacDevice = MacHandleHelper.IsMacDevice(DeviceManager.Instance.CurrentDevice.DeviceType);

                    DeviceStateList.Add(item);

                }

            }

            // True when at least one live or stored entry was added.
            IsHaveHistory = DeviceStateList?.Count > 0;

        }



        /// <summary>
        /// Each read of the property creates a new command, and it ignores its parameter.
        /// </summary>
        public TS.UI.Presentations.RelayCommand DelectAllDeviceStateInfoCommand

        {

            get

            {

                return new TS.UI.Presentations.RelayCommand(p =>

                {

                    DelectAllDeviceStateInfo();

                });

            }

        }

        /// <summary>
        /// The parameter is an entry's state-name string. Normal leads to the iOSUpgrade flow.
        /// Recovery and DFU lead to iOSRepair, or to iOSUpgrade on a Mac. All three go to the same
        /// SelectFixModeView page; only CurFunctionType and the analytics label differ. Any other
        /// string only closes the dialog.
        /// </summary>
        public TS.MvvmLight.Command.RelayCommand<string> CheckStateKeyCommand

        {

            get

            {

                return new TS.MvvmLight.Command.RelayCommand<string>((p) =>

                {

                    Close?.Invoke(this, new EventArgs());

                    // Checked against the connected device, not the entry the button belongs to.
                    bool isMac = MacHandleHelper.IsMacDevice(DeviceManager.Instance.CurrentDevice.DeviceType);

                    switch (p)

                    {

                        case "ENUM_DEVICE_STATE_NORMAL":

                            {

                                GA.GetInstance().SendMessageToGA(new GAMessageEx()

                                {

                                    EnumAction = GAAction.Check_Action,

                                    Label = "C_UpDown"

                                });

                                ProductFunctionHelper.CurFunctionType = ProductFunction.iOSUpgrade;

                                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml");

                                break;

                            }

                        case "ENUM_DEVICE_STATE_RECOVERY":

                        case "ENUM_DEVICE_STATE_DFU":

                            {

                                GA.GetInstance().SendMessageToGA(new GAMessageEx()

                                {

                                    EnumAction = GAAction.Check_Action,

                                    Label = "C_Repair",

                                });

                                ProductFunctionHelper.CurFunctionType = isMac ? ProductFunction.iOSUpgrade : ProductFunction.iOSRepair;

                                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml");

                                break;

                            }

                    }

                }, false);

            }

        }

        /// <summary>
        /// Normal sends a C_BackUp event and starts the backup guide. Recovery sends C_Exit_R and
        /// runs OutReceiver. DFU sets MoreTools and opens the exit-DFU guide page. Any other string
        /// only closes the dialog.
        /// </summary>
        public TS.MvvmLight.Command.RelayCommand<string> CheckStateNoKeyCommand

        {

            get

            {

                return new TS.MvvmLight.Command.RelayCommand<string>((p) =>

                {

                    Close?.Invoke(this, new EventArgs());

                    switch (p)

                    {

                        case "ENUM_DEVICE_STATE_NORMAL":

                            {

                                GA.GetInstance().SendMessageToGA(new GAMessageEx()

                                {

                                    EnumAction = GAAction.Check_Action,

                                    Label = "C_BackUp",

                                });

                                GuideHelper.GuideBackup();

                                break;

                            }

                        case "ENUM_DEVICE_STATE_RECOVERY":

                            {

                                GA.GetInstance().SendMessageToGA(new GAMessageEx()

                                {

                                    EnumAction = GAAction.Check_Action,

                                    Label = "C_Exit_R",

                                });

                                OutReceiver();

                                break;

                            }

                        case "ENUM_DEVICE_STATE_DFU":

                            {

                                GA.GetInstance().SendMessageToGA(new GAMessageEx()

                                {

                                    EnumAction = GAAction.Check_Action,

                                    Label = "C_Exit_DFU",

                                });

                                ProductFunctionHelper.CurFunctionType = ProductFunction.MoreTools;

                                NavigationHelper.GoToPage("/ReiBoot;component/View/ProblemGuide/ExitDFUGuideView.xaml");

                                break;

                            }

                    }

                }, false);

            }

        }

        /// <summary>
        /// The list and flag are cleared at once, so the dialog shows its empty state without
        /// waiting for the store. The delete runs on a thread-pool task and a failure is only
        /// reported as SqlError; the UI stays cleared either way.
        /// </summary>
        private void DelectAllDeviceStateInfo()

        {

            DeviceStateList?.Clear();

            IsHaveHistory = false;

            Task.Run(() =>

               {

                   try

                   {

                       SQLiteHelper.Instance.DeleteAllDeviceInfo();

                   }

                   catch (Exception ex)

                   {

                       GA.GetInstance().SendMessageToGA(new GAMessageEx()

                       {

                           EnumAction = GAAction.SqlError,

                           Label = ex?.ToString(),

                       });

                   }

               });

        }

        /// <summary>
        /// Acts only when the current device is in recovery; otherwise it shows a message asking
        /// the user to connect the device.
        /// </summary>
        protected void OutReceiver()

        {

            if (DeviceManager.Instance.CurrentDevice.State == DeviceState.STATE_RECOVERY)

            {

                // Unregistered users first see the features dialog with CurFunctionType set to
                // EnterExitRecovery, restored to MainWindows afterwards. IsRegisted is read again
                // after it, and only a now-registered user goes on to the exit.
                if (!CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted)

                {

                    var dataContent = Application.Current.MainWindow.DataContext;

                    ProductFunctionHelper.CurFunctionType = ProductFunction.EnterExitRecovery;

                    FeaturesDlgVM vm = new FeaturesDlgVM();

                    GAHelper.SendFeaturesGA();

                    DialogManager.ShowDialog<FeaturesDialog>(vm, false);

                    ProductFunctionHelper.CurFunctionType = ProductFunction.MainWindows;

                    if (!CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted)

                    {

                        return;

                    }

                }

                // OnExitRecoveryFinished is passed as the completion callback, and it closes the
                // waiting dialog shown on the next line.
                DeviceManager.Instance.ExitRecoveryMode(OnExitRecoveryFinished, true);

                WaittingDialog.ShowMessage(Components.LanSer.GetString("Exiting_Recovery_Mode_please_wait_"), MainAssemblyHelper.Instance.Title, out _waittingDlg);

            }

            else

            {

                CustomMessageDlgVM vm = new CustomMessageDlgVM() { ResourceKey = "dt_cannot_detect_device" };

                CustomMessageDialog.ShowMessage<CustomMessageDialog2>(Components.LanSer.GetString("Please_firstly_connect_your_device_to_computer_via1"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, vm);

            }

        }

        /// <summary>
        /// The dialog work is queued to the UI thread with BeginInvoke, so the analytics event
        /// below does not wait for it. For an unregistered user okOrCancel stays OK, so success
        /// goes straight to the purchase link. A registered user sees the success message, and
        /// pressing OK returns with nothing more.
        /// </summary>
        protected void OnExitRecoveryFinished(bool success)

        {

            Execute.UIThreadBeginInvoke(() =>

            {

                // The waiting dialog is closed only while it is still visible, then the field is
                // cleared.
                if (_waittingDlg != null && _waittingDlg.IsVisible)

                {

                    _waittingDlg.Close();

                    _waittingDlg = null;

                }

                if (success)

                {

                    TS.UI.Controls.MessageBoxResult okOrCancel = TS.UI.Controls.MessageBoxResult.OK;

                    if (CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted)

                    {

                        okOrCancel = CustomMessageDialog.ShowMessage<OkMessageDialog>(

                                           string.Format(Components.LanSer.GetString("Exited_Recovery_Mode_successfully_Your_device_is_b"), MainAssemblyHelper.Instance.Title),

                                           MainAssemblyHelper.Instance.Title, MessageBoxImage.None);

                    }

                    if (TS.UI.Controls.MessageBoxResult.OK == okOrCancel)

                    {

                        if (CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted)

                        {

                            return;

                        }

                        TSCommon.BuyHelper.Instance().JumpLink(TSCommon.ProductLinkType.Purchase, string.Empty);

                    }

                }

                else

                {

                    // A failure shows only a message; the purchase link is not opened.
                    CustomMessageDialog.ShowMessage<OkMessageDialog>(Components.LanSer.GetString("Exited_Recovery_Mode_failed_Please_try_to_repair_y"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk);

                }

            });

            // Success is sent to analytics whatever the UI thread later shows.
            if (success)

            {

                GA.GetInstance().SendMessageToGA(new GAMessageEx()

                {

                    EnumAction = GAAction.ExitRecoverySuccess002,

                    Label = string.Empty

                });

            }

        }

    }

}
