/*
 * Event payload naming the device state a repair needs; the constructor sets it once and it is
 * read-only afterwards.
 */
using System;

namespace ReiBoot.Message
{
    public class RepairInterrupEventArgs : EventArgs
    {
        public RepairInterrupEventArgs(DeviceState state)
        {
            NeedDeviceState = state;
        }

        public DeviceState NeedDeviceState { get; private set; } = DeviceState.None;
    }
}
