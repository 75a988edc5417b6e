using ReiBoot.Helper;
using ReiBoot.Models;

namespace ReiBoot.Manager
{
    /// <summary>
    /// 降级使用的固件管理类
    /// </summary>
    class DowngradeFirmwareInfoMgr
    {
        /// <summary>
        /// Holds no state of its own. The selection reads and writes through to
        /// ParamesMgr.CurParames, so replacing CurParames changes it.
        /// </summary>
        public static DowngradeFirmwareInfoMgr Instance => _instance;

        /// <summary>
        /// The selection is the current function's firmware in ParamesMgr, so a page outside the
        /// downgrade chain (DownloadFailedVM) reads the firmware of the repair in progress.
        /// </summary>
        public FirmwareInfo SelectDowngradeFirmwareInfo
        {
            get => ParamesMgr.CurParames.CurrentDeviceFirmwareVersion;
            set => ParamesMgr.CurParames.CurrentDeviceFirmwareVersion = value;
        }

        public DowngradeFirmwareInfoMgr()
        {

        }


        private static DowngradeFirmwareInfoMgr _instance = new DowngradeFirmwareInfoMgr();
    }
}
