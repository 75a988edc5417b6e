/*
 * Drives the page shown after a firmware download fails. It exposes the failed download's error
 * code and, when the save drive looks too small, a localized out-of-space message, along with
 * commands to retry, open feedback, or open a help link on freeing space. OnActivate subscribes to
 * language changes and refreshes both bound values, and OnDeactivate removes that subscription, so
 * the two calls must stay paired. The BackTarget getter picks the page to return to from the
 * current product function, device connection state and navigation history.
 */
using TSCommon;
using AppService.Component;
using AppService.VVM;
using ReiBoot.Enum;
using ReiBoot.Manager;
using ReiBoot.View.ProblemGuide;
using System.Windows;
using System.Windows.Controls;
using ReiBoot.Helper;
using TS.Common.Helper;
using TS.UI.Controls;
using TS.UI.Presentations;
using ReiBoot.Interface;
using ReiBoot.Controls;
using ReiBoot.Helper.Network;
namespace ReiBoot.ViewModels.FixiOS
{
    class DownloadFailedVM : ViewModelBase, INavigationBack
    {
        #region Propertys
        public int ErrorCode
        {
            // Yields the HResult of the recorded download error, or 0 when no error is stored.
            get { return DownloadResultMgr.Instance.Error?.HResult ?? 0; }
            // The assigned value is discarded; setting only tells bindings to re-read the getter.
            set { base.RaisePropertyChanged("ErrorCode"); }
        }

        public string StrNoSpace
        {
            get
            {
                // Fallback size, kept when the selected firmware info or its Size string cannot be
                // parsed. The empty catch swallows any exception from that lookup, including a
                // null reference.
                double firmwareSize = 0x100000000;
                try
                {
                    firmwareSize = double.Parse(DowngradeFirmwareInfoMgr.Instance.SelectDowngradeFirmwareInfo.Size);
                }
                catch
                {

                }

                // 获取磁盘的容量
                long freeSpace = DiskHelper.GetSpecifyDirectoryFreeSpace(DownloadParamesMgr.Instance.LocalSavePath);
                // Required space is 2.5 times the firmware size, in the same unit as the
                // free-space value it is compared with. For example, a Size of 2000000000 gives
                // 5000000000, and the message appears when free space is below that.
                double needSpace = firmwareSize * 2.5;

                if (freeSpace < needSpace)
                {
                    // The first format argument is the first character of the save path plus a
                    // colon, for example "D:". The second is the required amount passed through
                    // ToStorage.
                    return string.Format(Components.LanSer.GetString("Your_disk_C__is_out_of_space_you_need_at_least_XGB"),
                                            string.Format("{0}:", DownloadParamesMgr.Instance.LocalSavePath[0]),
                                            needSpace.ToStorage());
                }
                else
                {
                    // An empty string is returned whenever free space meets the requirement.
                    return "";
                }

            }
            set { base.RaisePropertyChanged("ErrorCode"); }
        }
        public RelayCommand RetryCommand
        {
            get
            {
                // Each read of the property builds a fresh command instance.
                return new RelayCommand(delegate(object p)
                {
                    // The message is sent before the network check, so it goes out whether or not
                    // the page navigates back.
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.DownloadTryAgain, Label = string.Empty });

                    if (NetworkStatus.IsAvailable)
                    {
                        // This goes back through the navigation history without an explicit
                        // target. BackTarget is not used here.
                        NavigationHelper.BrowseBack();
                    }
                    else
                    {
                        // When offline, a dialog is shown and the page stays where it is.
                        CustomMessageDialog.ShowMessage<OkMessageDialog>(Components.LanSer.GetString("Please_check_your_Internet_connection_and_try_agai"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, Application.Current.MainWindow);
                        return;
                    }
                });
            }
        }
        public RelayCommand ContactUSCommand
        {
            get
            {
                return new RelayCommand(delegate(object p)
                {
                    MenuCommands.MenuFeedbackCommand.Execute(null);
                });
            }
        }

