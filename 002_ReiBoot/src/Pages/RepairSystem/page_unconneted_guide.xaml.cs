/*
 * Guides the user when no device is attached: a repair link either opens the repair-module page or
 * starts the component install flow, and the page returns to page1 once the device manager reports
 * the device in a usable mode. The XAML command LinkCommand and the click handler
 * link_repair_Click run the same decision logic, so a change to one must be copied to the other.
 * The page subscribes to the device manager's mode events while it is loaded and unsubscribes when
 * it unloads.
 */
#region

using System.Windows;
using System.Windows.Controls;
using DeviceService;
using DllWrapper;
using ReiBoot.Dialog;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.ViewModel;
using Peldabex.UI.Command;
using Peldabex.UI.Navigation;

#endregion

namespace ReiBoot.Pages.RepairSystem
{
    /// <summary>
    /// 未连接设备提示界面.xaml 的交互逻辑
    /// </summary>
    public partial class page_unconneted_guide : UserControl
    {
        #region Constructors

        public page_unconneted_guide()
        {
            // DataContext is set before InitializeComponent so that XAML bindings such as
            // LinkCommand resolve against this page's own properties.
            DataContext = this;
            InitializeComponent();
        }

        #endregion

        #region Properties

        public RelayCommand LinkCommand
        {
            get
            {
                // A new RelayCommand is built on every read of the property, so the logic is
                // captured fresh each time; it must stay in step with link_repair_Click.
                return new RelayCommand(p =>
                {
                    // Unregistered users are sent to page4 and no environment check runs.
                    if (!Weblog.Instance().IsRegsitered())
                    {
                        LinkCommands.NavigateLink.Execute("/Pages/page4.xaml", this);
                        return;
                    }

                    // CheckiTunesEnv is called again for each branch, so one click may run the
                    // check up to three times; any result other than NoInstalled, Normal or
                    // DelError does nothing.
                    if (CheckiTunesStore.Instance().CheckiTunesEnv() == CheckiTunesStore.TunesEnvResult.NoInstalled)
                    {
                        if (ViewModelLocator.GetInstance().InstallComponent.IsNeedInstall())
                        {
                            // The && binds tighter than ||, so install starts unless the step is
                            // DownloadLowDisk or InstallLowSysDisk, or when the step is
                            // InstallFailed; e.g. with Step = DownloadLowDisk install is skipped
                            // but the dialog below still opens.
                            if (ViewModelLocator.GetInstance().InstallComponent.Step !=
                                InstallComponentStep.DownloadLowDisk &&
                                ViewModelLocator.GetInstance().InstallComponent.Step !=
                                InstallComponentStep.InstallLowSysDisk
                                || ViewModelLocator.GetInstance().InstallComponent.Step ==
                                InstallComponentStep.InstallFailed)
                            {
                                ViewModelLocator.GetInstance().InstallComponent.InstallCommand.Execute(null);
                            }

                            // The dialog is shown whether or not install was started, so the user
                            // always sees component progress.
                            ComponentDialog.ShowComponentDialog(Application.Current.MainWindow);
                        }
                        else
                        {
                            // Components are present, so the repair module page opens directly.
                            LinkCommands.NavigateLink.Execute("/Pages/RepairSystem/page_repair_modules_main.xaml", this);
                        }
                    }
                    else if (CheckiTunesStore.Instance().CheckiTunesEnv() == CheckiTunesStore.TunesEnvResult.Normal)
                    {
                        LinkCommands.NavigateLink.Execute("/Pages/RepairSystem/page_repair_modules_main.xaml", this);
                    }
                    else if (CheckiTunesStore.Instance().CheckiTunesEnv() ==
                             CheckiTunesStore.TunesEnvResult.DelError)
                    {
                        // DelError uses the same step guard as above but without the IsNeedInstall
                        // check.
                        if (ViewModelLocator.GetInstance().InstallComponent.Step !=
                            InstallComponentStep.DownloadLowDisk &&
                            ViewModelLocator.GetInstance().InstallComponent.Step !=
                            InstallComponentStep.InstallLowSysDisk
                            || ViewModelLocator.GetInstance().InstallComponent.Step ==
                            InstallComponentStep.InstallFailed)
                        {
                            ViewModelLocator.GetInstance().InstallComponent.InstallCommand.Execute(null);
                        }

                        ComponentDialog.ShowComponentDialog(Application.Current.MainWindow);
                    }
                }, null);
            }
        }

