/*
 * Records whether any device reached the normal state during this run. A lazily created singleton
 * subscribes to device-mode changes in Init. On the first Normal state it sets
 * HasNormalDetectInRunCycle and unsubscribes, so the flag stays true until the process ends.
 */
using AppService;
using ReiBoot.Manager;

namespace ReiBoot.Helper
{
    public class DeviceStateRecoderFor4013Helper
    {
        private static readonly object _lock = new object();
        private static DeviceStateRecoderFor4013Helper _instance;

        public bool HasNormalDetectInRunCycle
        {
            get; private set;
        }

        public static DeviceStateRecoderFor4013Helper Instance
        {
            get
            {
                // Double-checked locking: the lock is taken only while the instance is null, and
                // the inner check stops two threads from both creating one.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DeviceStateRecoderFor4013Helper();
                        }
                    }
                }
                return _instance;
            }
        }

        public void Init()
        {
            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
        }

        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            if (e.State == DeviceState.Normal)
            {
                HasNormalDetectInRunCycle = true;

                DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
            }
        }
    }
}
