/*
 * A modal wait window with a message and a seconds countdown. ShowMessage builds the window, sets
 * its title, message and starting seconds, assigns it to self before blocking in ShowDialog, and
 * returns DialogResult once the window closes. On load a one-second timer starts; each tick lowers
 * _times by one and updates _tbTime on the UI thread until the count reaches zero. Closing the
 * window stops the timer.
 */
using AppService.Core;
using ReiBoot.Controls;
using ReiBoot.Helper;
using ReiBoot.Manager;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using TS.UI.Controls;
using AppService.Component;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// WaittingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class WaittingDialog : ModernWindow
    {
        ILanguageService _lanSer = AppService.Core.IoC.Get<ILanguageService>();
        Timer _timer = new Timer(1000);
        int _times = 0;

        public WaittingDialog()
        {
            InitializeComponent();
        }

        public string Msg { get; set; }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _timer.Enabled = true;
            _timer.Start();
            _timer.Elapsed += OnTimer;
            tbMessage.Text = Msg;
            _tbTime.Text = string.Format("{0}s", _times);
        }

        private void OnTimer(object sender, ElapsedEventArgs e)
        {
            // For example, time=3 shows 3s on load, then 2s, 1s and 0s on the next three ticks;
            // the fourth tick finds 0 and stops the timer. With the default time=0, the first tick
            // stops it.
            if (_times <= 0)
            {
                _timer.Stop();
                return;
            }

            _times--;

            App.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
            new Action(
                delegate ()
                {
                    _tbTime.Text = string.Format("{0}s", _times);
                }));
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();



        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            TSCommon.__nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(TSCommon.ProductLinkType.App_Store, string.Empty);
        }

        public static bool? ShowMessage(string text,string title, out WaittingDialog self, Window owner = null,int time=0)
        {
            WaittingDialog dialog = new WaittingDialog();
            dialog.Title = title;
            dialog.Msg = text;
            dialog._times = time;
            self = dialog;

            if (Components.LanSer.CurrentInfo.Culture.Name == "ar-AE")
            {
                dialog.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                dialog.FlowDirection = FlowDirection.LeftToRight;
            }

            // Without an owner argument the main window becomes the owner, so CenterOwner centers
            // the dialog over it.
            if (owner == null)
                dialog.Owner = Application.Current.MainWindow;
            else
                dialog.Owner = owner;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ShowInTaskbar = false;

            dialog.ShowDialog();

            return dialog.DialogResult;
        }

        private void ModernWindow_Closed(object sender, EventArgs e)
        {
            _timer.Enabled = false;
            _timer.Stop();

        }
    }
}
