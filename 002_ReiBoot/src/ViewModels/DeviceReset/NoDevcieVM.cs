/*
 * Waits on the no-device page for DeviceManager to report a connected device, then browses back
 * and opens the connection page. The handler is attached in OnActivate and detached in
 * OnDeactivate, so it only reacts while the page is shown.
 */
using AppService.VVM;
using ReiBoot.Enum;
using ReiBoot.Manager;
using System.Windows;
using System.Windows.Controls;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.DeviceReset
{
    class NoDevcieVM : ViewModelBase
    {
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
            if (DeviceManager.CheckHasDeviceConnected())
            {
                NavigationHelper.BrowseBack(string.Empty,null);
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml", null);
            }
        }
    }
}
