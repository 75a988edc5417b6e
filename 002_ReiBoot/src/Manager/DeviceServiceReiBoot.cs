/*
 * Exposes a device manager obtained from SystemContextImpl through IDeviceService and tracks one
 * current device handle and its state. ConnectDevice must run first. It lazily builds an event
 * aggregator that has this object subscribed, initializes the context and starts the device
 * listener. State-change messages then reach Handle, which records the device and raises
 * DeviceModeChangedEvent. The query, recovery and storage methods act on that recorded handle and
 * return -1, false or 0 while there is no manager or handle.
 */
using System;
using System.Threading.Tasks;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Models;
using TS.Implement;
using TS.Framework.Core;

namespace ReiBoot.Manager
{
    #region 新的
    /// <summary>
    /// 设备管理器
    /// </summary>
    public class DeviceServiceReiBoot : DeviceService.IDeviceService, IHandle<DeviceStateChangedMessage>
    {
        public event DeviceService.DeviceModeChangedEventHander DeviceModeChangedEvent;

        protected SystemContextImpl _contextImpl;

        protected DeviceManagerImpl _deviceMgr;

        protected RepairManagerImpl _repairMgr;

        /// <summary>
        /// Unkonw means no device has been adopted yet; while this holds, Handle accepts a message
        /// from any handle.
        /// </summary>
        protected DeviceState _currentMode = DeviceState.Unkonw;

        protected IntPtr _currentDeviceHandle = IntPtr.Zero;

        public DeviceServiceReiBoot()
        {

        }

        /// <summary>
        /// Init can be called repeatedly; each field is created only once, so later calls reuse the
        /// same context and aggregator.
        /// </summary>
        private void Init()
        {
            if (_contextImpl == null)
            {
                IEventAggregator EventAggregator = new EventAggregator();
                // Subscribing before the context is created means the aggregator given to the
                // context already has this handler registered.
                EventAggregator.Subscribe(this);

                _contextImpl = SystemContextImpl.GetInstance(EventAggregator);
                _contextImpl.SimplestToolInitializer();
            }

            if (_deviceMgr == null)
            {
                _deviceMgr = _contextImpl.GetDeviceManager();
            }
        }

        int DeviceService.IDeviceService.ConnectDevice()
        {
            Init();
            // The listener is started on a thread-pool task, but Wait blocks ConnectDevice until
            // StartListener returns; the result is always 0.
            var task = new Task(() =>
            {
                _deviceMgr.StartListener();
            });
            task.Start();
            task.Wait();
            return 0;
        }

        DeviceState DeviceService.IDeviceService.GetCurrentMode()
        {
            return _currentMode;
        }

        int DeviceService.IDeviceService.IntoRecovery()
        {
            // Recovery commands need a handle recorded by an earlier state-change message; without
            // one the result is -1.
            if (_deviceMgr != null && _currentDeviceHandle != IntPtr.Zero)
                return _deviceMgr.IntoDeviceRecovery(_currentDeviceHandle);
            return -1;
        }

        int DeviceService.IDeviceService.OutRecovery()
        {
            if (_deviceMgr != null && _currentDeviceHandle != IntPtr.Zero)
                return _deviceMgr.OutDeviceRecovery(_currentDeviceHandle);
            return -1;
        }

        public bool IsTrusted()
        {
            if (_deviceMgr != null && _currentDeviceHandle != IntPtr.Zero)
                return _deviceMgr.IsDeviceTrust(_currentDeviceHandle);
            return false;
        }

        public bool IsDeviceActived()
        {
            if (_deviceMgr != null && _currentDeviceHandle != IntPtr.Zero)
                return _deviceMgr.IsDeviceActived(_currentDeviceHandle);
            return false;
        }

        public bool IsDeviceLocked()
        {
            if (_deviceMgr != null && _currentDeviceHandle != IntPtr.Zero)
                return _deviceMgr.IsDeviceLocked(_currentDeviceHandle);
            return false;
        }

        public bool IsDevicePasswordProtected()
        {
            if (_deviceMgr != null && _currentDeviceHandle != IntPtr.Zero)
                return _deviceMgr.IsDevicePasswordProtected(_currentDeviceHandle);
            return false;
        }

