/*
 * Runs the page that moves a connected device into or out of recovery mode. OnActivate subscribes
 * to device-mode, own-property, language and registration events, then sets PageType from the
 * current device state. OnDeactivate removes the same handlers. Every PageType change passes
 * through OnPropertyChanged, which sets the enter, exit and repair availability flags.
 * StartEnterRecovery and StartExitRecovery disable the main window's back button, switch to an
 * in-progress page type and pass a completion callback to DeviceManager. Each callback turns the
 * back button back on and shows a result dialog; on failure it also resets PageType. Static Auto
 * flags let other code ask for one action on the next activation.
 */
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using CommonRegister.Helpers;
using CommonRegister.ViewModels;
using DllWrapper.Register;
using DllWrapper.Weblog;
using ReiBoot.Controls;
using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using TS.UI.Controls;
using TS.UI.Presentations;
using TSCommon;

namespace ReiBoot.ViewModels.EnterExitRecovery
{
    class EnterExitRecoveryMainVM : ViewModelBase
    {
        /// <summary>
        /// Used here only for the language-changed subscription; the text itself comes from
        /// Components.LanSer.
        /// </summary>
        private ILanguageService _lanSer = IoC.Get<ILanguageService>();
        /// <summary>
        /// Change this through PageType. Writing the field directly skips PropertyChanged, so the
        /// button flags would not follow.
        /// </summary>
        protected EnterExitRecoveryPageType _pageTpye;

        /// <summary>
        /// Keeps its previous text whenever UpdateTitleString finds no connected device.
        /// </summary>
        protected string _deviceConnectTitle = "test";
        public string DeviceConnectTitle
        {
            get { return _deviceConnectTitle; }
            set
            {
                _deviceConnectTitle = value;
                RaisePropertyChanged(() => DeviceConnectTitle);
            }
        }

        public EnterExitRecoveryPageType PageType
        {
            get { return _pageTpye; }
            // Raises PropertyChanged even when the value is unchanged, which reruns the button
            // logic in OnPropertyChanged.
            set
            {
                _pageTpye = value;
                RaisePropertyChanged(() => PageType);
            }
        }

        /// <summary>
        /// Together with the exit flag, written only by OnPropertyChanged according to PageType.
        /// </summary>
        protected bool _enterRecoveryBtnEnable;
        public bool EnterRecoveryBtnEnable
        {
            get { return _enterRecoveryBtnEnable; }
            set
            {
                _enterRecoveryBtnEnable = value;
                RaisePropertyChanged(() => EnterRecoveryBtnEnable);
            }
        }

        protected bool _exitRecoveryBtnEnable;
        public bool ExitRecoveryBtnEnable
        {
            get { return _exitRecoveryBtnEnable; }
            set
            {
                _exitRecoveryBtnEnable = value;
                RaisePropertyChanged(() => ExitRecoveryBtnEnable);
            }
        }

        /// <summary>
        /// False only while entering or exiting is in progress.
        /// </summary>
        protected bool _systemRepairEnable;
        public bool SystemRepairEnable
        {
            get { return _systemRepairEnable; }
            set
            {
                _systemRepairEnable = value;
                RaisePropertyChanged(() => SystemRepairEnable);
            }
        }

        /// <summary>
        /// Collapsed for registered copies and visible otherwise, as set by UpdateFreeImage.
        /// </summary>
        private System.Windows.Visibility _freeFlagVisibility;
        public System.Windows.Visibility FreeFlagVisibility
        {
            get { return _freeFlagVisibility; }
            set
            {
                _freeFlagVisibility = value;
                RaisePropertyChanged(() => FreeFlagVisibility);
            }
        }

        #region Command

