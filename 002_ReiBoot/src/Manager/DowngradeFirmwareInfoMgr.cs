using ReiBoot.Helper;
using ReiBoot.Models;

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