        public long GetDeviceStorageSpace()
        {
            try
            {
                if (_currentDeviceHandle != IntPtr.Zero && _contextImpl != null)
                {
                    DeviceInfoManagerImpl deviceInfo = _contextImpl.GetDeviceInfo(_currentDeviceHandle);
                    // The total is the data capacity plus the system capacity, for example 100 +
                    // 20 = 120; with no device or on any exception the result is 0.
                    return deviceInfo.TotalDataCapacity + deviceInfo.TotalSystemCapacity;
                }
            }
            catch
            {
            }
            return 0;
        }

        public long GetUsedDeviceSpace()
        {
            try
            {
                if (_currentDeviceHandle != IntPtr.Zero && _contextImpl != null)
                {
                    DeviceInfoManagerImpl deviceInfo = _contextImpl.GetDeviceInfo(_currentDeviceHandle);
                    // Used space counts the whole system capacity plus the data in use, for
                    // example 100 + 20 - 40 = 80.
                    return deviceInfo.TotalDataCapacity + deviceInfo.TotalSystemCapacity - deviceInfo.TotalDataAvailable;
                }
            }
            catch (System.Exception)
            {
            }
            return 0;
        }

        public long GetExpectedBackupSize()
        {
            try
            {
                if (_currentDeviceHandle != IntPtr.Zero && _contextImpl != null)
                {
                    DeviceInfoManagerImpl deviceInfo = _contextImpl.GetDeviceInfo(_currentDeviceHandle);
                    // Only the data partition is counted, for example 100 - 40 = 60 for a capacity
                    // of 100 with 40 free.
                    return deviceInfo.TotalDataCapacity - deviceInfo.TotalDataAvailable;
                }
            }
            catch
            {
            }
            return 0;
        }

        int DeviceService.IDeviceService.ReadRestoreLogCode(string ecid, bool isFinished)
        {
            // The repair manager is fetched again on each call, and -99 is returned when the
            // context gives none; _contextImpl exists only after ConnectDevice has run Init.
            _repairMgr = _contextImpl.GetRepairManager();
            int clientLogCode = -99;
            if (_repairMgr != null)
            {
                clientLogCode = _repairMgr.ReadRestoreLogCode(ecid, isFinished);
            }
            return clientLogCode;
        }

        public int ReadRestoreNeedSpace(string ecid)
        {
            _repairMgr = _contextImpl.GetRepairManager();
            int NeedSpace = -99;
            if (_repairMgr != null)
            {
                NeedSpace = _repairMgr.ReadNeedSpace(ecid);
            }
            return NeedSpace;
        }

        void IHandle<DeviceStateChangedMessage>.Handle(DeviceStateChangedMessage message)
        {
            // Device info is looked up before the filter below, so it is fetched even for messages
            // that end up ignored.
            DeviceInfoManagerImpl deviceInfo = _contextImpl.GetDeviceInfo(message.DeviceHandle);
            var deviceHandle = (IntPtr)message.DeviceHandle;
            // For example, once device A is recorded in Recovery, messages for device B are
            // dropped; a message for A with state Unkonw clears the lock so that B can be adopted
            // next.
            if (_currentMode != DeviceState.Unkonw && _currentDeviceHandle != deviceHandle)
            {
                return;
            }
            _currentMode = message.DeviceState;
            _currentDeviceHandle = deviceHandle;

            // The event arguments carry the new state, the raw handle and the device info looked
            // up above.
            var cArgs = new DeviceService.DeviceModeChangedArgs();
            cArgs.Mode = message.DeviceState;
            cArgs.DeviceHandle = message.DeviceHandle;
            cArgs.Device = deviceInfo;
            DeviceModeChangedEvent?.Invoke(this, cArgs);
        }

        protected bool CheckIsMacDevice(string productType)
        {
            bool res = false;
            if (!string.IsNullOrEmpty(productType))
            {
                // The match is a case-insensitive substring test, so "MacBookPro" or "iBridge2,1"
                // gives true; a null or empty value gives false.
                if (productType.IndexOf("Mac", StringComparison.InvariantCultureIgnoreCase) >=0 || productType.IndexOf("iBridge", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    res = true;
                }
            }
            return res;
        }

        public void UpdateJsonDevInfo()
        {
            if (_deviceMgr != null)
            {
                _deviceMgr.UpdateJsonDevInfo();
            }
        }
    }
    #endregion
}
