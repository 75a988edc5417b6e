/*
 * Backs the main page. It mirrors the connected device's state, its type and a localized title
 * into bindable properties, fills the left and right function-card lists from configuration, and
 * runs the commands that put a device into recovery mode and take it out again. OnActivate
 * subscribes to device-mode, language and dialog-close events, and OnDeactivate removes the same
 * handlers, so the two calls are meant to come in pairs. A recovery command sets StateChangeing,
 * starts the DeviceManager operation with a finish callback, and shows a waiting dialog; the
 * callback closes that dialog on the UI thread and reports the result. Each device-mode change
 * also reopens the current-state dialog unless another dialog-style window is showing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using CommonRegister;
using CommonRegister.Helpers;
using ReiBoot.Controls;
using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using ReiBoot.ViewModels.DialogVM;
using TS.MvvmLight.Command;
using TS.UI.Controls;
using TS.UI.Presentations;
using TSEmbeddedPurchase.Helpers;
using TSCommon;
using MessageBoxResult = TS.UI.Controls.MessageBoxResult;
using RelayCommand = TS.UI.Presentations.RelayCommand;

namespace ReiBoot.ViewModels
{
    /// <summary>
    /// View model whose commands and event handlers all read the same
    /// DeviceManager.Instance.CurrentDevice. Each command sends its SendMessageToGA messages first
    /// and then decides whether to act.
    /// </summary>
    class MainVM : ViewModelBase
    {
        /// <summary>
        /// Stays empty until UpdateConnectDeviceTitle runs while a device is connected. With no
        /// device that method returns early, so the last title set is kept.
        /// </summary>
        protected string _connectDeviceTitle = string.Empty;
        private DeviceState _currentDeviceState;
        private AppleDevice _deviceType;
        /// <summary>
        /// Starts Collapsed. OnExitRecoveryFinished makes it Visible, and a one-shot 8000 ms timer
        /// collapses it again in OnTimer.
        /// </summary>
        protected Visibility _tipsVisibility = Visibility.Collapsed;
        /// <summary>
        /// True from the moment EnterRecoveryMode or ExitRecoveryMode is started until the matching
        /// finish callback runs.
        /// </summary>
        protected bool _stateChangeing;
        /// <summary>
        /// One field serves both the enter and the exit flow. It is filled through the out
        /// parameter of WaittingDialog.ShowMessage and cleared by whichever finish callback closes
        /// it.
        /// </summary>
        private WaittingDialog _waittingDlg;
        /// <summary>
        /// Recreated on each device-mode change while a device is connected. It is set back to null
        /// when closed on disconnect, in the next mode change, or through the dialog view model's
        /// Close event.
        /// </summary>
        private CurrentDeviceStateDialog _checkDevuceStateDlg;
        /// <summary>
        /// Set in OnActivate from the current language name, with "en" as the fallback, and
        /// replaced in OnLanguageChanged.
        /// </summary>
        private string selectedLanguage = string.Empty;
        /// <summary>
        /// HistoryDevice creates a new dialog on every call. CloseHistoryDeviceStateDlgVM closes it
        /// when HistoryDeviceStateDlgVM raises its Close event.
        /// </summary>
        private HistoryDeviceStateDialog _historyDeviceStateDialog;

        /// <summary>
        /// The setter raises the change notification even when the value is unchanged, so every
        /// device-mode event refreshes the bindings.
        /// </summary>
        public DeviceState CurrentDeviceState
        {
            get { return _currentDeviceState; }
            set
            {
                _currentDeviceState = value;
                RaisePropertyChanged("CurrentDeviceState");
            }
        }

        /// <summary>
        /// Taken from CurrentDevice.ProductVersion through ParamesMgr.String2AppleDeviceType while
        /// a device is connected; otherwise it is AppleDevice.iPhone.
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

        public string ConnectDeviceTitle
        {
            get { return _connectDeviceTitle; }
            set
            {
                _connectDeviceTitle = value;
                RaisePropertyChanged("ConnectDeviceTitle");
            }
        }

        public Visibility TipsVisibility
        {
            get { return _tipsVisibility; }
            set
            {
                _tipsVisibility = value;
                RaisePropertyChanged("TipsVisibility");
            }
        }

        /// <summary>
        /// Both finish callbacks reset this at their start, before they queue any UI work.
        /// </summary>
        public bool StateChangeing
        {
            get { return _stateChangeing; }
            set
            {
                _stateChangeing = value;
                RaisePropertyChanged("StateChangeing");
            }
        }

        public string SelectedLanguage
        {
            get { return selectedLanguage; }
            set
            {
                selectedLanguage = value;
                RaisePropertyChanged("SelectedLanguage");
            }
        }

        /// <summary>
        /// Filled once in OnActivate from FunctionConfigMgr.Instance.MainLeftFunctions. The Count
        /// == 0 guard stops a second activation from adding the items twice.
        /// </summary>
        private ObservableCollection<FunctionData> _mainLeftFunctionDataObsCol = new ObservableCollection<FunctionData>();

        public ObservableCollection<FunctionData> MainLeftFunctionDataObsCol
        {
            get
            {
                return _mainLeftFunctionDataObsCol;
            }
            set
            {
                _mainLeftFunctionDataObsCol = value;
                RaisePropertyChanged("MainLeftFunctionDataObsCol");
            }
        }

        /// <summary>
        /// Filled the same way as the left list, from MainRightFunctions.
        /// </summary>
        private ObservableCollection<FunctionData> _mainRightFunctionDataObsCol = new ObservableCollection<FunctionData>();

        public ObservableCollection<FunctionData> MainRightFunctionDataObsCol
        {
            get
            {
                return _mainRightFunctionDataObsCol;
            }
            set
            {
                _mainRightFunctionDataObsCol = value;
                RaisePropertyChanged("MainRightFunctionDataObsCol");
            }
        }

        /// <summary>
        /// Only IndexOfInMainFunctionData reads this list. While it is empty, that method returns
        /// -1 and clicking a card sends no position message.
        /// </summary>
        private ObservableCollection<FunctionData> _mainFunctionDataObsCol = new ObservableCollection<FunctionData>();

        public ObservableCollection<FunctionData> MainFunctionDataObsCol
        {
            get
            {
                return _mainFunctionDataObsCol;
            }
            set
            {
                _mainFunctionDataObsCol = value;
                RaisePropertyChanged("MainFunctionDataObsCol");
            }
        }

        /// <summary>
        /// The expression body builds a new RelayCommand each time the property is read. The
        /// messages run first, and only then does IsCanEnterRecovery decide whether recovery mode
        /// is entered.
        /// </summary>
        public RelayCommand EnterRecoveryCommand => new RelayCommand((object p) =>
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.ClickEnterRcoveryMode,
                Label = string.Empty,
            });

            // The label is "Normal" or "DFU" for a connected device in that state, "NoDevice" with
            // no device, and an empty string for any other state, such as Recovery.
            String homestate = String.Empty;
            if (DeviceManager.CheckHasDeviceConnected())
            {
                if (DeviceManager.Instance.CurrentDevice.State == DeviceState.Normal)
                {
                    homestate = "Normal";
                }
                else if (DeviceManager.Instance.CurrentDevice.State == DeviceState.DFU)
                {
                    homestate = "DFU";
                }
            }
            else
            {
                homestate = "NoDevice";
            }
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.ClickEnterRecovery2,
                Label = homestate,
            });

            // Label1 names the clicked action and Label6 carries GAHelper.State.
            Dictionary<String, String> dic = new Dictionary<string, string>();
            dic.Add("Label1", "EnterRecovery");
            dic.Add("Label6", GAHelper.State);
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.Homeclick,
                Labels = dic
            });

            Dictionary<String, String> paramsDic = new Dictionary<string, string>();
            // CurrentDevice is read only after CheckHasDeviceConnected succeeds. Otherwise the
            // literal string "null" is sent for both the device type and the OS version.
            paramsDic.Add("Label7", DeviceManager.CheckHasDeviceConnected() ? DeviceManager.Instance.CurrentDevice?.DeviceType : "null");
            paramsDic.Add("Label5", DeviceManager.CheckHasDeviceConnected() ? DeviceManager.Instance.CurrentDevice?.OSVersion : "null");
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.ClickRecoverBegin,
                Labels = paramsDic,
            });
            // The home-time message and the first-entry upload are sent before the eligibility
            // check, so they are recorded even when entering is refused.
            GAHelper.SendHomeTimeGA("EnterRecovery");
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.BeginEnterRecoveryMode,
                Label = string.Empty,
            });
            GAHelper.UploadFirstEnterFunctionAtMain("EnterRecovery");
            // IsCanEnterRecovery may itself show the connect prompt or the trust dialog. It
            // returns true only for a connected device in Normal state that is below 14.5 or
            // trusted.
            if (IsCanEnterRecovery())
            {
                // Set before the operation starts; OnEnterRecoveryFinished sets it back to false.
                StateChangeing = true;
                // 开始进入进度
                DeviceManager.Instance.EnterRecoveryMode(OnEnterRecoveryFinished);
                // The waiting dialog's handle lands in _waittingDlg, where OnEnterRecoveryFinished
                // finds and closes it.
                WaittingDialog.ShowMessage(AppService.Component.Components.LanSer.GetString("Entering_Recovery_Mode_please_wait_"), MainAssemblyHelper.Instance.Title, out _waittingDlg, Application.Current.MainWindow, 80);
            }
        });

        /// <summary>
        /// Like the enter command, this builds a new RelayCommand on each read. An unregistered
        /// user with no trial uses left sees the features dialog and can continue only by
        /// registering there. After that check, a device in Recovery starts the exit; any other
        /// case ends at the connect-device prompt.
        /// </summary>
        public RelayCommand ExitRecoveryCommand => new RelayCommand((object p) =>
                                                                         {
                                                                             GAHelper.UploadFirstEnterFunctionAtMain("ExitRecovery");

                                                                             Dictionary<String, String> exitdic = new Dictionary<string, string>();
                                                                             exitdic.Add("Label1", "ExitRecovery");
                                                                             exitdic.Add("Label6", GAHelper.State);
                                                                             GA.GetInstance().SendMessageToGA(new GAMessageEx
                                                                             {
                                                                                 EnumAction = GAAction.Homeclick,
                                                                                 Labels = exitdic
                                                                             });

                                                                             // Label0 carries the same fixed
                                                                             // "Home_ClickRecoverExit" value that
                                                                             // OnExitRecoveryFinished sends with its result
                                                                             // message.
                                                                             Dictionary<String, String> paramsDic = new Dictionary<string, string>();
                                                                             paramsDic.Add("Label0", "Home_ClickRecoverExit");
                                                                             paramsDic.Add("Label7", DeviceManager.CheckHasDeviceConnected() ? DeviceManager.Instance.CurrentDevice?.DeviceType : "null");
                                                                             paramsDic.Add("Label5", DeviceManager.CheckHasDeviceConnected() ? DeviceManager.Instance.CurrentDevice?.OSVersion : "null");
                                                                             GA.GetInstance().SendMessageToGA(new GAMessageEx
                                                                             {
                                                                                 EnumAction = GAAction.ClickRecoverExit,
                                                                                 Labels = paramsDic
                                                                             });

                                                                             // The trial-count gate applies only when the device
                                                                             // is in Recovery. Other states skip it and reach the
                                                                             // connect prompt further down.
                                                                             if (DeviceManager.Instance.CurrentDevice.State == DeviceState.Recovery)
                                                                             {
                                                                                 var isOk = true;
                                                                                 // Example: an unregistered user whose
                                                                                 // SurplusTryCount for ExitRecovery is 0 reaches the
                                                                                 // features dialog. OnExitRecoveryFinished increases
                                                                                 // the use count after each successful exit, which
                                                                                 // lowers this remaining count.
                                                                                 if (!NewRegisterBuyHelper.IsRegisted && limitHelper.Instance.SurplusTryCount(LimitFunction.ExitRecovery) <= 0)
                                                                                 {
                                                                                     GA.GetInstance().SendMessageToGA(new GAMessageEx
                                                                                     {
                                                                                         EnumAction = GAAction.ExitRecoveryModeRegisterPrompt,
                                                                                         Label = "HomePrompt",
                                                                                     });
                                                                                     var featureVm = Application.Current.MainWindow.DataContext;
                                                                                     // CurFunctionType is EnterExitRecovery only while
                                                                                     // FeaturesDialog is open, and is set back to
                                                                                     // MainWindows once it returns.
                                                                                     ProductFunctionHelper.CurFunctionType = ProductFunction.EnterExitRecovery;
                                                                                     FeaturesDlgVM fn = new FeaturesDlgVM();
                                                                                     GAHelper.SendFeaturesGA();
                                                                                     DialogManager.ShowDialog<FeaturesDialog>(fn, false);
                                                                                     ProductFunctionHelper.CurFunctionType = ProductFunction.MainWindows;
                                                                                     // Registration is checked again after the dialog
                                                                                     // closes, so a user who registers from the dialog
                                                                                     // goes on to the exit.
                                                                                     if (!NewRegisterBuyHelper.IsRegisted)
                                                                                     {
                                                                                         isOk = false;
                                                                                     }
                                                                                 }

                                                                                 // Returns before ClickExitRecoveryMode and
                                                                                 // everything after it is sent.
                                                                                 if (!isOk)
                                                                                 {
                                                                                     return;
                                                                                 }
                                                                             }
                                                                             GA.GetInstance().SendMessageToGA(new GAMessageEx
                                                                             {
                                                                                 EnumAction = GAAction.ClickExitRecoveryMode,
                                                                                 Label = string.Empty,
                                                                             });
                                                                             GAHelper.SendHomeTimeGA("ExitRecovery");

                                                                             // The label is "Recovery" or "DFU" for a connected
                                                                             // device in that state, "NoDevice" with no device,
                                                                             // and empty for Normal or any other state.
                                                                             String state = String.Empty;
                                                                             if (DeviceManager.CheckHasDeviceConnected())
                                                                             {
                                                                                 if (DeviceManager.Instance.CurrentDevice.State == DeviceState.Recovery)
                                                                                 {
                                                                                     state = "Recovery";
                                                                                 }
                                                                                 else if (DeviceManager.Instance.CurrentDevice.State == DeviceState.DFU)
                                                                                 {
                                                                                     state = "DFU";
                                                                                 }
                                                                             }
                                                                             else
                                                                             {
                                                                                 state = "NoDevice";
                                                                             }
                                                                             GA.GetInstance().SendMessageToGA(new GAMessageEx
                                                                             {
                                                                                 EnumAction = GAAction.ClickExitRecovery2,
                                                                                 Label = state,
                                                                             });

                                                                             // Only Recovery starts the exit. A device in DFU, in
                                                                             // Normal, or absent falls through to the
                                                                             // connect-device prompt.
                                                                             if (DeviceManager.Instance.CurrentDevice.State == DeviceState.Recovery)
                                                                             {
                                                                                 GA.GetInstance().SendMessageToGA(new GAMessageEx
                                                                                 {
                                                                                     EnumAction = GAAction.BeginExitRecovery,
                                                                                     Label = string.Empty,
                                                                                 });
                                                                                 StateChangeing = true;
                                                                                 // 开始退出循环进度
                                                                                 bool isFactory = true;
                                                                                 // OnExitRecoveryFinished is passed as the finish
                                                                                 // callback, and isFactory is always true here.
                                                                                 DeviceManager.Instance.ExitRecoveryMode(OnExitRecoveryFinished, isFactory);
                                                                                 WaittingDialog.ShowMessage(AppService.Component.Components.LanSer.GetString("Exiting_Recovery_Mode_please_wait_"), MainAssemblyHelper.Instance.Title, out _waittingDlg, Application.Current.MainWindow, 30);
                                                                                 // Returning here keeps the connect prompt below from
                                                                                 // appearing while the exit is running.
                                                                                 return;
                                                                             }
                                                                             GA.GetInstance().SendMessageToGA(new GAMessageEx
                                                                             {
                                                                                 EnumAction = GAAction.ExitConnectDeviceTips,
                                                                                 Label = string.Empty,
                                                                             });
                                                                             CustomMessageDlgVM viewModel = new CustomMessageDlgVM();
                                                                             viewModel.ResourceKey = "dt_cannot_detect_device";
                                                                             // This prompt uses the string key ending in "via1",
                                                                             // while IsCanEnterRecovery uses the key ending in
                                                                             // "via". Both set the same ResourceKey on the view
                                                                             // model.
                                                                             CustomMessageDialog.ShowMessage<CustomMessageDialog2>(AppService.Component.Components.LanSer.GetString("Please_firstly_connect_your_device_to_computer_via1"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, viewModel, Application.Current.MainWindow);
                                                                         });

        public RelayCommand HistoryDeviceCommand => new RelayCommand((object p) =>
                                                                          {
                                                                              HistoryDevice();
                                                                          });

        /// <summary>
        /// OnCustomsFunctionCommnad acts only when the parameter is a boxed FunctionModel; any
        /// other parameter is ignored.
        /// </summary>
        public DelegateCommand<object> CustomsFunctionCommnad => new DelegateCommand<object>(OnCustomsFunctionCommnad);

        /// <summary>
        /// The state and type are set before UpdateConnectDeviceTitle runs, and the card lists are
        /// filled last. Calling this again without OnDeactivate adds a second copy of each event
        /// handler.
        /// </summary>
        public override void OnActivate()
        {
            LogHelper.WriteLog("MainVM OnActivate");

            // OnDeactivate removes this handler with a new delegate. C# delegate removal matches
            // on target and method, so that removes the one added here.
            DeviceManager.Instance.DeviceModePropertyChanged += new ModeChangeEventHandler(Instance_DeviceModePropertyChanged);
            DeviceStateRecoderFor4013Helper.Instance.Init();
            Components.LanSer.LanguageChangedEvent += OnLanguageChanged;
            // Close is reached through the type name, so these are static events. They hold a
            // reference to this view model until OnDeactivate removes the handlers.
            CurrentDeviceStateDlgVM.Close += new EventHandler(CloseCurrentDeviceStateDlgVM);
            HistoryDeviceStateDlgVM.Close += new EventHandler(CloseHistoryDeviceStateDlgVM);
            CurrentDeviceState = DeviceManager.Instance.CurrentDevice.State;
            if (DeviceManager.CheckHasDeviceConnected())
            {
                // Derives the type from ProductVersion only when a device is connected; otherwise
                // the iPhone default applies.
                DeviceType = ParamesMgr.String2AppleDeviceType(DeviceManager.Instance.CurrentDevice.ProductVersion);
            }
            else
            {
                DeviceType = AppleDevice.iPhone;
            }
            ProductFunctionHelper.CurFunctionType = ProductFunction.MainWindows;

            UpdateConnectDeviceTitle();
            DiscountHelper.Instance.Init();
            // Falls back to "en" when either CurrentInfo or its Name is null.
            SelectedLanguage = Components.LanSer.CurrentInfo?.Name ?? "en";

            TSResourceResetHelper.SetFontFamily(Application.Current.MainWindow.FontFamily);

            // A null MainLeftFunctions leaves the list untouched, and a non-empty list is never
            // refilled, so configuration changes after the first activation are not picked up
            // here.
            if (FunctionConfigMgr.Instance.MainLeftFunctions != null && (MainLeftFunctionDataObsCol.Count == 0))
            {
                FunctionConfigMgr.Instance.MainLeftFunctions.ForEach(o => MainLeftFunctionDataObsCol.Add(o));
            }

            if (FunctionConfigMgr.Instance.MainRightFunctions != null && (MainRightFunctionDataObsCol.Count == 0))
            {
                FunctionConfigMgr.Instance.MainRightFunctions.ForEach(o => MainRightFunctionDataObsCol.Add(o));
            }
        }

        /// <summary>
        /// The dialog is closed and its reference dropped only while it is visible. A hidden
        /// instance keeps its reference.
        /// </summary>
        private void CloseHistoryDeviceStateDlgVM(object sender, EventArgs e)
        {
            if (null != _historyDeviceStateDialog && _historyDeviceStateDialog.IsVisible)
            {
                _historyDeviceStateDialog.Close();
                _historyDeviceStateDialog = null;
            }
        }

        /// <summary>
        /// Follows the same rule as the history dialog: it closes and clears the reference only
        /// while the dialog is visible.
        /// </summary>
        private void CloseCurrentDeviceStateDlgVM(object sender, EventArgs e)
        {
            if (null != _checkDevuceStateDlg && _checkDevuceStateDlg.IsVisible)
            {
                _checkDevuceStateDlg.Close();
                _checkDevuceStateDlg = null;
            }
        }

        /// <summary>
        /// Removes only the handlers that OnActivate added. Any open dialog, waiting dialog or
        /// running timer is left as it is.
        /// </summary>
        public override void OnDeactivate()
        {
            DeviceManager.Instance.DeviceModePropertyChanged -= new ModeChangeEventHandler(Instance_DeviceModePropertyChanged);
            Components.LanSer.LanguageChangedEvent -= OnLanguageChanged;
            CurrentDeviceStateDlgVM.Close -= new EventHandler(CloseCurrentDeviceStateDlgVM);
            HistoryDeviceStateDlgVM.Close -= new EventHandler(CloseHistoryDeviceStateDlgVM);
        }

        #region 委托事件

        /// <summary>
        /// Reached on each device-mode change. It updates the state and type at once and queues the
        /// dialog changes on the UI dispatcher.
        /// </summary>
        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            CurrentDeviceState = DeviceManager.Instance.CurrentDevice.State;
            if (DeviceManager.CheckHasDeviceConnected())
            {
                DeviceType = ParamesMgr.String2AppleDeviceType(DeviceManager.Instance.CurrentDevice.ProductVersion);
                // Each check of the device shows its state in the current-state dialog, which
                // stores it in the history, unless another window is open.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // The previous dialog is closed before a new one is made, so at most one
                    // current-state dialog is kept in the field.
                    _checkDevuceStateDlg?.Close();
                    _checkDevuceStateDlg = null;
                    // The window check runs inside the queued action, so it sees the windows that
                    // are open when the action runs, not when the event was raised.
                    if (!IsHaveOtherModernWindow())
                    {
                        _checkDevuceStateDlg = new CurrentDeviceStateDialog { Owner = Application.Current.MainWindow, ShowInTaskbar = false };
                        _checkDevuceStateDlg.Show();
                    }
                }));
            }
            else
            {
                DeviceType = AppleDevice.iPhone;
                // On disconnect the type falls back to iPhone, and the queued action closes any
                // open current-state dialog.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    if (_checkDevuceStateDlg != null)
                    {
                        _checkDevuceStateDlg.Close();
                        _checkDevuceStateDlg = null;
                    }
                }));
            }
            // Runs straight away, without waiting for the queued dialog actions. With no device
            // connected it returns early and keeps the old title.
            UpdateConnectDeviceTitle();
        }

        /// <summary>
        /// The title is formatted again from the new language's strings, and the language name
        /// comes from args.NewValue.
        /// </summary>
        protected void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
        {
            UpdateConnectDeviceTitle();
            SelectedLanguage = args.NewValue.Name;
        }
        #endregion

        /// <summary>
        /// The finish callback given to EnterRecoveryMode. success chooses both the result message
        /// and the dialog text.
        /// </summary>
        protected void OnEnterRecoveryFinished(bool success)
        {
            StateChangeing = false;
            // The waiting dialog is closed and the result dialog shown inside the UI-thread
            // action, so those window calls happen on the UI thread.
            Execute.UIThreadBeginInvoke(new Action(() =>
                                                        {
                                                            if (_waittingDlg != null && _waittingDlg.IsVisible)
                                                            {
                                                                _waittingDlg.Close();
                                                                _waittingDlg = null;
                                                            }

                                                            Dictionary<String, String> paramsDic = new Dictionary<string, string>();
                                                            // Unlike the commands, this does not check the
                                                            // connection first. With no current device, the
                                                            // null-conditional reads put null values into the
                                                            // labels.
                                                            paramsDic.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
                                                            paramsDic.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
                                                            if (success)
                                                            {
                                                                GA.GetInstance().SendMessageToGA(new GAMessageEx
                                                                {
                                                                    EnumAction = GAAction.RecoverBeginSucceed,
                                                                    Labels = paramsDic
                                                                });

                                                                CustomMessageDialog.ShowMessage<OkMessageDialog>(
                                                                    AppService.Component.Components.LanSer.GetString("Enter_Recovery_Mode_successfully_"), MainAssemblyHelper.Instance.Title, MessageBoxImage.None, Application.Current.MainWindow);
                                                            }
                                                            else
                                                            {
                                                                GA.GetInstance().SendMessageToGA(new GAMessageEx
                                                                {
                                                                    EnumAction = GAAction.RecoverBeginFail,
                                                                    Labels = paramsDic
                                                                });
                                                                CustomMessageDialog.ShowMessage<OkMessageDialog>(
                                                                    AppService.Component.Components.LanSer.GetString("Enter_Recovery_Mode_failed_"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, Application.Current.MainWindow);
                                                            }
                                                        }
                                                        ));
            // EnterRecoverySuccess001 is sent from the callback itself, outside the queued UI
            // action.
            if (success)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.EnterRecoverySuccess001,
                    Label = string.Empty
                });
            }
        }

        /// <summary>
        /// The finish callback given to ExitRecoveryMode. It reports the result, counts a
        /// successful use, and offers repair on failure.
        /// </summary>
        protected void OnExitRecoveryFinished(bool success)
        {
            StateChangeing = false;
            Execute.UIThreadBeginInvoke(() =>
            {
                if (_waittingDlg != null && _waittingDlg.IsVisible)
                {
                    _waittingDlg.Close();
                    _waittingDlg = null;
                }
                if (success)
                {
                    Dictionary<String, String> paramsDic = new Dictionary<string, string>();
                    paramsDic.Add("Label0", "Home_ClickRecoverExit");
                    paramsDic.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
                    paramsDic.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.RecoverExitSucceed,
                        Labels = paramsDic
                    });

                    // Each success increases the ExitRecovery use count that the exit command
                    // reads through SurplusTryCount.
                    limitHelper.Instance.IncreaseUseCount(LimitFunction.ExitRecovery);

                    // result starts as Yes. A registered user sees the OK dialog, and its answer
                    // does nothing more because the user is registered. An unregistered user sees
                    // no dialog, so Yes holds and the shop cart link opens.
                    var result = MessageBoxResult.Yes;
                    if (NewRegisterBuyHelper.IsRegisted)
                    {
                        result = CustomMessageDialog.ShowMessage<OkMessageDialog>(string.Format(AppService.Component.Components.LanSer.GetString("Exited_Recovery_Mode_successfully_Your_device_is_b"), MainAssemblyHelper.Instance.Title), MainAssemblyHelper.Instance.Title, MessageBoxImage.None, Application.Current.MainWindow);
                    }

                    if (MessageBoxResult.Yes == result)
                    {
                        if (!NewRegisterBuyHelper.IsRegisted)
                        {
                            TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.Page_Shop_Cart_buyer, string.Empty);
                        }
                    }
                }
                else
                {
                    Dictionary<String, String> paramsDic = new Dictionary<string, string>();
                    paramsDic.Add("Label0", "Home_ClickRecoverExit");
                    paramsDic.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
                    paramsDic.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.RecoverExitFail,
                        Labels = paramsDic
                    });

                    // On failure, answering Yes in StartRepairMessageDialog sets RepairSystem. A
                    // registered user then goes to SelectFixModeView, and an unregistered one to
                    // FixMainView.
                    if (CustomMessageDialog.ShowMessage<StartRepairMessageDialog>(string.Format(AppService.Component.Components.LanSer.GetString("Exited_Recovery_Mode_failed_Please_try_to_repair_y")), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, Application.Current.MainWindow) == MessageBoxResult.Yes)
                    {
                        //这里提示到Fix It，并且直接打开Fix It功能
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

                // Runs after either outcome. Each completion creates its own Timer with AutoReset
                // false, so OnTimer fires once per timer, 8000 ms later.
                TipsVisibility = Visibility.Visible;
                Timer timer = new Timer(8000)
                {
                    AutoReset = false
                };
                timer.Elapsed += OnTimer;
                timer.Start();
            });

            if (success)
            {

                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.ExitRecoverySuccess002,
                    Label = string.Empty
                });
            }
        }

        /// <summary>
        /// Raised by the Timer created in OnExitRecoveryFinished. It only collapses the tips; the
        /// timer is not disposed here.
        /// </summary>
        protected void OnTimer(object sender, ElapsedEventArgs e)
        {
            TipsVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns true when any CustomMessageDialog or ModernWindow other than the ones named
        /// CurrentDeviceStateDlg and ReibootMainWindow is active or visible. The loop does not stop
        /// at the first match, but the result is the same. Instance_DeviceModePropertyChanged uses
        /// it to hold back the state dialog.
        /// </summary>
        public bool IsHaveOtherModernWindow()
        {
            //Gold账户弹窗或者内购弹窗
            bool hasOtherWindow = false;
            foreach (Window item in System.Windows.Application.Current.Windows)
            {
                if ((item is CustomMessageDialog || item is TS.UI.Controls.ModernWindow))
                {
                    if (item.Name != "CurrentDeviceStateDlg" && item.Name != "ReibootMainWindow")  //包含状态页
                    {
                        if (item.IsActive || item.Visibility == Visibility.Visible)
                        {
                            hasOtherWindow = true;
                        }
                    }
                }
            }
            return hasOtherWindow;
        }

        private void OnCustomsFunctionCommnad(object obj)
        {
            // FunctionModel is read through .Value, so it is a value type held as nullable. It
            // stays null when obj is of any other type.
            FunctionModel? itemFunctionModel = null;
            if (obj is FunctionModel)
            {
                itemFunctionModel = (FunctionModel)obj;
                // 记录点击的卡片
                Task.Run(() => {
                    int index = IndexOfInMainFunctionData(itemFunctionModel.Value);
                    // Only the first two positions are tracked: index 0 maps to HomeBlankBtn1 and
                    // 1 to HomeBlankBtn2. With index -1 or 2 and above, no messages are sent.
                    if (index >= 0 && index <= 1)
                    {
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = (index % 2) == 0 ? GAAction.HomeBlankBtn1 : GAAction.HomeBlankBtn2,
                            Label = itemFunctionModel.Value.ToString(),
                        });
                        GAHelper.SendHomeTimeGA(itemFunctionModel.Value.ToString());
                    }

                });
                FunctionsHelper.EnterFunction(itemFunctionModel.Value);
            }
        }

        /// <summary>
        /// The DFU and Recovery texts are formatted with the device type only. The default text
        /// also gets the device name. With no device the method returns without changing the title.
        /// </summary>
        protected void UpdateConnectDeviceTitle()
        {
            if (!DeviceManager.CheckHasDeviceConnected())
            {
                return;
            }

            string type = DeviceManager.Instance.CurrentDevice.DeviceType;
            DeviceState deviceState = DeviceManager.Instance.CurrentDevice.State;
            switch (deviceState)
            {
                case DeviceState.DFU:
                    {
                        string text = AppService.Component.Components.LanSer.GetString("XXX_is_in_DFU_Mode_2");
                        ConnectDeviceTitle = string.Format(text, type);
                        break;
                    }
                case DeviceState.Recovery:
                    {
                        string text = AppService.Component.Components.LanSer.GetString("XXX_is_in_Recovery_Mode_");
                        ConnectDeviceTitle = string.Format(text, type);
                        break;
                    }
                default:
                    {
                        string text = AppService.Component.Components.LanSer.GetString("XXX_is_connected_");
                        var deviceName = DeviceManager.Instance.CurrentDevice.DeviceName;//设备名过长
                        // Example: a 35-character name becomes its first 30 characters plus "...",
                        // 33 in all. A name of exactly 30 characters is left as it is.
                        if (deviceName.Length > 30) deviceName = deviceName.Substring(0, 30) + "...";
                        ConnectDeviceTitle = string.Format(text, type, deviceName);
                        break;
                    }
            }
        }

        /// <summary>
        /// With no device, this navigates to ConnectDeviceView and opens no dialog. Otherwise it
        /// opens a new history dialog centered on the main window.
        /// </summary>
        private void HistoryDevice()
        {
            GAHelper.SendHomeTimeGA("Device_Chick");
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.Device_Chick,
                Label = string.Empty
            });
            if (!DeviceManager.CheckHasDeviceConnected())
            {
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml");
                return;
            }
            _historyDeviceStateDialog = new HistoryDeviceStateDialog();
            _historyDeviceStateDialog.Owner = Application.Current.MainWindow;
            _historyDeviceStateDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _historyDeviceStateDialog.Owner = Application.Current.MainWindow;
            _historyDeviceStateDialog.ShowInTaskbar = false;
            // ShowDialog blocks until the dialog closes, including closes triggered through
            // CloseHistoryDeviceStateDlgVM.
            _historyDeviceStateDialog.ShowDialog();
        }

        /// <summary>
        /// Returns false and shows the connect prompt when no device is connected or its state is
        /// not Normal. Otherwise, a version below 14.5 is enough: for example, 14.4 returns true
        /// without a trust check. From 14.5 up the device must be trusted, and if it is not, the
        /// trust dialog is shown first.
        /// </summary>
        protected bool IsCanEnterRecovery()
        {
            bool isCan = false;

            if (!DeviceManager.CheckHasDeviceConnected() || DeviceManager.Instance.CurrentDevice.State != DeviceState.Normal)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.EnterConnectDeviceTips,
                    Label = string.Empty,
                });
                CustomMessageDlgVM viewModel = new CustomMessageDlgVM();
                viewModel.ResourceKey = "dt_cannot_detect_device";
                CustomMessageDialog.ShowMessage<CustomMessageDialog2>(AppService.Component.Components.LanSer.GetString("Please_firstly_connect_your_device_to_computer_via"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, viewModel, Application.Current.MainWindow);
            }
            else
            {
                System.Version minVer = new System.Version(14, 5);
                if (DeviceManager.Instance.GetDeviceVersion() < minVer)
                {
                    isCan = true;
                }

                else if (DeviceManager.Instance.IsTrusted())
                {
                    isCan = true;
                }
                else
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.EnterTrustTip,
                        Label = string.Empty,
                    });
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.Trustpopup
                    });
                    // The trust dialog is modal, so IsTrusted is asked again only after it closes.
                    // A device trusted meanwhile then passes.
                    DialogManager.ShowDialog<TrustDialog>(false);
                    if (DeviceManager.Instance.IsTrusted())
                    {
                        isCan = true;
                    }
                }
            }

            return isCan;
        }

        /// <summary>
        /// Searches MainFunctionDataObsCol for the first item whose FunctionName equals the model
        /// and returns its position, or -1 when the list is null or has no match. Null items are
        /// skipped through the null-conditional read.
        /// </summary>
        protected int IndexOfInMainFunctionData(FunctionModel functionModel)
        {
            int result = -1;
            if (MainFunctionDataObsCol == null)
                return result;

            foreach (var item in MainFunctionDataObsCol)
            {
                if (item?.FunctionName == functionModel)
                {
                    // IndexOf searches the list again for the same item and returns the position
                    // of its first occurrence.
                    result = MainFunctionDataObsCol.IndexOf(item);
                    break;
                }
            }

            return result;
        }
    }
}
