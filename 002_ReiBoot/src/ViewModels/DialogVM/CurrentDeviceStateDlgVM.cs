/*
 * Builds a one-row snapshot of the connected device for a state dialog and routes the user onward
 * from it. The constructor reads DeviceManager.Instance.CurrentDevice and turns its state into a
 * fixed name string. It then picks how the row is shown, adds the row to DeviceStateList and saves
 * it to SQLite on a background task. The two commands take such a state name as parameter, raise
 * the static Close event, and then navigate, open a guide or start exiting recovery mode. Exiting
 * recovery goes through OutReceiver, which may first show a features dialog, then starts the exit
 * and opens a waiting dialog that OnExitRecoveryFinished closes when the result arrives.
 */
using AppService.Component;
using AppService.VVM;
using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TS.MvvmLight.Command;
using TS.UI.Controls;
using TSUI = TS.UI;
using CommonRegister.Helpers;

namespace ReiBoot.ViewModels.DialogVM
{
    public class CurrentDeviceStateDlgVM : ViewModelBase
    {
        /// <summary>
        /// Waiting dialog shown while the recovery exit runs; it is assigned through the out
        /// argument in OutReceiver and is closed and cleared in OnExitRecoveryFinished.
        /// </summary>
        private WaittingDialog _waittingDlg;

        /// <summary>
        /// Static, so handlers attached anywhere are notified when any instance runs one of its
        /// commands; both commands raise it before they navigate or act.
        /// </summary>
        public static event EventHandler Close;
        private ObservableCollection<DeviceStateModel> _deviceStateList;
        public ObservableCollection<DeviceStateModel> DeviceStateList
        {
            get { return _deviceStateList; }
            set
            {
                _deviceStateList = value;
                RaisePropertyChanged("DeviceStateList");
            }
        }

        private string _currentDeviceState;
        public string CurrentDeviceState
        {
            get { return _currentDeviceState; }
            set
            {
                _currentDeviceState = value;
                RaisePropertyChanged("CurrentDeviceState");
            }
        }

        /// <summary>
        /// Returns the view model itself, giving bindings a property path to the whole object.
        /// </summary>
        public CurrentDeviceStateDlgVM Instance
        {
            get { return this; }
        }

