// Stand-in for the maker's TS.Implement library (device context): the message published on the
// event aggregator when a device is plugged in, changes mode or is unplugged (Disconnected).
using System;

namespace TS.Implement
{
    public class DeviceStateChangedMessage
    {
        public DeviceStateChangedMessage(IntPtr deviceHandle, DeviceState deviceState)
        {
            DeviceHandle = deviceHandle;
            DeviceState = deviceState;
        }

        public IntPtr DeviceHandle { get; private set; }

        public DeviceState DeviceState { get; private set; }
    }
}