        /// <summary>
        /// Each read builds a new command. It sends two GA messages and then starts entering
        /// recovery.
        /// </summary>
        public RelayCommand EnterRecoveryCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.EnterRecovery001,
                        Label = string.Empty
                    });

                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.BeginEnterRecoveryMode,
                        Label = string.Empty
                    });

                    this.StartEnterRecovery();
                });
            }
        }

        /// <summary>
        /// Static, so a request made before this page is activated survives until OnActivate reads
        /// and clears it.
        /// </summary>
        public static bool AutoEnterRecovery { get; set; } = false;

        public RelayCommand ExitRecoveryCommand
        {
            get
            {
                // Sends only the first message here. The BeginExitRecovery message is sent inside
                // StartExitRecovery, after the registration gate passes.
                return new RelayCommand(p =>
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.ExitRecovery001,
                        Label = string.Empty
                    });

                    this.StartExitRecovery();
                });
            }
        }

        /// <summary>
        /// Static for the same reason as AutoEnterRecovery; OnActivate consumes it.
        /// </summary>
        public static bool AutoExitRecovery { get; set; } = false;

        public RelayCommand RepairSystemCommand
        {
            get
            {
                // CommandCanExecute blocks the command only when its parameter is a disabled
                // ContentElement.
                return new RelayCommand(
                    p =>
                    {
                        RepairSystem();
                    },
                    CommandCanExecute
                    );
            }
        }
        #endregion Command

        #region IPageAction

        public override void OnActivate()
        {
            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
            // Subscribing before UpdatePageType runs lets the first PageType assignment set the
            // button flags through OnPropertyChanged.
            PropertyChanged += OnPropertyChanged;
            _lanSer.LanguageChangedEvent += OnLanguageChanged;
            CommonUrlAction.RegisterStateChangedAction += OnRegisterStateChanged;

            UpdatePageType(DeviceManager.Instance.CurrentDevice.State);
            UpdateTitleString();
            UpdateFreeImage();

            GAHelper.UploadDeviceStateAtEnterExitMode();

            // Each flag is cleared before its command runs, so a request fires once. If both are
            // set, enter wins and the exit flag stays set for a later activation.
            if (AutoEnterRecovery)
            {
                AutoEnterRecovery = false;
                this.EnterRecoveryCommand.Execute(null);
            }
            else if (AutoExitRecovery)
            {
                AutoExitRecovery = false;
                this.ExitRecoveryCommand.Execute(null);
            }
        }

        /// <summary>
        /// Removes the same four handlers. A deactivated page would otherwise keep reacting to
        /// device, language and registration events.
        /// </summary>
        public override void OnDeactivate()
        {
            CommonUrlAction.RegisterStateChangedAction -= OnRegisterStateChanged;
            _lanSer.LanguageChangedEvent -= OnLanguageChanged;
            PropertyChanged -= OnPropertyChanged;
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
        }

        /// <summary>
        /// Device mode changes refresh the page type and title but not the free flag.
        /// </summary>
        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            UpdatePageType(e.State);
            UpdateTitleString();
        }

        #endregion IPageAction

        #region Privatefields

        protected void OnPropertyChanged(object obj, PropertyChangedEventArgs args)
        {
            if (null == args)
            {
                return;
            }
            // Only PageType changes matter here. For example, RecoveryConnect gives enter off,
            // exit on and repair on, while DFUConnect gives both recovery buttons off and repair
            // on.
            if (args.PropertyName.Equals("PageType"))
            {
                switch (this.PageType)
                {
                    case EnterExitRecoveryPageType.NoConnect:
                    case EnterExitRecoveryPageType.DFUConnect:
                    case EnterExitRecoveryPageType.EnteringRecovery:
                    case EnterExitRecoveryPageType.ExitingRecovery:
                        {
                            EnterRecoveryBtnEnable = false;
                            ExitRecoveryBtnEnable = false;
                            break;
                        }
                    case EnterExitRecoveryPageType.NormalConnect:
                        {
                            EnterRecoveryBtnEnable = true;
                            ExitRecoveryBtnEnable = false;
                            break;
                        }
                    case EnterExitRecoveryPageType.RecoveryConnect:
                        {
                            EnterRecoveryBtnEnable = false;
                            ExitRecoveryBtnEnable = true;
                            break;
                        }
                }
                // Repair stays available in every state except the two in-progress ones, including
                // NoConnect.
                switch (this.PageType)
                {
                    case EnterExitRecoveryPageType.EnteringRecovery:
                    case EnterExitRecoveryPageType.ExitingRecovery:
                        {
                            SystemRepairEnable = false;
                            break;
                        }
                    default:
                        {
                            SystemRepairEnable = true;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// The dialog and back button work is posted to the main window's dispatcher, so this
        /// callback may arrive on any thread. BeginInvoke does not wait, so the success event below
        /// is sent before the dialog is closed. On success PageType is not changed here; it leaves
        /// EnteringRecovery when a device mode change reaches UpdatePageType. On failure it is set
        /// again from the current device state.
        /// </summary>
        protected void OnEnterRecoveryFinished(bool success)
        {
            Application.Current.MainWindow.Dispatcher.BeginInvoke(new Action(delegate
            {
                MainWindowVM mainWindow = Application.Current.MainWindow.DataContext as MainWindowVM;
                if (null != mainWindow)
                {
                    mainWindow.BackBtnEnable = true;
                }

                if (success)
                {
                    CustomMessageDialog.ShowMessage<OkMessageDialog>(Components.LanSer.GetString("Enter_Recovery_Mode_successfully_"), 
                       MainAssemblyHelper.Instance.Title,
                        System.Windows.MessageBoxImage.None, Application.Current.MainWindow);
                    
                }
                else
                {
                    UpdatePageType(DeviceManager.Instance.CurrentDevice.State);
                    CustomMessageDialog.ShowMessage<OkMessageDialog>(Components.LanSer.GetString("Enter_Recovery_Mode_failed_"), 
                       MainAssemblyHelper.Instance.Title,
                        System.Windows.MessageBoxImage.Asterisk, Application.Current.MainWindow);
                }
               
            }));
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
        /// Rebuilds the title from the strings of the new language.
        /// </summary>
        protected void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
        {
            UpdateTitleString();
        }

        /// <summary>
        /// Both arguments are ignored; the registration state is read again inside UpdateFreeImage.
        /// </summary>
        protected void OnRegisterStateChanged(RegisterResult result, RegisterInfoModel info)
        {
            UpdateFreeImage();
        }

        /// <summary>
        /// Works like OnEnterRecoveryFinished. The dialog work is posted without waiting, so the
        /// success GA message below can be sent before the dialog appears. On success PageType is
        /// left as ExitingRecovery until a device mode event changes it.
        /// </summary>
        protected void OnExitRecoveryFinished(bool success)
        {
            Application.Current.MainWindow.Dispatcher.BeginInvoke(new Action(delegate
            {
                MainWindowVM mainWindow = Application.Current.MainWindow.DataContext as MainWindowVM;
                if (null != mainWindow)
                {
                    mainWindow.BackBtnEnable = true;
                }

                if (success)
                {
                    // Counted only after a successful exit; the failure branch never reaches this
                    // call.
                    limitHelper.Instance.IncreaseUseCount(LimitFunction.ExitRecovery);
                    // The <<productName>> marker in the localized text is replaced with the
                    // application title.
                    TS.UI.Controls.MessageBoxResult msgResult = CustomMessageDialog.ShowMessage<ShareCancelDialog>(Components.LanSer.GetString("Exited_Recovery_Mode_successfully_Your_device_is_b")
                            .Replace("<<productName>>", MainAssemblyHelper.Instance.Title),
                        MainAssemblyHelper.Instance.Title);
                    // Choosing Yes in the share dialog opens the Facebook share link.
                    if (msgResult == TS.UI.Controls.MessageBoxResult.Yes)
                    {
                        (new CommonApp()).JumpLink(ProductLinkType.Facebook, "FacebookShareReiboot");
                    }

                }
                else
                {
                    // Puts the page back to the device's actual state so the buttons become usable
                    // again.
                    UpdatePageType(DeviceManager.Instance.CurrentDevice.State);
                    CustomMessageDialog.ShowMessage<OkMessageDialog>(Components.LanSer.GetString("Exited_Recovery_Mode_failed_Please_try_to_repair_y")
                            .Replace("<<productName>>", MainAssemblyHelper.Instance.Title),
                        MainAssemblyHelper.Instance.Title, System.Windows.MessageBoxImage.Asterisk);
                }
               

            }));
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
        /// The back button is switched off on the UI thread. Setting EnteringRecovery before the
        /// device call turns off both recovery buttons and repair, so the action cannot be started
        /// again while it runs.
        /// </summary>
        protected void StartEnterRecovery()
        {
            Execute.OnUIThread(delegate
            {
                MainWindowVM mainWindow = Application.Current.MainWindow.DataContext as MainWindowVM;
                if (null != mainWindow)
                {
                    mainWindow.BackBtnEnable = false;
                }
            });

            PageType = EnterExitRecoveryPageType.EnteringRecovery;
            // DeviceManager reports the outcome through OnEnterRecoveryFinished with a success
            // flag.
            DeviceManager.Instance.EnterRecoveryMode(new Action<bool>(OnEnterRecoveryFinished));
        }

        protected void StartExitRecovery()
        {
            bool bContinue = true;
            // Registered copies skip the try count because && short-circuits. An unregistered copy
            // with no tries left sees FeaturesDialog. After the dialog returns, registration is
            // checked again, and the method continues only if the copy is now registered;
            // otherwise it returns with PageType unchanged.
            if (!DllWrapper.Weblog.CurrentAssemblyWrapper.Instance().IsRegsitered() && limitHelper.Instance.SurplusTryCount(LimitFunction.ExitRecovery) <= 0)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.ExitRecoveryModeRegisterPrompt,
                    Label = "ChildPrompt"
                });
                DialogManager.ShowDialog<FeaturesDialog>();
                if (!DllWrapper.Weblog.CurrentAssemblyWrapper.Instance().IsRegsitered())
                {
                    bContinue = false;
                }
            }

            if (!bContinue)
            {
                return;
            }

            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.BeginExitRecovery,
                Label = string.Empty
            });

            // Same ordering as StartEnterRecovery: the back button goes off, then ExitingRecovery
            // disables the action buttons before the device call starts.
            Execute.OnUIThread(delegate
            {
                MainWindowVM mainWindow = Application.Current.MainWindow.DataContext as MainWindowVM;
                if (null != mainWindow)
                {
                    mainWindow.BackBtnEnable = false;
                }
            });

            PageType = EnterExitRecoveryPageType.ExitingRecovery;
            DeviceManager.Instance.ExitRecoveryMode(new Action<bool>(OnExitRecoveryFinished));
        }

        /// <summary>
        /// Returns true for a null parameter and for anything that is not a ContentElement.
        /// </summary>
        protected bool CommandCanExecute(object obj)
        {
            bool can = true;

            var ce = obj as System.Windows.ContentElement;
            if (null != ce && !ce.IsEnabled)
            {
                can = false;
            }

            return can;
        }

        protected void RepairSystem()
        {
            // Goes back to MainView first, then forward to the repair page chosen below.
            AppService.VVM.NavigationHelper.BrowseBack("/ReiBoot;component/View/MainView.xaml", View.NavigationFrame);

            // change the flag in mainwindow
            MainWindowVM mainWindow = Application.Current.MainWindow.DataContext as MainWindowVM;
            if (null != mainWindow)
            {
                ProductFunctionHelper.CurFunctionType = ProductFunction.RepairSystem;
            }

            // Registered copies go straight to mode selection; others go to FixMainView.
            if (DllWrapper.Weblog.CurrentAssemblyWrapper.Instance().IsRegsitered())
            {
                AppService.VVM.NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml", View.NavigationFrame);
            }
            else
            {
                AppService.VVM.NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/FixMainView.xaml", View.NavigationFrame);
            }
        }

        /// <summary>
        /// Maps four device states to page types, and any other state leaves PageType unchanged.
        /// This method never sets the in-progress types, so those end only through a device mode
        /// event or a failure callback.
        /// </summary>
        protected void UpdatePageType(DeviceState state)
        {
            switch (state)
            {
                case DeviceState.Disconnected:
                    {
                        PageType = EnterExitRecoveryPageType.NoConnect;
                        break;
                    }
                case DeviceState.Normal:
                    {
                        PageType = EnterExitRecoveryPageType.NormalConnect;
                        break;
                    }
                case DeviceState.DFU:
                    {
                        PageType = EnterExitRecoveryPageType.DFUConnect;
                        break;
                    }
                case DeviceState.Recovery:
                    {
                        PageType = EnterExitRecoveryPageType.RecoveryConnect;
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns without changes when no device is connected. Otherwise it picks a localized
        /// format by state, with recovery, DFU, or connected for anything else. The format's {0}
        /// placeholder receives the device's DeviceType.
        /// </summary>
        protected void UpdateTitleString()
        {
            if (!DeviceManager.CheckHasDeviceConnected())
            {
                return;
            }

            DeviceState state = DeviceManager.Instance.CurrentDevice.State;

            string format = string.Empty;
            if (state == DeviceState.Recovery)
            {
                format = Components.LanSer.GetString("XXX_is_in_Recovery_Mode_1_Click_to_exit_Recovery_M");
            }
            else if (state == DeviceState.DFU)
            {
                format = Components.LanSer.GetString("XXX_is_in_DFU_Mode_");
            }
            else
            {
                format = Components.LanSer.GetString("XXX_is_connected_1_Click_to_enter_Recovery_Mode");
            }

            // An empty lookup result keeps the previous title instead of clearing it.
            if (!string.IsNullOrEmpty(format))
            {
                this.DeviceConnectTitle =
                    string.Format(format, DeviceManager.Instance.CurrentDevice.DeviceType);
            }
        }

        /// <summary>
        /// Reads registration directly each time, so it can be called from both OnActivate and the
        /// registration-changed handler.
        /// </summary>
        protected void UpdateFreeImage()
        {
            if (DllWrapper.Weblog.CurrentAssemblyWrapper.Instance().IsRegsitered())
            {
                FreeFlagVisibility = Visibility.Collapsed;
            }
            else
            {
                FreeFlagVisibility = Visibility.Visible;
            }
        }
        #endregion Privatefields
    }
}
