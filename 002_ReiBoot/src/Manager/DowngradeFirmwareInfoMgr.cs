using ReiBoot.Helper;
using ReiBoot.Models;
using TS.Common.Device;
using TS.Common.Firmware;
using TS.Common.Groups.Firmwares;
using TS.Common.Groups.Products;
using TS.Common.General;
using TS.Common.Device.iBoot;
using TS.Common.Device.iTunes3;
using TS.Common.Groups.Utilities;

namespace ReiBoot.Manager
{
    /// <summary>
    /// 降级使用的固件管理类
    /// </summary>
    class DowngradeFirmwareInfoMgr
    {
        public static DowngradeFirmwareInfoMgr Instance => _instance;

        public FirmwareInfo SelectDowngradeFirmwareInfo { get; set; }

        public DowngradeFirmwareInfoMgr()
        {

        }


        private static DowngradeFirmwareInfoMgr _instance = new DowngradeFirmwareInfoMgr();
    }
}
