/*
 * Gathers firmware for the upgrade and downgrade paths by merging several sources into one list.
 * The firmware service's beta entries come first, followed by its common entries, and then entries
 * from whichever of the release index and the catalogue service first returns anything. A later
 * entry is added only when the list holds no entry whose version matches ignoring case. Only the
 * list form is supported; GetFirmwareInfo throws.
 */
using AppService;
using Newtonsoft.Json;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Models;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ReiBoot.Manager.Firmware
{
    public class MultipleFirmwareServiceImpl : IFirmwareService
    {
        /// <summary>
        /// Fallback sources, filled by Init and tried in order.
        /// </summary>
        private List<IFirmwareService> _firmwareServices;

        /// <summary>
        /// The true instance queries the beta endpoint; the false instance queries the common
        /// endpoint.
        /// </summary>
        private TSFirmwareServiceImpl _tsFirmwareServiceImpl = new TSFirmwareServiceImpl(true);
        private TSFirmwareServiceImpl _tsOfficialFirmwareServiceImpl = new TSFirmwareServiceImpl(false);

        public MultipleFirmwareServiceImpl()
        {
            Init();
        }

        protected void Init()
        {
            _firmwareServices = new List<IFirmwareService>();

            IpswMeFirmwareServiceImpl ipswMeFirmwareServiceImpl = new IpswMeFirmwareServiceImpl();
            // This catalogue service instance keeps its own cache, separate from the one in
            // FirmwareInfoMgr's default source list.
            OfficialFirmwareServiceImpl officialFirmwareServiceImpl = new OfficialFirmwareServiceImpl();

            _firmwareServices.Add(ipswMeFirmwareServiceImpl);
            _firmwareServices.Add(officialFirmwareServiceImpl);
        }

        public FirmwareInfo GetFirmwareInfo(string deviceType, string ecid)
        {
            throw new NotSupportedException();
        }

        public List<FirmwareInfo> GetFirmwareInfos(string deviceType, string ecid)
        {
            List<FirmwareInfo> infos = new List<FirmwareInfo>();

            var tempInfos = _tsFirmwareServiceImpl.GetFirmwareInfos(deviceType, ecid);

            if (tempInfos != null && tempInfos.Count > 0)
            {
                infos.AddRange(tempInfos);
            }

            foreach (var info in _tsOfficialFirmwareServiceImpl.GetFirmwareInfos(deviceType, ecid))
            {
                // Example: beta gives 16.5 and common gives 16.4 and 16.5, so only 16.4 is added
                // here.
                if (!infos.Exists(x => { return x.Version.Equals(info.Version, StringComparison.InvariantCultureIgnoreCase); }))
                {
                    infos.Add(info);
                }
            }

            foreach (var fService in _firmwareServices)
            {
                var firmwares = fService.GetFirmwareInfos(deviceType, ecid);
                if (firmwares != null && firmwares.Count != 0)
                {
                    foreach (var firmware in firmwares)
                    {
                        if (!infos.Exists(x => { return x.Version.Equals(firmware.Version, StringComparison.InvariantCultureIgnoreCase); }))
                        {
                            infos.Add(firmware);
                        }
                    }

                    // Stops after the first source that returns entries, even if all of its
                    // versions were already present. The catalogue service is therefore asked only
                    // when the release index returns nothing.
                    break;
                }
            }

            return infos;
        }
    }
}
