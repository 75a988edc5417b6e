/*
 * Declares the contract for a device service: connecting a device, entering and leaving recovery,
 * a trust check, the current mode, and reading a restore log code for a given ecid. Mode changes
 * are announced through an event whose arguments carry the new mode, a device handle and a manager
 * object.
 */
using System;
using System.Runtime.InteropServices;

namespace DeviceService
{
    public interface IDeviceService
    {
        Int32 ConnectDevice();

        Int32 IntoRecovery();

        Int32 OutRecovery();

        /// <summary>
        /// The U1 marshaling makes interop callers see this Boolean as a single byte rather than
        /// the default four-byte BOOL.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        Boolean IsTrusted();
        DeviceState GetCurrentMode();

        Int32 ReadRestoreLogCode(String ecid, [MarshalAsAttribute(UnmanagedType.U1)] Boolean isFinished);

        event DeviceModeChangedEventHander DeviceModeChangedEvent;
    }


    public delegate void DeviceModeChangedEventHander(object sender, DeviceModeChangedArgs arg);
    public class DeviceModeChangedArgs : System.EventArgs
    {
        private DeviceState _mode;
        /// <summary>
        /// Typed as ValueType, so a struct handle is stored boxed and null can mean no handle.
        /// </summary>
        private ValueType _deviceHandle;
        private DeviceInfoManagerImpl _deviceMgr;
        public DeviceState Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }

        public ValueType DeviceHandle
        {
            get
            {
                return _deviceHandle;
            }
            set
            {
                _deviceHandle = value;
            }
        }

        public DeviceInfoManagerImpl Device
        {
            get
            {
                return _deviceMgr;
            }
            set
            {
                _deviceMgr = value;
            }
        }

        /// <summary>
        /// Starts with no handle and the NONE state, and Device stays null until a setter assigns
        /// it.
        /// </summary>
        public DeviceModeChangedArgs()
        {
            _deviceHandle = null;
            _mode = DeviceState.ENUM_DEVICE_STATE_NONE;
        }
    }
}
