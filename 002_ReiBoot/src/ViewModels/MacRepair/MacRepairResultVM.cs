/*
 * Presents the outcome of a Mac repair, reset, upgrade or downgrade and offers the follow-up
 * actions. OnActivate subscribes to this view model's own PropertyChanged and to app-wide language
 * changes. It then loads success and the error code from RepairResultMgr and sets FailType from
 * the deep-repair flag. Because the setter always raises PropertyChanged, that assignment sends
 * the failure analytics event through OnPropertyChanged. OnActivate also decides whether to show
 * the T2 guide, builds the localized title and starts a driver reinstall in the background.
 * OnDeactivate detaches the handlers again. The commands set parameters and navigate back to the
 * main, reset or fix-mode pages.
 */
using AppService.Component;
using AppService.VVM;
using iTunesRepairCommon.Helpers;
using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.MacRepair
{
    internal class MacRepairResultVM : ViewModelBase, Interface.INavigationBack
    {
        protected bool _repairSuccess = true;

        protected bool _isShowT2MacGuide;

        protected int _repairErrorCode;

        /// <summary>
        /// Set from the deep-repair flag alone in OnActivate, so only StandarUnknow or DeepUnknow
        /// is assigned here.
        /// </summary>
        protected RepairFailType _failType;

        protected string _resultTitle = string.Empty;

        protected bool _deviceIsRecovery = true;

        private ILanguageService _lanSer = AppService.Core.IoC.Get<ILanguageService>();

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
                base.RaisePropertyChanged("RepairSuccess");
            }
        }

        public bool IsShowT2MacGuide
        {
            get
            {
                return _isShowT2MacGuide;
            }
            set
            {
                _isShowT2MacGuide = value;
                base.RaisePropertyChanged("IsShowT2MacGuide");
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
                base.RaisePropertyChanged("RepairErrorCode");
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
                base.RaisePropertyChanged("FailType");
            }
        }

        public string ResultTitle
        {
            get
            {
                return _resultTitle;
            }
            set
            {
                _resultTitle = value;
                base.RaisePropertyChanged("ResultTitle");
            }
        }

        /// <summary>
        /// Reads ParamesMgr.CurParames directly and has no backing field, so the view learns of
        /// changes only when "IsDeepRepair" is raised explicitly.
        /// </summary>
        public bool IsDeepRepair
        {
            get
            {
                return ParamesMgr.CurParames.IsDeepRepair;
            }
            set
            {
                base.RaisePropertyChanged("IsDeepRepair");
            }
        }

        string Interface.INavigationBack.BackTarget
        {
            get
            {
                string result = string.Empty;
                // MacResetDevice returns to the reset page. Every other function returns to the
                // main view.
                if (ProductFunctionHelper.CurFunctionType == ProductFunction.MacResetDevice)
                {
                    result = "/ReiBoot;component/View/DeviceReset/DeviceResetMainView.xaml";
                }
                else
                {
                    result = "/ReiBoot;component/View/MainView.xaml";
                }
                return result;
            }
        }

        public bool DeviceIsRecovery
        {
            get
            {
                return _deviceIsRecovery;
            }
            set
            {
                _deviceIsRecovery = value;
                base.RaisePropertyChanged("DeviceIsRecovery");
            }
        }

        public RelayCommand DeepRepairCommand => new RelayCommand(delegate
        {
            // The flag is set before navigating, so the fix-mode page opens with deep repair
            // selected for the next attempt.
            ParamesMgr.CurParames.IsDeepRepair = true;
            NavigationHelper.BrowseBack("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml");
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.RepairFailedToPro007,
                Label = string.Empty
            });
        });

        public RelayCommand DoneCommand => new RelayCommand(delegate
        {
            NavigationHelper.BrowseBack("/ReiBoot;component/View/MainView.xaml");
        });

        public RelayCommand T2GuideDoneCommand => new RelayCommand(delegate
        {
            IsShowT2MacGuide = false;
        });

        public RelayCommand TryagainCommand => new RelayCommand(delegate
        {
            if (ProductFunctionHelper.CurFunctionType == ProductFunction.MacResetDevice)
            {
                NavigationHelper.BrowseBack("/ReiBoot;component/View/DeviceReset/DeviceResetMainView.xaml");
            }
            else
            {
                NavigationHelper.BrowseBack("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml");
            }
            // The retry event is reported only for standard repairs. A retry after a deep repair
            // sends nothing.
            if (!ParamesMgr.CurParames.IsDeepRepair)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.RepairFailedTotryagain,
                    Label = string.Empty
                });
            }
        });

        public RelayCommand ContactUSCommand => new RelayCommand(delegate
        {
            MenuCommands.MenuFeedbackCommand.Execute(null);
        });

        public RelayCommand ToDFUCommand => new RelayCommand(delegate
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.ReapirFailedToDFUGuide,
                Label = string.Empty
            });
            DialogManager.ShowDialog<DFUDialog>();
        });

        public override void OnActivate()
        {
            LogHelper.WriteLog("DowngradeResultVM OnActivate");
            // The handler must be attached before FailType is assigned below, or the failure
            // analytics event would not be sent.
            base.PropertyChanged += OnPropertyChanged;
            AppService.Component.Components.LanSer.LanguageChangedEvent += OnLanguageChanged;
            RepairSuccess = RepairResultMgr.Instance.IsSuccessed;
            RepairErrorCode = RepairResultMgr.Instance.ErrorCode;
            // Refreshes bindings to IsDeepRepair, whose value comes from ParamesMgr rather than a
            // backing field.
            base.RaisePropertyChanged("IsDeepRepair");
            if (ParamesMgr.CurParames.IsDeepRepair)
            {
                FailType = RepairFailType.DeepUnknow;
            }
            else
            {
                FailType = RepairFailType.StandarUnknow;
            }
            // The T2 guide appears only after a successful deep repair on a T2-chip model,
            // identified by ProductVersion.
            if (RepairSuccess && MacHandleHelper.CheckIsT2ChipDevice(ParamesMgr.CurParames.ProductVersion) && IsDeepRepair)
            {
                IsShowT2MacGuide = true;
            }
            else
            {
                IsShowT2MacGuide = false;
            }
            UpdateResultTitle();
            if (!RepairSuccess)
            {
                // Failure upload uses the error code from RepairResultMgr, the same value just
                // copied into RepairErrorCode.
                GAHelper.UploadRepairFailedGA(RepairResultMgr.Instance.ErrorCode);
            }
            // The driver reinstall runs on a thread-pool task and is not awaited, so activation
            // finishes without waiting for it.
            System.Threading.Tasks.Task.Factory.StartNew(delegate
            {
                iTunesFixHelper.ReInstallDriver();
            });
            base.OnActivate();
        }

        public override void OnDeactivate()
        {
            // Removing the handlers keeps each activation to one subscription and stops the
            // app-wide language event from updating this view model after the page is left.
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
            base.PropertyChanged -= OnPropertyChanged;
            AppService.Component.Components.LanSer.LanguageChangedEvent -= OnLanguageChanged;
            base.OnDeactivate();
        }

        public bool CanNavigationBack()
        {
            return true;
        }

        protected void OnPropertyChanged(object obj, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            // Only FailType changes are handled. A successful result sends no failure event.
            if (args.PropertyName.Equals("FailType"))
            {
                if (RepairSuccess)
                {
                    return;
                }

                // These defaults cover any FailType not listed below: a standard failure action
                // with an empty label.
                GAAction action = GAAction.standard_downgrade_failed;
                string label = string.Empty;
                switch (FailType)
                {
                    case RepairFailType.StandarUnknow:
                        action = GAAction.standard_downgrade_failed;
                        label = "StaDowngradeFailed";
                        break;

                    case RepairFailType.DeepUnknow:
                        action = GAAction.depth_downgrade_failed;
                        label = "DeepDowngradeFailed";
                        break;

                    case RepairFailType.Standar4013:
                        action = GAAction.standard_downgrade_failed;
                        label = "StdDowngrade4013";
                        break;

                    case RepairFailType.Deep4013:
                        action = GAAction.depth_downgrade_failed;
                        label = "AdvDowngrade4013";
                        break;

                    case RepairFailType.Standar1002:
                        action = GAAction.standard_downgrade_failed;
                        label = "1002DowngradeFailed";
                        break;

                    case RepairFailType.ServiceSignedClose:
                        action = GAAction.standard_downgrade_failed;
                        label = "server_authentication_failed";
                        break;
                }
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = action,
                    Label = label
                });
            }
        }

        /// <summary>
        /// Re-resolving the title makes the displayed text follow the newly selected language.
        /// </summary>
        protected void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
        {
            UpdateResultTitle();
        }

        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
        }

        protected void UpdateResultTitle()
        {
            string titleKey = string.Empty;
            // The key is chosen from the function and the outcome. For example, a failed
            // MacDowngrade gives "Downgrade_failed", and a successful deep RepairMac gives
            // "Deep_Repair_Completed".
            switch (ProductFunctionHelper.CurFunctionType)
            {
                case ProductFunction.RepairSystem:
                case ProductFunction.RepairMac:
                    if (IsDeepRepair)
                    {
                        titleKey = ((!RepairSuccess) ? "Deep_Repair_Failed" : "Deep_Repair_Completed");
                    }
                    else
                    {
                        titleKey = ((!RepairSuccess) ? "Standard_Repair_Failed" : "Standard_Repair_Completed");
                    }

                    break;

                case ProductFunction.ResetDevice:
                case ProductFunction.MacResetDevice:
                    titleKey = ((!RepairSuccess) ? "Reset_System_Failed" : "Reset_Completed");
                    break;

                case ProductFunction.iOSUpgrade:
                case ProductFunction.MacUpgrade:
                    titleKey = ((!RepairSuccess) ? "Upgrade_failed" : "Upgraded_successfully");
                    break;

                case ProductFunction.iOSDowngrade:
                case ProductFunction.MacDowngrade:
                    titleKey = ((!RepairSuccess) ? "Downgrade_failed" : "Downgraded_successfully");
                    break;
            }
            // Functions not listed leave the key empty, so ResultTitle keeps its previous value,
            // which is initially empty.
            if (!string.IsNullOrEmpty(titleKey))
            {
                ResultTitle = AppService.Component.Components.LanSer.GetString(titleKey);
            }
        }
    }
}
