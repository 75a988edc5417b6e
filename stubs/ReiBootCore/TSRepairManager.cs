// Stand-in for the native repair manager (reiboot.core.repair): the simulated device's last
// restore log code and the space its last restore needed.
using System;
using System.Runtime.InteropServices;
using reiboot.core.device;

namespace reiboot.core.repair
{
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct TSRepairManager
    {
        private int _reserved;

        public static TSRepairManager* Create()
        {
            TSRepairManager* manager = (TSRepairManager*)Marshal.AllocHGlobal(sizeof(TSRepairManager));
            manager->_reserved = 0;
            return manager;
        }

        private static bool IsDevice(string ecid)
        {
            return !string.IsNullOrEmpty(ecid) && string.Equals(SimulatedDevice.Get("ECID"), ecid, StringComparison.OrdinalIgnoreCase);
        }

        public int ReadRestoreLogCode(string ecid, bool isFinished)
        {
            return IsDevice(ecid) ? (int)SimulatedDevice.GetNumber("RestoreLogCode") : -1;
        }

        public int ReadNeedSpace(string ecid)
        {
            return IsDevice(ecid) ? (int)SimulatedDevice.GetNumber("NeedSpace") : 0;
        }
    }

    /// <summary>
    /// The native callback block the repair manager is given (24 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct DeviceRepairCallback
    {
        public IntPtr Progress;
        public IntPtr Finished;
        public IntPtr Context;
    }
}
