/*
 * A modal prompt that waits for the user to trust this computer on the connected device and closes
 * itself once that happens. On load it subscribes to device mode changes and starts a one-second
 * timer. Either path closes the window on the UI thread when DeviceManager reports the device
 * trusted, and a disconnect event also closes it. Unload removes the subscription and stops the
 * timer. The title comes from a localized format filled with the device name and type.
 */
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TS.UI.Controls;
using TS.UI.Presentations;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// TrustDialog.xaml 的交互逻辑
    /// </summary>
    public partial class TrustDialog : ModernWindow
    {
        ILanguageService _lanSer = AppService.Core.IoC.Get<ILanguageService>();
        Timer _timer = new Timer(1000);


        public TrustDialog()
        {
            InitializeComponent();
            // The window is its own DataContext so its XAML can bind to GoRecoveryGuideCommand.
            this.DataContext = this;
        }
        public RelayCommand GoRecoveryGuideCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand. Running it closes this
                // window, then navigates to the problem guide main page and, after that, to the
                // enter-recovery guide page.
                return new RelayCommand((p) =>
                {
                    Close();
                    NavigationHelper.GoToPage("/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml");
                    NavigationHelper.GoToPage("/ReiBoot;component/View/ProblemGuide/EnterRecoveryGuideView.xaml");
                });
            }
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {

            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
            _timer.AutoReset = true;
            _timer.Elapsed += OnTimer;
            _timer.Start();

            var titleFormat = Components.LanSer.GetString("Please_unlock_xxx_and_trust_this_computer_to_conti");
            tbTitle.Text = string.Format(titleFormat, DeviceManager.Instance.CurrentDevice.DeviceName, DeviceManager.Instance.CurrentDevice.DeviceType);
            if (ProductFunctionHelper.CurFunctionType == ProductFunction.iOSUpgrade || ProductFunctionHelper.CurFunctionType == ProductFunction.iOSDowngrade)
            {
                rtbGuideRecovery.Visibility = Visibility.Collapsed;
            }
        }
        private void MetroWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
            _timer.Stop();
        }

        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            if (!(sender is DeviceInfo)) return;
            switch (e.State)
            {
                case DeviceState.Disconnected:
                    Execute.UIThreadBeginInvoke(() =>
                    {
                        Close();
                    });
                    break;
                case DeviceState.Normal:
                case DeviceState.Recovery:
                case DeviceState.DFUMode:
                    // Normal, Recovery and DFUMode close the window only when the device is
                    // trusted. Every other state except Disconnected leaves the window open.
                    if (DeviceManager.Instance.IsTrusted())
                    {
                        Execute.UIThreadBeginInvoke(() =>
                        {
                            Close();
                        });
                    }
                    break;
                default:
                    break;
            }
        }
        private void OnTimer(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread because no SynchronizingObject is set, so only
            // the Close call is marshalled to the UI thread. Ticks with no device, or with a
            // device not in Normal state, do nothing and the timer keeps running.
            if (!DeviceManager.CheckHasDeviceConnected())
            {
                return;
            }
            if (DeviceManager.Instance.CurrentDevice.State != DeviceState.Normal)
            {
                return;
            }
            if (DeviceManager.Instance.IsTrusted())
            {
                // Stopping the timer before queueing Close keeps later ticks from queueing more
                // Close calls.
                _timer.Stop();
                Execute.UIThreadBeginInvoke(() => { Close(); });
            }
        }
    }
}
