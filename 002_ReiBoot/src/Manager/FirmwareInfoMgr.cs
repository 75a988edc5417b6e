/*
 * Keeps a process-wide cache of FirmwareInfo keyed by device type and fills it from a
 * FirmwareService. ChangeDevice sets the current key. UpdateFirmwareInfo fetches and stores the
 * entry for that key, and CurrentDeviceFirmwareVersion reads it back, so ChangeDevice has to come
 * first for both to use the intended type. PreloadFirmwareInfo fills the entry for any given type
 * ahead of time. All writes lock the dictionary itself.
 */
using AppService.Core;
using TS.Native;
using System.Collections.Generic;

namespace ReiBoot.Manager
{
    internal class FirmwareInfoMgr
    {
        /// <summary>
        /// Created lazily by Instance and then shared by every caller.
        /// </summary>
        private static FirmwareInfoMgr _instance = null;
        private static object _lockObj = new object();

        public static FirmwareInfoMgr Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_lockObj)
                    {
                        // The second null check inside the lock stops two threads that both saw
                        // null from each creating an instance.
                        if (null == _instance)
                        {
                            _instance = new FirmwareInfoMgr();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// A refresh replaces a device type's entry; entries are never removed.
        /// </summary>
        private Dictionary<string, FirmwareInfo> _firmwareInfoDic = new Dictionary<string, FirmwareInfo>();
        FirmwareService _firmwareService = new FirmwareService();
        /// <summary>
        /// This is the shared current key read by UpdateFirmwareInfo and
        /// CurrentDeviceFirmwareVersion.
        /// </summary>
        private string _deviceType = string.Empty;
        
        protected FirmwareInfoMgr()
        {
        }

        public void ChangeDevice(string deviceType)
        {
            _deviceType = deviceType;
        }

        /// <summary>
        /// Refetches even when an entry is already cached. A null result from the service leaves
        /// any older entry in place.
        /// </summary>
        public void UpdateFirmwareInfo()
        {
            FirmwareInfo firmwareInfo = _firmwareService.GetFirmwareInfo(_deviceType);
            if (null != firmwareInfo)
            {
                lock (_firmwareInfoDic)
                {
                    _firmwareInfoDic[_deviceType] = firmwareInfo;
                }
            }
        }

        /// <summary>
        /// Returns null when the current device type has no cached entry.
        /// </summary>
        public FirmwareInfo CurrentDeviceFirmwareVersion
        {
            get
            {
                FirmwareInfo firmwareInfo = null;
                if (_firmwareInfoDic.ContainsKey(_deviceType))
                {
                    firmwareInfo = _firmwareInfoDic[_deviceType];
                }
                return firmwareInfo;
            }
        }

        /// <summary>
        /// Returns early for a null or empty type, which also keeps the ContainsKey call below from
        /// getting a null key. It fetches only when nothing is cached, so repeated calls for one
        /// type cost one service call.
        /// </summary>
        public void PreloadFirmwareInfo(string deviceType)
        {
            if (string.IsNullOrEmpty(deviceType))
            {
                return;
            }
            if (!HasDeviceFirmwareInfo(deviceType))
            {
                FirmwareInfo firmwareInfo = _firmwareService.GetFirmwareInfo(deviceType);
                if (null != firmwareInfo)
                {
                    lock (_firmwareInfoDic)
                    {
                        _firmwareInfoDic[deviceType] = firmwareInfo;
                    }
                }
            }
        }

        public bool HasDeviceFirmwareInfo(string deviceType)
        {
            return _firmwareInfoDic.ContainsKey(deviceType);
        }
    }
}
