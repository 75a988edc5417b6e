/*
 * Event argument that carries one DeviceState value to subscribers, set at construction.
 */
using System;

namespace ReiBoot.Manager
{
    public class DeviceModeEventArg : EventArgs
    {
        public DeviceState State { get; set; }

        public DeviceModeEventArg(DeviceState state)
        {
            State = state;
        }
    }
}
