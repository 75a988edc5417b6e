/*
 * Caches firmware lists per device type, filled from an ordered list of sources and read back for
 * the device selected with ChangeDevice. PreloadFirmwareInfo fetches only when nothing is cached
 * for the device yet. UpdateFirmwareInfo asks the sources in order and stores the first non-empty
 * answer, replacing any earlier entry.
 */
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Manager.Firmware;
using ReiBoot.Models;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ReiBoot.Manager.FirmwareInfoMgr
{
    public class FirmwareInfoMgrImpl : IFirmwareInfoMgr
    {
        private List<IFirmwareService> _firmwareServices;
        /// <summary>
        /// Keyed by device type. An entry exists only after some source returned entries for that
        /// device.
        /// </summary>
        private Dictionary<string, List<FirmwareInfo>> _infosDic = new Dictionary<string, List<FirmwareInfo>>();
        private string _deviceType = string.Empty;

        public FirmwareInfoMgrImpl(List<IFirmwareService> services)
        {
            _firmwareServices = services;
        }

        /// <summary>
        /// Null until the device set by ChangeDevice has been loaded.
        /// </summary>
        public List<FirmwareInfo> CurrentDeviceFirmwareInfos
        {
            get
            {
                List<FirmwareInfo> ret = null;
                if (_infosDic.ContainsKey(_deviceType))
                {
                    ret = _infosDic[_deviceType];
                }

                return ret;
            }
        }

        public void ChangeDevice(string deviceType)
        {
            _deviceType = deviceType;
        }

        public bool HasDeviceFirmwareInfo(string deviceType)
        {
            return _infosDic.ContainsKey(deviceType);
        }

        public void UpdateFirmwareInfo(string deviceType, string ecid)
        {
            DateTime startTime = DateTime.Now;
            foreach (IFirmwareService fService in _firmwareServices)
            {
                var infos = fService.GetFirmwareInfos(deviceType, ecid);
                if (infos != null && infos.Count > 0)
                {
                    #region 先暂时删除最新版本号 11.0.1
                    if (infos != null)
                    {
                        // Walks backwards so a removal does not shift items not yet visited. A
                        // source that returns only 11.1 leaves an empty list that is still stored,
                        // and later sources are not tried.
                        for (int i = infos.Count - 1; i >= 0; i--)
                        {
                            if (infos[i].Version == "11.0.1" || infos[i].Version == "11.1")
                            {
                                infos.Remove(infos[i]);
                            }
                        }
                    }
                    #endregion

                    lock(_infosDic)
                    {
                        _infosDic[deviceType] = infos;
                        break;
                    }
                }
            }
            double elapsedMs = (DateTime.Now - startTime).TotalMilliseconds;
            double minDurationMs = 1000;
            // The call always lasts at least one second: finishing in 300 ms adds a 700 ms sleep.
            if (elapsedMs < minDurationMs)
            {
                Thread.Sleep((int)(minDurationMs - elapsedMs));
            }
        }

        public void PreloadFirmwareInfo(string deviceType, string ecid)
        {
            // Locks the instance so two preloads cannot both fetch at once. Empty device types and
            // devices already cached return immediately.
            lock (this)
            {
                if (string.IsNullOrEmpty(deviceType))
                {
                    return;
                }
                if (HasDeviceFirmwareInfo(deviceType))
                {
                    return;
                }
                UpdateFirmwareInfo(deviceType, ecid);
            }
        }
    }
}
