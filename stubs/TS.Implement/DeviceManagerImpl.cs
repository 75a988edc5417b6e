// Stand-in for the maker's TS.Implement library (device context): the device manager over the
// native device layer's stand-in. Handles are the native layer's; the flags are the device's
// values Trusted, Activated, Locked and PasswordProtected (1 or 0).
using System;
using reiboot.core.device;

namespace TS.Implement
{
    public unsafe class DeviceManagerImpl
    {
        private readonly SystemContextImpl _context;

        private readonly TSDeviceManager* _pDeviceMgr;

        private DeviceEventCallback _callback;

        internal DeviceManagerImpl(SystemContextImpl context, TSDeviceManager* pDeviceMgr)
        {
            _context = context;
            _pDeviceMgr = pDeviceMgr;
        }

        /// <summary>
        /// Starts watching the device and returns; from then on a DeviceStateChangedMessage is
        /// published for the device's current mode and for every plug, mode change and unplug.
        /// </summary>
        public void StartListener()
        {
            _callback = OnDeviceEvent;
            _pDeviceMgr->StartListener(_callback);
        }

        /// <summary>
        /// Normal to recovery mode: 0 on success, non-zero otherwise.
        /// </summary>
        public int IntoDeviceRecovery(IntPtr handle)
        {
            return _pDeviceMgr->EnterRecovery((void*)handle);
        }

        /// <summary>
        /// Recovery to normal mode: 0 on success, non-zero otherwise.
        /// </summary>
        public int OutDeviceRecovery(IntPtr handle)
        {
            return _pDeviceMgr->ExitRecovery((void*)handle);
        }

        public bool IsDeviceTrust(IntPtr handle)
        {
            return _pDeviceMgr->GetFlag((void*)handle, "Trusted");
        }

        public bool IsDeviceActived(IntPtr handle)
        {
            return _pDeviceMgr->GetFlag((void*)handle, "Activated");
        }

        public bool IsDeviceLocked(IntPtr handle)
        {
            return _pDeviceMgr->GetFlag((void*)handle, "Locked");
        }

        public bool IsDevicePasswordProtected(IntPtr handle)
        {
            return _pDeviceMgr->GetFlag((void*)handle, "PasswordProtected");
        }

        /// <summary>
        /// Would reload the table of device names after it is downloaded; the simulated device
        /// reads its name from its own file, so there is nothing to reload.
        /// </summary>
        public void UpdateJsonDevInfo()
        {
        }

        private void OnDeviceEvent(string mode, IntPtr handle)
        {
            DeviceState state = DeviceInfoManagerImpl.ToDeviceState(mode);
            _context.EventAggregator?.Publish(new DeviceStateChangedMessage(handle, state));
        }
    }
}
