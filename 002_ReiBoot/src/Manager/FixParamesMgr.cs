/*
 * Holds the settings of one repair, such as device kind, deep-repair flag, local firmware file,
 * firmware version and device type, in a process-wide singleton. Pages can set and read these
 * values without passing them along. A static helper turns a device name into an AppleDevice
 * value.
 */
using ReiBoot.Enum;
using System;

namespace ReiBoot.Manager
{
    class FixParamesMgr
    {
        private static readonly object _lock = new object();
        private static FixParamesMgr _instance;

        public AppleDevice CurrentAppleDeviceType { get; set; }
        public bool IsDeepRepair { get; set; }
        public bool IsLocalFile { get; set; }
        public string FirmwareFile { get; set; }
        public string FirmwareVersion { get; set; }
        public string DeviceType { get; set; }

        /// <summary>
        /// Double-checked locking: the inner null check stops two threads from each creating an
        /// instance.
        /// </summary>
        public static FixParamesMgr Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_lock)
                    {
                        if (null == _instance)
                        {
                            _instance = new FixParamesMgr();
                        }
                    }
                }

                return _instance;
            }
        }

        private FixParamesMgr()
        {
        }

        #region PublicMethod

        /// <summary>
        /// The checks run in the order iphone, ipod, ipad as case-insensitive substrings, and the
        /// first match wins. Null or empty input gives iPhone, and any other text gives AppleTV.
        /// For example, "iPad8,1" gives iPad and "Watch3" gives AppleTV.
        /// </summary>
        public static AppleDevice String2AppleDeviceType(string device)
        {
            var ret = AppleDevice.iPhone;
            if (string.IsNullOrEmpty(device))
            {
                return ret;
            }

            if (-1 != device.IndexOf("iphone", StringComparison.InvariantCultureIgnoreCase))
            {
                ret = AppleDevice.iPhone;
            }
            else if (-1 != device.IndexOf("ipod", StringComparison.InvariantCultureIgnoreCase))
            {
                ret = AppleDevice.iPod;
            }
            else if (-1 != device.IndexOf("ipad", StringComparison.InvariantCultureIgnoreCase))
            {
                ret = AppleDevice.iPad;
            }
            else
            {
                ret = AppleDevice.AppleTV;
            }

            return ret;
        }

        #endregion PublicMethod
    }
}
