/*
 * Window that subscribes to device mode changes when loaded and closes itself once a device
 * reports the normal, recovery or purple-recovery state.
 */
using AppService.Component;
using AppService.Core;
using ReiBoot.Helper;
using ReiBoot.Manager;
using System.Windows;
using TSCommon;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// Interaction logic for UnusualDialog.xaml
    /// </summary>
    public partial class UnusualDialog : TS.UI.Controls.ModernWindow
    {
        ILanguageService _lanSer = AppService.Core.IoC.Get<ILanguageService>();

        public UnusualDialog()
        {
            InitializeComponent();
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler before adding it keeps a single subscription if Loaded fires
            // more than once.
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
        }

        void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            // Events whose sender is not a DeviceInfo are ignored.
            if (!(sender is DeviceInfo))
            {
                return;
            }
            DeviceState curDeviceState = e.State;
            if (curDeviceState == DeviceState.Normal || 
                curDeviceState == DeviceState.RecoveryMode ||
               curDeviceState == DeviceState.PurpleRecovery
                )
            {
                //关闭窗体
                DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
                // Close is queued on the UI thread's dispatcher. The handler was removed just
                // before, so later state changes do not queue a second close.
                Execute.UIThreadBeginInvoke(() =>
                {
                    this.Close();
                });
            }
        }
    }
}
