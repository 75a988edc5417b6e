// Stand-in for the native device manager (reiboot.core.device): answers for the one simulated
// device (handle 1) and watches its file, reporting plugging and mode changes to a callback.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace reiboot.core.device
{
    public delegate void DeviceEventCallback(string mode, IntPtr handle);

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct TSDeviceManager
    {
        public static readonly IntPtr DeviceHandle = new IntPtr(1);

        private static Thread _listener;

        private static DeviceEventCallback _callback;

        private int _reserved;

        public static TSDeviceManager* Create()
        {
            TSDeviceManager* manager = (TSDeviceManager*)Marshal.AllocHGlobal(sizeof(TSDeviceManager));
            manager->_reserved = 0;
            return manager;
        }

        private static bool IsDevice(void* handle)
        {
            return (IntPtr)handle == DeviceHandle && SimulatedDevice.IsPlugged;
        }

        public string GetValue(void* handle, string key)
        {
            return IsDevice(handle) ? SimulatedDevice.Get(key) : string.Empty;
        }

        public long GetNumber(void* handle, string key)
        {
            return IsDevice(handle) ? SimulatedDevice.GetNumber(key) : 0;
        }

        public bool GetFlag(void* handle, string key)
        {
            return IsDevice(handle) && SimulatedDevice.GetNumber(key) != 0;
        }

        public string GetMode(void* handle)
        {
            return (IntPtr)handle == DeviceHandle ? SimulatedDevice.Mode : "None";
        }

        /// <summary>
        /// Normal to Recovery; -1 when the device is not in normal mode.
        /// </summary>
        public int EnterRecovery(void* handle)
        {
            return ChangeMode(handle, "Normal", "Recovery");
        }

        /// <summary>
        /// Recovery to Normal; -1 when the device is not in recovery mode.
        /// </summary>
        public int ExitRecovery(void* handle)
        {
            return ChangeMode(handle, "Recovery", "Normal");
        }

        private static int ChangeMode(void* handle, string from, string to)
        {
            if (!IsDevice(handle) || !string.Equals(SimulatedDevice.Mode, from, StringComparison.OrdinalIgnoreCase))
            {
                return -1;
            }
            SimulatedDevice.Set("Mode", to);
            return 0;
        }

        /// <summary>
        /// Reports the device's current mode at once, then every change of it.
        /// </summary>
        public void StartListener(DeviceEventCallback callback)
        {
            _callback = callback;
            if (_listener != null)
            {
                return;
            }
            _listener = new Thread(() =>
            {
                string last = "None";
                while (true)
                {
                    string mode = SimulatedDevice.Mode;
                    if (!string.Equals(mode, last, StringComparison.OrdinalIgnoreCase))
                    {
                        last = mode;
                        try
                        {
                            _callback?.Invoke(mode, DeviceHandle);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    Thread.Sleep(200);
                }
            });
            _listener.IsBackground = true;
            _listener.Start();
        }
    }
}
