// Stand-in for the maker's old native device library (recovery.dll, wrapped by SoftWareLogWrapper):
// a device is not rebuilt; this plain stand-in answers for the one simulated device of
// stubs/ReiBootCore and reports its plugging and mode changes.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using reiboot.core.device;

namespace SoftWareLogWrapper
{
    public static unsafe class recoverydll
    {
        public delegate int DelegateMode_callback_t(int mode, int devHandle);

        public enum iphone_mode
        {
            NORMAL_UNKNOWN = 0,
            NORMAL_CONNECTED = 1,
            NORMAL_DISCONNECTED = 2,
            RECOVERY_CONNECTED = 3,
            DFU_CONNECTED = 4,
            /// <summary>
            /// A device in recovery or DFU mode went away.
            /// </summary>
            RECOVERY_DISCONNECTED = 6
        }

        /// <summary>
        /// Value buffers are at least this long, as callers copy fixed-size blocks from them.
        /// </summary>
        private const int MinValueSize = 64;

        private static readonly int DeviceHandle = TSDeviceManager.DeviceHandle.ToInt32();

        private static readonly object _lock = new object();

        private static readonly HashSet<IntPtr> _values = new HashSet<IntPtr>();

        private static TSDeviceManager* _manager;

        private static DelegateMode_callback_t _callback;

        private static Thread _listener;

        public static int modification_init()
        {
            lock (_lock)
            {
                if (_manager == null)
                {
                    _manager = TSDeviceManager.Create();
                }
            }
            return 0;
        }

        /// <summary>
        /// Reports the device's current state at once, then every plugging and mode change
        /// (a mode change is the old mode's disconnection, then the new mode's connection).
        /// </summary>
        public static int device_connect(DelegateMode_callback_t callback)
        {
            modification_init();
            lock (_lock)
            {
                _callback = callback;
                if (_listener != null)
                {
                    return 0;
                }
                _listener = new Thread(Listen) { IsBackground = true };
                _listener.Start();
            }
            return 0;
        }

        /// <summary>
        /// Fills values[0..count-1] with zero-terminated UTF-8 copies of the device's values for
        /// the keys ("ProductVersion" is the system version); IntPtr.Zero for an unknown key.
        /// Free them with FreeDeviceInfo. -1 when the device is not there.
        /// </summary>
        public static int GetDeviceInfo(int handle, string[] keys, int count, IntPtr[] values)
        {
            modification_init();
            if (handle != DeviceHandle || !SimulatedDevice.IsPlugged)
            {
                return -1;
            }
            for (int i = 0; i < count && i < keys.Length && i < values.Length; i++)
            {
                string key = keys[i] == "ProductVersion" ? "OSVersion" : keys[i];
                string value = string.IsNullOrEmpty(key) ? string.Empty : _manager->GetValue((void*)handle, key);
                values[i] = string.IsNullOrEmpty(value) ? IntPtr.Zero : AllocValue(value);
            }
            return 0;
        }

        /// <summary>
        /// Frees the buffers GetDeviceInfo gave; other pointers are left alone.
        /// </summary>
        public static void FreeDeviceInfo(IntPtr[] values, int count)
        {
            lock (_lock)
            {
                for (int i = 0; i < count && i < values.Length; i++)
                {
                    if (_values.Remove(values[i]))
                    {
                        Marshal.FreeHGlobal(values[i]);
                        values[i] = IntPtr.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// Normal to recovery mode; -1 when the device is not in normal mode.
        /// </summary>
        public static int intorecovery(int handle)
        {
            modification_init();
            return _manager->EnterRecovery((void*)handle);
        }

        /// <summary>
        /// Recovery to normal mode; -1 when the device is not in recovery mode.
        /// </summary>
        public static int outrecovery(int handle)
        {
            modification_init();
            return _manager->ExitRecovery((void*)handle);
        }

        /// <summary>
        /// The simulated device is on USB.
        /// </summary>
        public static bool IsWiFiConnect(int handle)
        {
            return false;
        }

        private static IntPtr AllocValue(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            int size = Math.Max(bytes.Length + 1, MinValueSize);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.Copy(new byte[size], 0, buffer, size);
            Marshal.Copy(bytes, 0, buffer, bytes.Length);
            lock (_lock)
            {
                _values.Add(buffer);
            }
            return buffer;
        }

        private static void Listen()
        {
            iphone_mode last = iphone_mode.NORMAL_UNKNOWN;
            while (true)
            {
                iphone_mode current = ToMode(_manager->GetMode((void*)DeviceHandle));
                if (current != last)
                {
                    if (last != iphone_mode.NORMAL_UNKNOWN)
                    {
                        Report(last == iphone_mode.NORMAL_CONNECTED ? iphone_mode.NORMAL_DISCONNECTED : iphone_mode.RECOVERY_DISCONNECTED);
                    }
                    if (current != iphone_mode.NORMAL_UNKNOWN)
                    {
                        Report(current);
                    }
                    last = current;
                }
                Thread.Sleep(200);
            }
        }

        private static void Report(iphone_mode mode)
        {
            try
            {
                _callback?.Invoke((int)mode, DeviceHandle);
            }
            catch (Exception)
            {
            }
        }

        private static iphone_mode ToMode(string mode)
        {
            switch ((mode ?? string.Empty).ToLowerInvariant())
            {
                case "normal":
                    return iphone_mode.NORMAL_CONNECTED;
                case "recovery":
                    return iphone_mode.RECOVERY_CONNECTED;
                case "dfu":
                    return iphone_mode.DFU_CONNECTED;
                default:
                    return iphone_mode.NORMAL_UNKNOWN;
            }
        }
    }
}
