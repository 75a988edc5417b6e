/*
 * Landing page of system repair, which routes the user to the next page based on the connected
 * device's state. The start button blocks on the Apple service status and may warn about older DFU
 * devices. It then sends devices in recovery, DFU, DFU-firmware or DFU-connection-lost state to
 * firmware download, and all others to the page for entering recovery mode. A link enters deep
 * mode, and a beta button repeats the routing with the beta flag set. Navigation goes through
 * parentControl, which is resolved on Loaded, so clicks rely on the page being loaded first.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using ReiBoot.Helper;
using ReiBoot.Dialog;
using ReiBoot.ViewModel;
using ReiBoot.Manager;
using ReiBoot.ViewModel.RepairSystem;
using TunesCareDLL;

using System.Windows.Threading;
using log4net;
using ReiBoot.Manager.Model;
using ReiBoot.Helper.AppleServices;
using DeviceService;
using DllWrapper;

namespace ReiBoot.Pages.RepairSystem
{
    /// <summary>
    /// Interaction logic for page_repair_main.xaml
    /// </summary>
    
    public partial class page_repair_main : UserControl
    {
        /// <summary>
        /// Stays null until UserControl_Loaded, and every navigation dereferences it.
        /// </summary>
        private page_repair_modules_main parentControl = null;
        public page_repair_main()
        {
            // Setting the DataContext before InitializeComponent means the bindings it creates
            // resolve against the view model straight away.
            DataContext = ViewModelLocator.GetInstance().RepairSystem;
            InitializeComponent();
        }
        
        private void btn_Start_Click(object sender, RoutedEventArgs e)
        {
            GA.GetInstance().SendMessageToGA(new GAMessage
            {
                Action = GAAction.R_HomeFixNow002,
                IsTrial = Weblog.CreateInstance().IsRegsitered(),
                Message = "Sta",
            });

            // When the service status call returns 2, the repair does not proceed. Instead an
            // error dialog joining two localized strings is shown on the UI thread.
            if (2 == AppleService.GetInstance().AppleServiceRunStatu())
            {
                DispatcherHelper.CheckBeginInvokeOnUI(delegate
                {
                    GA.GetInstance().SendMessageToGA(new GAMessage
                    {
                        Action = GAAction.Apple_service_pop_up,
                        IsTrial = Weblog.CreateInstance().IsRegsitered()
                    });
                    string content = string.Format("{0}\n\n{1}", LanguageHelper.GetInstance().GetString("Apple_Service_Starting"),
                        LanguageHelper.GetInstance().GetString("Apple_Service_Note_Restart"));

                    MessageDialog.Show(Application.Current.MainWindow, MessageDialogType.CommonErrorTemplate, content);
                });
            }
            else
            {
                // OSVersion is compared as a string against "10.9.0". Only in DFU state and only
                // for the three named models is the tip shown. Choosing OK there aborts, while
                // Cancel continues.
                if (!string.IsNullOrEmpty(DeviceManager.GetInstance().CurrentDevice.OSVersion)
                    && DeviceManager.GetInstance().CurrentDevice.OSVersion.CompareTo("10.9.0") < 0
                    && DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.Device_Model_DFU)
                {
                    string type = DeviceManager.GetInstance().CurrentDevice.DeviceType;
                    if (type == "iPhone 8" || type == "iPhone 8 Plus" || type == "iPhone X")
                    {
                        string tip = LanguageHelper.GetInstance().GetString("page_repair_main_system_version_tip");
                        MessageDialogResult result = MessageDialog.Show(Application.Current.MainWindow, MessageDialogType.CommonOKCancelTemplate, tip);
                        if (result == MessageDialogResult.OK)
                            return;
                    }
                }

                //先检查设备模式是否是 恢复模式或者DFU模式 否则跳转到进入恢复模式页面
                if (!(DeviceManager.GetInstance().CurrentDevice.State != DeviceService.DeviceState.Device_Mode_Recovery
                    && DeviceManager.GetInstance().CurrentDevice.State != DeviceService.DeviceState.Device_Model_DFU
                    && DeviceManager.GetInstance().CurrentDevice.State != DeviceService.DeviceState.Device_Model_DFU_FIRMWARE)
                    || DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.Device_Model_DFU_CONNECTION_LOST)
                {
                    GA.GetInstance().SendMessageToGA(new GAMessage
                    {
                        Action = GAAction.R_EnterFirmwarePage,
                        IsTrial = Weblog.CreateInstance().IsRegsitered(),
                        Message = ""
                    });
                    ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair = false;

                    //进入下载固件
                    parentControl.
                        NavigateForward("/Pages/RepairSystem/page_repair_select_download_path.xaml", "/Pages/RepairSystem/page_repair_main.xaml");
                    // This is set after NavigateForward returns, so the beta flag is reset only
                    // once navigation has been requested.
                    ViewModelLocator.GetInstance().RepairSystem.IsBetaVersion = false;


                }
                else
                {
                    GA.GetInstance().SendMessageToGA(new GAMessage
                    {
                        Action = GAAction.EnterModePage,
                        IsTrial = Weblog.CreateInstance().IsRegsitered(),
                        Message = ""
                    });
                    //进入模式修复页面
                    parentControl.NavigateForward("/Pages/RepairSystem/page_repair_recovery.xaml", "/Pages/RepairSystem/page_repair_main.xaml");

                }
            }

        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Deep mode is flagged before navigating, so the downgrade check on the import page is
            // skipped for this path.
            ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair = true;
            parentControl.NavigateForward("/Pages/RepairSystem/page_repair_deep_mode.xaml", "/Pages/RepairSystem/page_repair_main.xaml");
        }

        // betatest
        private void btn_StartEx_Click(object sender, RoutedEventArgs e)
        {
            // The beta path skips the Apple service and OS checks. It uses the same state routing
            // but sets IsBetaVersion to true, and only after the user confirms.
            MessageDialogResult result = MessageDialog.Show(Application.Current.MainWindow, MessageDialogType.CommonOKCancelTemplate, LanguageHelper.GetInstance().GetString("BetaText1"));

            if (result == MessageDialogResult.OK)
            {
                if (!(DeviceManager.GetInstance().CurrentDevice.State != DeviceService.DeviceState.Device_Mode_Recovery
                    && DeviceManager.GetInstance().CurrentDevice.State != DeviceService.DeviceState.Device_Model_DFU
                    && DeviceManager.GetInstance().CurrentDevice.State != DeviceService.DeviceState.Device_Model_DFU_FIRMWARE)
                    || DeviceManager.GetInstance().CurrentDevice.State == DeviceService.DeviceState.Device_Model_DFU_CONNECTION_LOST)
                {
                    ViewModelLocator.GetInstance().RepairSystem.IsDeepRepair = false;
                    //进入下载固件
                    parentControl.
                        NavigateForward("/Pages/RepairSystem/page_repair_select_download_path.xaml", "/Pages/RepairSystem/page_repair_main.xaml");
                    ViewModelLocator.GetInstance().RepairSystem.IsBetaVersion = true;
                }
                else
                {
                    //进入模式修复页面
                    parentControl.NavigateForward("/Pages/RepairSystem/page_repair_recovery.xaml", "/Pages/RepairSystem/page_repair_main.xaml");
                }
            }
            
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // This is resolved on load, when the page sits in the visual tree. It searches upward
            // for the control named repair_main and yields null if that control is not a
            // page_repair_modules_main.
            parentControl = ReiBoot.Helper.VisualTreeHelper.GetParentObject<page_repair_modules_main>(this, "repair_main");

            // A new anonymous handler is added on each Loaded and never removed. It only
            // dispatches to the UI thread and switches on the new state.
            DeviceManager.GetInstance().DeviceModePropertyChanged += (Object p, DeviceModeEventArg q) =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(delegate
                {

                    switch (q.State)
                    {
                        case DeviceState.Device_Model_DFU:
                        case DeviceState.Device_Model_DFU_FIRMWARE:
                            {
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                });
            };
        }
    }
}