        /// <summary>
        /// CurrentDevice must be set before construction, since its members are read directly
        /// below; the list ends up holding the single row built here.
        /// </summary>
        public CurrentDeviceStateDlgVM()
        {
            _deviceStateList = new ObservableCollection<DeviceStateModel>();
            _currentDeviceState = string.Empty;

            {
                if (DeviceStateList != null)
                {
                    DeviceStateList.Clear();
                }

                DeviceStateModel deviceStateModel = new DeviceStateModel();
                // Captured once, so the two-line display text and the stored DetectionTime share
                // the same text.
                string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                // The null-conditional covers only this line; the following lines read
                // CurrentDevice directly, so a connected device is a precondition of the
                // constructor.
                // DeviceState has several names per value, so ToString() gives no fixed one: the
                // names the commands below switch on are spelled out.
                deviceStateModel.DeviceState = DeviceManager.Instance.CurrentDevice?.State switch
                {
                    DeviceState.Normal => "ENUM_DEVICE_STATE_NORMAL",
                    DeviceState.Recovery => "ENUM_DEVICE_STATE_RECOVERY",
                    DeviceState.DFU => "ENUM_DEVICE_STATE_DFU",
                    var state => state.ToString()
                };
                deviceStateModel.ECID = DeviceManager.Instance.CurrentDevice.ECID;
                this.CurrentDeviceState = deviceStateModel.DeviceState;
                // DeviceType receives the product version, while the device type itself goes into
                // DeviceNameModel wrapped in parentheses two lines below.
                deviceStateModel.DeviceType = DeviceManager.Instance.CurrentDevice.ProductVersion;

                // A null or empty device name is shown as the placeholder "- -".
                deviceStateModel.DeviceName = string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice.DeviceName) ? "- -" : DeviceManager.Instance.CurrentDevice.DeviceName;
                deviceStateModel.DeviceNameModel = "(" + DeviceManager.Instance.CurrentDevice.DeviceType + ")";
                // Decides the show type below: a Mac in DFU gets MacButton and a Mac in normal
                // state gets MacText. Every other case, including a Mac in recovery and any
                // non-Mac device, gets Button.
                deviceStateModel.IsMacDevice = MacHandleHelper.IsMacDevice(DeviceManager.Instance.CurrentDevice.DeviceType);
                // DeviceState holds the enum name text set above.
                if (deviceStateModel.IsMacDevice && deviceStateModel.DeviceState.Equals("ENUM_DEVICE_STATE_DFU"))
                {
                    deviceStateModel.DeviceShowType = ReiBoot.Enum.ShowType.MacButton;
                }
                else if (deviceStateModel.IsMacDevice && deviceStateModel.DeviceState.Equals("ENUM_DEVICE_STATE_NORMAL"))
                {
                    deviceStateModel.DeviceShowType = ReiBoot.Enum.ShowType.MacText;
                }
                else
                {
                    deviceStateModel.DeviceShowType = ReiBoot.Enum.ShowType.Button;
                }

                // The format has exactly one space, between date and time, so the split yields two
                // parts, "yyyy-MM-dd" and "HH:mm:ss", which FormatDetectionTime puts on two lines.
                var times = time.Split(' ');
                deviceStateModel.FormatDetectionTime = times[0] + "\n" + times[1];
                deviceStateModel.DetectionTime = time;
                DeviceStateList.Add(deviceStateModel);

                // Saving runs on a pool thread. When the stored count is 30 or more, one row is
                // deleted before the insert, so a table holding 30 rows stays at 30. Any database
                // error is sent to GA as SqlError and is not rethrown.
                Task.Run(() =>
                {
                    try
                    {
                        if (SQLiteHelper.Instance.CountDeviceInfo() >= 30)
                        {
                            SQLiteHelper.Instance.DeleteLastDeviceInfo();
                        }

                        SQLiteHelper.Instance.AddDeviceInfo(deviceStateModel);
                    }
                    catch (Exception ex)
                    {
                        GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.SqlError, Label = ex?.ToString() });
                    }
                });
            }
        }

        /// <summary>
        /// Holds nothing to release; the constructor attaches no handlers.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// check device state command
        /// </summary>
        public RelayCommand<string> CheckStateKeyCommand
        {
            // Each read builds a new RelayCommand. The parameter is a state name like those set in
            // the constructor; a name that matches no case only raises Close.
            get
            {
                return new RelayCommand<string>((p) =>
                {
                    Close?.Invoke(this, new EventArgs());
                    // Read before the switch, so this command needs a current device even for
                    // parameters that match no case.
                    var isMac = MacHandleHelper.IsMacDevice(DeviceManager.Instance.CurrentDevice.DeviceType);
                    switch (p)
                    {
                        // Normal state sets the function type to iOSUpgrade and opens the fix-mode
                        // selection page.
                        case "ENUM_DEVICE_STATE_NORMAL":
                            {
                                GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.Check_Action, Label = "C_UpDown" });
                                ProductFunctionHelper.CurFunctionType = ReiBoot.Enum.ProductFunction.iOSUpgrade;
                                AppService.VVM.NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml", null);
                                break;
                            }
                        // Recovery and DFU share one repair path: a Mac gets RepairMac on the
                        // fix-mode page, and any other device gets RepairSystem on the
                        // connect-device page.
                        case "ENUM_DEVICE_STATE_RECOVERY":
                        case "ENUM_DEVICE_STATE_DFU":
                            {
                                GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.Check_Action, Label = "C_Repair" });
                                if (isMac)
                                {
                                    ProductFunctionHelper.CurFunctionType = ReiBoot.Enum.ProductFunction.RepairMac;
                                    AppService.VVM.NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml", null);
                                }
                                else
                                {
                                    ProductFunctionHelper.CurFunctionType = ReiBoot.Enum.ProductFunction.RepairSystem;
                                    AppService.VVM.NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml", null);
                                }
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }, false);
            }
        }

        public RelayCommand<string> CheckStateNoKeyCommand
        {
            // Takes the same state names as CheckStateKeyCommand but leads elsewhere. Normal opens
            // the backup guide, recovery tries to exit through OutReceiver, and DFU opens the
            // exit-DFU guide under MoreTools. It reads no device before the switch.
            get
            {
                return new RelayCommand<string>((p) =>
                {
                    Close?.Invoke(this, new EventArgs());
                    switch (p)
                    {
                        case "ENUM_DEVICE_STATE_NORMAL":
                            {
                                GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.Check_Action, Label = "C_BackUp" });
                                GuideHelper.GuideBackup();
                                break;
                            }
                        case "ENUM_DEVICE_STATE_RECOVERY":
                            {
                                GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.Check_Action, Label = "C_Exit_R" });
                                OutReceiver();
                                break;
                            }
                        case "ENUM_DEVICE_STATE_DFU":
                            {
                                GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.Check_Action, Label = "C_Exit_DFU" });
                                ProductFunctionHelper.CurFunctionType = ReiBoot.Enum.ProductFunction.MoreTools;
                                AppService.VVM.NavigationHelper.GoToPage("/ReiBoot;component/View/ProblemGuide/ExitDFUGuideView.xaml", null);
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }, false);
            }
        }

        /// <summary>
        /// In recovery, an unregistered user first sees the features dialog, with the function type
        /// set to EnterExitRecovery and reset to MainWindows afterwards. IsRegisted is read again
        /// after that call, and the method stops here only if it is still false; registered users
        /// skip the dialog.
        /// </summary>
        protected void OutReceiver()
        {
            if (DeviceManager.Instance.CurrentDevice.State == DeviceState.ENUM_DEVICE_STATE_RECOVERY)
            {
                bool isContinue = true;
                if (!NewRegisterBuyHelper.IsRegisted)
                {
                    var manager = Application.Current.MainWindow.DataContext;
                    ProductFunctionHelper.CurFunctionType = ReiBoot.Enum.ProductFunction.EnterExitRecovery;
                    FeaturesDlgVM viewVM = new FeaturesDlgVM();
                    GAHelper.SendFeaturesGA();
                    DialogManager.ShowDialog<ReiBoot.Dialog.FeaturesDialog>(viewVM, false);
                    ProductFunctionHelper.CurFunctionType = ReiBoot.Enum.ProductFunction.MainWindows;
                    if (!NewRegisterBuyHelper.IsRegisted)
                    {
                        isContinue = false;
                    }
                }
                if (!isContinue)
                {
                    return;
                }
            }

            // State is read again here: any state other than recovery ends in the message asking
            // the user to connect the device, not in an exit attempt.
            if (DeviceManager.Instance.CurrentDevice.State == DeviceState.ENUM_DEVICE_STATE_RECOVERY)
            {
                // The exit starts before the waiting dialog opens; OnExitRecoveryFinished receives
                // the outcome and closes the dialog stored in _waittingDlg.
                DeviceManager.Instance.ExitRecoveryMode(OnExitRecoveryFinished, true);
                WaittingDialog.ShowMessage(Components.LanSer.GetString("Exiting_Recovery_Mode_please_wait_"), MainAssemblyHelper.Instance.Title, out _waittingDlg, Application.Current.MainWindow, 30);
            }
            else
            {
                CustomMessageDlgVM viewVM = new CustomMessageDlgVM();
                viewVM.ResourceKey = "dt_cannot_detect_device";
                CustomMessageDialog.ShowMessage<ReiBoot.Controls.CustomMessageDialog2>(Components.LanSer.GetString("Please_firstly_connect_your_device_to_computer_via1"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, viewVM, Application.Current.MainWindow);

            }
        }

        /// <summary>
        /// Callback for ExitRecoveryMode. The dialog work is posted to the UI thread, while the GA
        /// success event below is sent directly from the calling thread, so it may go out before
        /// the dialogs appear.
        /// </summary>
        protected void OnExitRecoveryFinished(bool success)
        {
            AppService.Core.Execute.UIThreadBeginInvoke(() =>
            {
                // Closes the waiting dialog only if it exists and is still visible, then clears
                // the field.
                if (_waittingDlg != null && _waittingDlg.IsVisible)
                {
                    _waittingDlg.Close();
                    _waittingDlg = null;
                }

                if (success)
                {
                    // Starts as OK, so an unregistered user, who sees no success dialog, falls
                    // straight through to the purchase page. A registered user sees the success
                    // message, and the method returns after OK; any other result does nothing
                    // more.
                    var dlgResult = TSUI.Controls.MessageBoxResult.OK;
                    if (NewRegisterBuyHelper.IsRegisted)
                    {
                        dlgResult = CustomMessageDialog.ShowMessage<ReiBoot.Controls.OkMessageDialog>(string.Format(Components.LanSer.GetString("Exited_Recovery_Mode_successfully_Your_device_is_b"), MainAssemblyHelper.Instance.Title), MainAssemblyHelper.Instance.Title, MessageBoxImage.None, Application.Current.MainWindow);
                    }

                    if (TSUI.Controls.MessageBoxResult.OK == dlgResult)
                    {
                        if (NewRegisterBuyHelper.IsRegisted)
                        {
                            return;
                        }

                        TSCommon.TSLinkManager.Instance().JumpLink(TSCommon.ProductLinkType.PurchasePage, string.Empty);
                    }
                }
                else
                {
                    // The failure message is shown whether or not the user is registered.
                    CustomMessageDialog.ShowMessage<ReiBoot.Controls.OkMessageDialog>(Components.LanSer.GetString("Exited_Recovery_Mode_failed_Please_try_to_repair_y"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, Application.Current.MainWindow);
                }
            });

            if (success)
            {
                GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.ExitRecoverySuccess002, Label = string.Empty });
            }
        }
    }
}
