/*
 * Runs a one-click device reset and turns its outcome into a progress bar and a final state.
 * OnActivate records the device's ECID and the start time, launches the reset on a worker task and
 * starts a one-second timer. The task writes its result into _resetRes, which OnTimer polls on
 * each tick. OnTimer ends in ResetFail when the reset reports false or when 180 seconds pass
 * without success, and in ResetSuccess once a device with the same ECID is back in Normal state.
 * While the state is Reseting, closing asks for confirmation and back navigation is refused.
 */
using ReiBoot.Enum;
using AppService.VVM;
using AppService.Component;
using TS.UI.Presentations;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using ReiBoot.Interface;
using ReiBoot.Manager;
using System.Timers;

namespace ReiBoot.ViewModels.DeviceReset
{
    class PushButtonResetVM : ViewModelBase, INavigationBack
    {
        /// <summary>
        /// 进度值0-100
        /// </summary>
        protected double _progress;
        public double Progress
        {
            get
            {
                return _progress;
            }

            set
            {
                _progress = value;
                RaisePropertyChanged("Progress");
            }
        }

        protected PushButtonResetState _pushButtonResetState;
        public PushButtonResetState PushButtonResetState
        {
            get { return _pushButtonResetState; }
            set { _pushButtonResetState = value; RaisePropertyChanged("PushButtonResetState"); }
        }

        /// <summary>
        /// Page that back navigation through INavigationBack leads to. CanNavigationBack decides
        /// whether it is allowed.
        /// </summary>
        public string BackTarget => "/ReiBoot;component/View/DeviceReset/DeviceResetMainView.xaml";

