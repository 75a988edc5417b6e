/*
 * Holds the settings chosen for a repair or downgrade run: device type, deep or standard mode,
 * local or downloaded firmware, firmware path and version, and the matched firmware info. Two
 * private instances exist, one for both downgrade functions and one for every other function.
 * CurParames picks between them from the current function type each time it is read, so values
 * written in one flow are not seen from the other. A static helper maps a device name string to an
 * AppleDevice value.
 */
using AppService;
using AppService.Component;
using AppService.Core;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Models;
using System;
using TS.Common.Helper;


namespace ReiBoot.Manager
{
    internal class ParamesMgr
    {
        /// <summary>
        /// Both instances are built when the class is first used, so CurParames never returns null.
        /// </summary>
        private static ParamesMgr _fixParames = new ParamesMgr();
        private static ParamesMgr _downgradeParames = new ParamesMgr();
        /// <summary>
        /// 当前的功能需要的参数
        /// </summary>
        public static ParamesMgr CurParames
        {
            get
            {
                ParamesMgr result;
                // The default branch covers every function other than the two downgrade ones, so
                // repair, reset and upgrade flows all share the first instance.
                switch (ProductFunctionHelper.CurFunctionType)
                {
                    default:
                        result = _fixParames;
                        break;
                    case ProductFunction.MacDowngrade:
                    case ProductFunction.iOSDowngrade:
                        result = _downgradeParames;
                        break;
                }
                return result;
            }
        }
        /// <summary>
        /// 设备类型
        /// </summary>
        public AppleDevice CurrentAppleDeviceType { get; set; }
        /// <summary>
        /// 是否需要深度修复
        /// </summary>
        public bool IsDeepRepair { get; set; }
        /// <summary>
        /// 是否本地固件
        /// </summary>
        public bool IsLocalFile { get; set; }

        /// <summary>
        /// 固件文件
        /// </summary>
        public String FirmwareFile { get; set; }
        public String FirmwareVersion { get; set; }
        /// <summary>
        /// 设备类型
        /// </summary>
        public String DeviceType { get; set; }
        /// <summary>
        /// 设备ProductVersion
        /// </summary>
        public String ProductVersion { get; set; }

        /// <summary>
        /// 当前设备的固件信息
        /// </summary>
        public FirmwareInfo CurrentDeviceFirmwareVersion { get; set; }

        private ParamesMgr()
        {
        }

        #region Utils
        /// <summary>
        /// 将字符串对应的设备类型
        /// </summary>
        public static AppleDevice String2AppleDeviceType(String device)
        {
            // Null or empty input keeps this iPhone default.
            AppleDevice result = AppleDevice.iPhone;

            if (!string.IsNullOrEmpty(device))
            {
                // Each test is a case-insensitive substring search, tried in this order, and the
                // first hit wins. For example, "iPad8,1" contains "ipad" and gives iPad, and
                // "MacBookPro18,3" gives Mac. A non-empty name matching none of the five words
                // falls through to AppleTV.
                if (-1 != device.IndexOf("iphone", StringComparison.InvariantCultureIgnoreCase))
                {
                    result = AppleDevice.iPhone;
                }
                else if (-1 != device.IndexOf("ipod", StringComparison.InvariantCultureIgnoreCase))
                {
                    result = AppleDevice.iPod;
                }
                else if (-1 != device.IndexOf("ipad", StringComparison.InvariantCultureIgnoreCase))
                {
                    result = AppleDevice.iPad;
                }
                else if (-1 != device.IndexOf("mac", StringComparison.InvariantCultureIgnoreCase))
                {
                    result = AppleDevice.Mac;
                }
                else if (-1 != device.IndexOf("watch", StringComparison.InvariantCultureIgnoreCase))
                {
                    result = AppleDevice.Watch;
                }
                else
                {
                    result = AppleDevice.AppleTV;
                }
            }
            return result;
        }
        #endregion
    }
}
