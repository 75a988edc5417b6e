using System;
using AppService.VVM;
using ReiBoot.Helper;
using ReiBoot.Manager;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.DFU
{
    /// <summary>
    /// View model of the manual DFU guide (ManuallyGuidePage). Start puts a device in normal mode
    /// into recovery mode first, then waits while the user follows the button steps; the guide is
    /// finished when the device reports DFU mode. The finished event comes from the device
    /// manager's thread.
    /// </summary>
    public class IntoDfuWithRecovery : ViewModelBase
    {
        private bool _isStarted = false;
        private bool _isFinished = false;

        public event EventHandler DFUNavigateStartedEvent;

        public event EventHandler DFUNavigateFinishedEvent;

        /// <summary>
        /// True from Start until the device reaches DFU mode.
        /// </summary>
        public bool IsStarted
        {
            get { return _isStarted; }
            set
            {
                _isStarted = value;
                RaisePropertyChanged("IsStarted");
            }
        }

        /// <summary>
        /// True once the device has reached DFU mode.
        /// </summary>
        public bool IsFinished
        {
            get { return _isFinished; }
            set
            {
                _isFinished = value;
                RaisePropertyChanged("IsFinished");
            }
        }

        public RelayCommand StartCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    if (IsStarted)
                    {
                        return;
                    }
                    IsFinished = false;
                    IsStarted = true;
                    DFUNavigateStartedEvent?.Invoke(this, EventArgs.Empty);

                    DeviceManager.Instance.DeviceModePropertyChanged -= OnDeviceModePropertyChanged;
                    DeviceManager.Instance.DeviceModePropertyChanged += OnDeviceModePropertyChanged;
                    DeviceState state = DeviceManager.Instance.CurrentDevice.State;
                    if (state == DeviceState.DFU)
                    {
                        OnEnteredDFU();
                    }
                    else if (state == DeviceState.Normal)
                    {
                        DeviceManager.Instance.EnterRecoveryMode((success) =>
                        {
                            LogHelper.WriteLog(string.Format("Enter recovery mode before the DFU guide: {0}", success));
                        });
                    }
                });
            }
        }

        private void OnDeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            if (e != null && e.State == DeviceState.DFU)
            {
                OnEnteredDFU();
            }
        }

        private void OnEnteredDFU()
        {
            DeviceManager.Instance.DeviceModePropertyChanged -= OnDeviceModePropertyChanged;
            IsStarted = false;
            IsFinished = true;
            DFUNavigateFinishedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