        public RelayCommand HowFreeSpaceCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    TSCommon.TSCommon.Instance().JumpLink(ProductLinkType.FreeDiskSpace, "FreeDiskSpace");
                    GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.ClickQuestion1, Label = "NULL"});
                });
            }
        }
        #endregion
        #region ViewModelBase
        /// <summary>
        /// Both bound values are refreshed on every activation, because the getters read shared
        /// manager state that may have changed since the last visit.
        /// </summary>
        public override void OnActivate()
        {
            _lanSer.LanguageChangedEvent += OnLanguageChanged;
            RaisePropertyChanged("ErrorCode");
            RaisePropertyChanged("StrNoSpace");
            base.OnActivate();

        }

        public override void OnDeactivate()
        {
            // Unsubscribing keeps OnLanguageChanged from running for this instance after the page
            // is left.
            _lanSer.LanguageChangedEvent -= OnLanguageChanged;
            base.OnDeactivate();
        }
        #endregion
        #region INavigationBack

        /// <summary>
        /// Functions not listed fall to default and get string.Empty.
        /// </summary>
        string INavigationBack.BackTarget
        {
            get
            {
                string backTarget = string.Empty;
                switch (ProductFunctionHelper.CurFunctionType)
                {
                    case ProductFunction.RepairSystem:
                    case ProductFunction.RepairMac:
                    case ProductFunction.MacUpgrade:
                    case ProductFunction.MacDowngrade:
                        // Both the guide-history branch and the connected-device branch lead to
                        // the connect page. Mode selection is chosen only when neither condition
                        // holds.
                        if (NavigationHistoryHelper.IsHistoryPage<ProblemGuideMainView>())
                        {
                            backTarget = _uriConnect;
                        }
                        else if (DeviceManager.CheckHasDeviceConnected())
                        {
                            backTarget = _uriConnect;
                        }
                        else
                        {
                            backTarget = _uriMode;
                        }
                        break;

                    case ProductFunction.ResetDevice:
                    case ProductFunction.MacResetDevice:
                        if (DeviceManager.CheckHasDeviceConnected())
                        {
                            backTarget = _uriConnect;
                        }
                        else
                        {
                            backTarget = _uriReset;
                        }
                        break;

                    case ProductFunction.iOSUpgrade:
                    case ProductFunction.iOSDowngrade:
                        // The firmware version check is the target only when a device is connected
                        // and in Normal state. Otherwise the user returns to mode selection.
                        if (DeviceManager.CheckHasDeviceConnected() && DeviceManager.Instance.CurrentDevice.State == DeviceState.Normal)
                        {
                            backTarget = _uriVersion;
                        }
                        else
                        {
                            backTarget = _uriMode;
                        }
                        break;

                    case ProductFunction.iOSToBetaVersion:
                        // For the beta function, the target depends on whether it is registered as
                        // a main function: the main view if so, the guide page if not.
                        if (FunctionsHelper.IsMainFunction(ProductFunction.iOSToBetaVersion))
                        {
                            backTarget = _uriMainView;
                        }
                        else
                        {
                            backTarget = _uriGuidance;
                        }
                        break;

                    case ProductFunction.PreventDataRecovery:
                        if (DeviceManager.CheckHasDeviceConnected())
                        {
                            backTarget = _uriConnect;
                        }
                        else
                        {
                            backTarget = _uriPreventData;
                        }
                        break;

                    case ProductFunction.Error1110:
                        if (DeviceManager.CheckHasDeviceConnected())
                        {
                            backTarget = _uriConnect;
                        }
                        else
                        {
                            // With no device connected, the target depends on navigation history.
                            // If the guide page was visited it is the target, otherwise the main
                            // view.
                            backTarget = NavigationHistoryHelper.IsHistoryPage<ProblemGuideMainView>() ? _uriGuidance : _uriMainView;
                        }
                        break;

                    default:
                        break;
                }

                return backTarget;
            }
        }

        bool INavigationBack.CanNavigationBack()
        {
            return true;
        }
        #endregion
        #region Function

        /// <summary>
        /// Only StrNoSpace is refreshed, since it is the only value built from localized text.
        /// </summary>
        protected void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
        {
            RaisePropertyChanged("StrNoSpace");
        }
        #endregion
        #region Fields
        /// <summary>
        /// Resolved from the IoC container when the view model is constructed.
        /// </summary>
        ILanguageService _lanSer = AppService.Core.IoC.Get<ILanguageService>();

        private const string _uriConnect = "/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
        private const string _uriMode = "/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml";
        private const string _uriReset = "/ReiBoot;component/View/DeviceReset/DeviceResetMainView.xaml";
        private const string _uriVersion = "/ReiBoot;component/View/Downgrade/CheckDowngradeFirmwareView.xaml";
        private const string _uriMainView = "/ReiBoot;component/View/MainView.xaml";
        private const string _uriGuidance = "/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml";
        private const string _uriPreventData = "/ReiBoot;component/View/PreventDataRecovery/PreventDataMainView.xaml";
        #endregion
    }
}
