// Stand-in for the maker's TS.Implement library (device context), a plain stand-in over the
// native device layer's stand-in (reiboot.core) and the device service library. There is one
// context; it publishes on the event aggregator it was last given.
using System;
using reiboot.core.device;
using TS.Framework.Core;

namespace TS.Implement
{
    public unsafe class SystemContextImpl
    {
        private static readonly object _instanceLock = new object();

        private static SystemContextImpl _instance;

        private readonly object _managersLock = new object();

        private IEventAggregator _eventAggregator;

        private TSDeviceManager* _pDeviceMgr;

        private DeviceManagerImpl _deviceMgr;

        private RepairManagerImpl _repairMgr;

        private SystemContextImpl(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public static SystemContextImpl GetInstance(IEventAggregator eventAggregator)
        {
            lock (_instanceLock)
            {
                if (_instance == null)
                {
                    _instance = new SystemContextImpl(eventAggregator);
                }
                else if (eventAggregator != null)
                {
                    _instance._eventAggregator = eventAggregator;
                }
                return _instance;
            }
        }

        internal IEventAggregator EventAggregator
        {
            get
            {
                return _eventAggregator;
            }
        }

        /// <summary>
        /// Creates the native device manager; a second call does nothing.
        /// </summary>
        public void SimplestToolInitializer()
        {
            lock (_managersLock)
            {
                if (_pDeviceMgr == null)
                {
                    _pDeviceMgr = TSDeviceManager.Create();
                    _deviceMgr = new DeviceManagerImpl(this, _pDeviceMgr);
                }
            }
        }

        /// <summary>
        /// Null before SimplestToolInitializer.
        /// </summary>
        public DeviceManagerImpl GetDeviceManager()
        {
            return _deviceMgr;
        }

        /// <summary>
        /// The device's information as it is now (empty values before SimplestToolInitializer or
        /// for a handle that is no device).
        /// </summary>
        public DeviceInfoManagerImpl GetDeviceInfo(IntPtr handle)
        {
            return new DeviceInfoManagerImpl(_pDeviceMgr, (void*)handle);
        }

        public RepairManagerImpl GetRepairManager()
        {
            lock (_managersLock)
            {
                if (_repairMgr == null)
                {
                    _repairMgr = new RepairManagerImpl();
                }
                return _repairMgr;
            }
        }
    }
}
