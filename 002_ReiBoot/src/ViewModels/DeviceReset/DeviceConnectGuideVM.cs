/*
 * Backs the guide shown when no device is detected, and leaves it once a device connects. Both
 * commands first browse back to the main view, then open the chosen page, then send a GA message
 * labelled with the choice. While the page is active it listens to DeviceManager's device mode
 * changes, and any change that finds a connected device moves on to the connection page. The
 * listener is attached in OnActivate and detached in OnDeactivate, so those two calls must stay
 * paired.
 */
using AppService.VVM;
using TS.UI.Presentations;
using TS.UI.Controls;
using AppService.Component;
using System.Windows;
using System.Windows.Controls;
using ReiBoot.Enum;
using ReiBoot.Manager;

namespace ReiBoot.ViewModels.DeviceReset
{
    class DeviceConnectGuideVM : ViewModelBase
    {

        public RelayCommand DeviceStateGuideCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    DeviceStateGuide();
                    Helper.GA.GetInstance().SendMessageToGA(new Helper.GAMessageEx() {
                        EnumAction = Helper.GAAction.DeviceNoConnectSituation,
                        Label = "GoRecoveryDFUMode"
                    });
                });
            }
        }
        public RelayCommand RepairiOSCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    RepairiOS();
                    Helper.GA.GetInstance().SendMessageToGA(new Helper.GAMessageEx() {
                        EnumAction = Helper.GAAction.DeviceNoConnectSituation,
                        Label = "GoFixSystem"
                    });
                });
            }
        }


        protected void DeviceStateGuide()
        {
            // Browses back to the main view before opening the problem guide, the same order
            // RepairiOS uses.
            NavigationHelper.BrowseBack("/ReiBoot;component/View/MainView.xaml", null);
            NavigationHelper.GoToPage("/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml", null);
        }

        protected void RepairiOS()
        {
            NavigationHelper.BrowseBack("/ReiBoot;component/View/MainView.xaml", null);

            // Registered users get the fix mode selection page. Anyone else lands on FixMainView
            // instead.
            if (CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted)
            {
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml", null);
                
            }
            else
            {
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/FixMainView.xaml", null);
            }
        }

        public override void OnActivate()
        {
            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
        }
        public override void OnDeactivate()
        {
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
        }

        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            // The event fires on any mode change, so this checks for an actual connected device.
            // Unlike NoDevcieVM, no BrowseBack comes before the jump.
            if (DeviceManager.CheckHasDeviceConnected())
            {
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml", null);
            }
        }
    }
}