        #endregion

        #region Private Methods

        private void link_repair_Click(object sender, RoutedEventArgs e)
        {
            // Same decision sequence as LinkCommand, used by the click handler in XAML.
            if (!Weblog.Instance().IsRegsitered())
            {
                LinkCommands.NavigateLink.Execute("/Pages/page4.xaml", this);
                return;
            }

            if (CheckiTunesStore.Instance().CheckiTunesEnv() == CheckiTunesStore.TunesEnvResult.NoInstalled)
            {
                if (ViewModelLocator.GetInstance().InstallComponent.IsNeedInstall())
                {
                    if (ViewModelLocator.GetInstance().InstallComponent.Step !=
                        InstallComponentStep.DownloadLowDisk &&
                        ViewModelLocator.GetInstance().InstallComponent.Step !=
                        InstallComponentStep.InstallLowSysDisk
                        || ViewModelLocator.GetInstance().InstallComponent.Step ==
                        InstallComponentStep.InstallFailed)
                    {
                        ViewModelLocator.GetInstance().InstallComponent.InstallCommand.Execute(null);
                    }

                    ComponentDialog.ShowComponentDialog(Application.Current.MainWindow);
                }
                else
                {
                    LinkCommands.NavigateLink.Execute("/Pages/RepairSystem/page_repair_modules_main.xaml", this);
                }
            }
            else if (CheckiTunesStore.Instance().CheckiTunesEnv() == CheckiTunesStore.TunesEnvResult.Normal)
            {
                LinkCommands.NavigateLink.Execute("/Pages/RepairSystem/page_repair_modules_main.xaml", this);
            }
            else if (CheckiTunesStore.Instance().CheckiTunesEnv() ==
                     CheckiTunesStore.TunesEnvResult.DelError)
            {
                if (ViewModelLocator.GetInstance().InstallComponent.Step !=
                    InstallComponentStep.DownloadLowDisk &&
                    ViewModelLocator.GetInstance().InstallComponent.Step !=
                    InstallComponentStep.InstallLowSysDisk
                    || ViewModelLocator.GetInstance().InstallComponent.Step ==
                    InstallComponentStep.InstallFailed)
                {
                    ViewModelLocator.GetInstance().InstallComponent.InstallCommand.Execute(null);
                }

                ComponentDialog.ShowComponentDialog(Application.Current.MainWindow);
            }
        }

        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
            // Returns to page1 with a null parameter, unlike the other navigations, which pass
            // this page.
            LinkCommands.NavigateLink.Execute("/Pages/page1.xaml", null);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing first keeps a single subscription if Loaded fires more than once; removing
            // a handler that is not attached has no effect.
            DeviceManager.GetInstance().DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
            DeviceManager.GetInstance().DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
        }

        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            // Device events can arrive off the UI thread, so navigation is marshalled onto it.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // Recovery, DFU, Normal and WTF mean a device is present, so the page returns to
                // page1; other states keep this guide shown.
                if (e.State == DeviceState.Recovery || e.State == DeviceState.DFU || e.State == DeviceState.Normal ||
                    e.State == DeviceState.WTF)
                {
                    LinkCommands.NavigateLink.Execute("/Pages/page1.xaml", this);
                }
            });
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching stops the device manager's event from calling this page, and navigating
            // away, after it has left the screen.
            DeviceManager.GetInstance().DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
        }

        #endregion
    }
}
