/*
 * Stub IDeviceService that does no device work and returns fixed results, with every member
 * virtual so a subclass can override single operations.
 */
using System.Runtime.InteropServices;

namespace DeviceService
{
    class TestDeviceService : DeviceService.IDeviceService
    {
        public virtual int ConnectDevice()
        {
            return 0;
        }

        public virtual int IntoRecovery()
        {
            return 0;
        }

        public virtual int OutRecovery()
        {
            return 0;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsTrusted()
        {
            return false;
        }

        /// <summary>
        /// Always reports NORMAL, so callers of this stub never see a recovery or NONE mode.
        /// </summary>
        public virtual DeviceState GetCurrentMode()
        {
            return DeviceState.ENUM_DEVICE_STATE_NORMAL;
        }

        public virtual int ReadRestoreLogCode(string ecid, [MarshalAs(UnmanagedType.U1)] bool isFinished)
        {
            return 0;
        }

        public virtual event DeviceModeChangedEventHander DeviceModeChangedEvent;

        /// <summary>
        /// The null check skips the call when nobody has subscribed; otherwise every handler gets
        /// the given sender and args.
        /// </summary>
        protected virtual void raise_DeviceModeChangedEvent(object sender, DeviceService.DeviceModeChangedArgs args)
        {
            if ((this.DeviceModeChangedEvent != null))
            {
                this.DeviceModeChangedEvent(sender, args);
            }
        }
    }
}