        public RelayCommand BackCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    NavigationHelper.BrowseBack(string.Empty, null);
                });
            }
        }

        /// <summary>
        /// One-second interval: OnTimer's progress steps and the timeout are counted in these
        /// ticks. System.Timers.Timer raises Elapsed on a thread pool thread, so OnTimer runs off
        /// the UI thread.
        /// </summary>
        Timer _timer = new Timer(1000);

        private DateTime _startResetTime;
        /// <summary>
        /// Null while the reset task is still running, then true or false as returned by
        /// DeviceReset.
        /// </summary>
        private bool? _resetRes;
        /// <summary>
        /// Captured before the reset, so success is only counted when the same device comes back.
        /// </summary>
        private string _currentDeviceECID;

        public override void OnActivate()
        {
            // Cleared before the task starts, so the first tick cannot read a result left over
            // from an earlier activation.
            _resetRes = null;
            PushButtonResetState = PushButtonResetState.Reseting;
            Progress = 0;
            _currentDeviceECID = DeviceManager.Instance.CurrentDevice.ECID;

            _startResetTime = DateTime.Now;
            Helper.LogHelper.WriteLog("_startResetTime:" + _startResetTime.ToString());
            Task.Run(() =>
            {
                _resetRes = Helper.IresetHelper.DeviceReset(DeviceManager.Instance.CurrentDevice.UUID);
                Helper.LogHelper.WriteLog("_endResetTime:" + System.DateTime.Now.ToString());
            });
            StartlistenState();


            base.OnActivate();
        }

        public override void OnDeactivate()
        {
            // Stopping the timer ends polling if the page is left mid-reset. The reset task itself
            // is not stopped here.
            _timer.Stop();
            _timer.Enabled = false;
            base.OnDeactivate();
        }

        public override void OnClosing(ref bool isCancel)
        {
            // Only an unfinished reset needs confirmation; in any other state isCancel passes
            // through unchanged. Answering Yes lets the close go ahead, and any other answer
            // cancels it.
            if (PushButtonResetState == PushButtonResetState.Reseting)
            {
                if (TS.UI.Controls.CustomMessageDialog.ShowMessage<ReiBoot.Controls.CancelYesDialog>(Components.LanSer.GetString("Closing_will_interrupt_the_ongoing_tasks_are_you_s")
                    , Helper.MainAssemblyHelper.Instance.Title,
                    System.Windows.MessageBoxImage.Question,
                    System.Windows.Application.Current.MainWindow) ==
                    TS.UI.Controls.MessageBoxResult.Yes)
                {
                    isCancel = false;
                }
                else
                {
                    isCancel = true;
                }
            }

            base.OnClosing(ref isCancel);
        }

        protected void StartlistenState()
        {
            _timer.Enabled = true;
            _timer.Start();
            // The view model lives on across activations, so the handler is removed before it is
            // added: once per activation would fire OnTimer more than once per tick.
            _timer.Elapsed -= OnTimer;
            _timer.Elapsed += OnTimer;
        }

        #region 定时器
        protected void OnTimer(object sender, ElapsedEventArgs e)
        {
            if (_timer == null)
            {
                return;
            }
            // Reset window in seconds. The slow branch adds 100/240 ≈ 0.42 per tick and fails at
            // 240 − 60 = 180 seconds, when progress is about 75.
            var maxResetSec = 240;

            var time = System.DateTime.Now.Subtract(_startResetTime);
            // A false result fails at once, however little time has passed.
            if (object.Equals(false, _resetRes))
            {
                PushButtonResetState = PushButtonResetState.ResetFail;
                _timer.Stop();
                _timer.Enabled = false;
                return;
            }

            // Becomes true only when the reset returned true and the current device is in Normal
            // state with the recorded ECID. A true result without that falls through to the slow
            // branch and can still time out.
            var isNotMacLockResetResult = false;
            if (object.Equals(true, _resetRes))
            {
                if (DeviceManager.Instance.CurrentDevice?.State == DeviceState.Normal)
                {
                    //设备有可能会弹出信任弹框，需要点击信任才恢复设备，暂不处理;需要确认ecid一样的设备才重置成功，不处理不同设备进到恢复模式
                    if (_currentDeviceECID == DeviceManager.Instance.CurrentDevice?.ECID)
                    {
                        isNotMacLockResetResult = true;
                    }
                    
                }
            }

            if (isNotMacLockResetResult)
            {
                if (Progress < 99.9)
                {
                    // Each tick closes a third of the remaining gap: 0, 33.3, 55.6, 70.4 and so
                    // on. After 18 ticks progress passes 99.9, and the next tick sets 100 and
                    // succeeds.
                    double t = (100.0 - Progress) / 3;
                    Progress += t;
                }
                else
                {
                    if (Progress >= 99.9)
                    {
                        Progress = 100;
                        PushButtonResetState = PushButtonResetState.ResetSuccess;
                        _timer.Stop();
                        _timer.Enabled = false;
                        // The success message is sent only when the current function is
                        // ResetDevice.
                        if (Equals(ProductFunction.ResetDevice, Helper.ProductFunctionHelper.CurFunctionType))
                        {
                            Dictionary<string, string> keyList = new Dictionary<string, string>();
                            keyList.Add("Label1", "OneClick_Reset");
                            keyList.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
                            keyList.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
                            Helper.GA.GetInstance().SendMessageToGA(new Helper.GAMessageEx() { EnumAction = Helper.GAAction.ResetSucceed, Labels = keyList });

                        }

                    }
                }
            }
            else
            {
                if (Progress < 99.9)
                {
                    Progress = Progress + 100.0 / maxResetSec;
                }
                // The state check keeps the timeout messages from being sent twice for one run.
                if (time.TotalSeconds >= maxResetSec - 60 && PushButtonResetState != PushButtonResetState.ResetFail)
                {
                    PushButtonResetState = PushButtonResetState.ResetFail;

                    Helper.GA.GetInstance().SendMessageToGA(new Helper.GAMessageEx() { EnumAction = Helper.GAAction.OneClickReset_End_TimeOut, Label = string.Empty });

                    if (Equals(ProductFunction.ResetDevice, Helper.ProductFunctionHelper.CurFunctionType))
                    {
                        Dictionary<string, string> keyList = new Dictionary<string, string>();
                        keyList.Add("Label1", "OneClick_Reset");
                        keyList.Add("Label4", "OneClickReset_End_TimeOut");
                        keyList.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
                        Helper.GA.GetInstance().SendMessageToGA(new Helper.GAMessageEx() { EnumAction = Helper.GAAction.ResetFail, Labels = keyList });

                    }
                    _timer.Stop();
                    _timer.Enabled = false;
                }
            }
        }
        #endregion

        public bool CanNavigationBack()
        {
            // Back navigation is blocked only during the reset. After success or failure it is
            // allowed.
            return PushButtonResetState != PushButtonResetState.Reseting;
        }
    }
}
