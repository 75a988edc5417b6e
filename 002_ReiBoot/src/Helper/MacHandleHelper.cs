/*
 * Classifies a device type string with case-insensitive substring tests. Null or empty input
 * returns false from every check.
 */
using System;

namespace ReiBoot.Helper
{
    static class MacHandleHelper
    {
        public static bool CheckIsT2ChipDevice(string deviceType)
        {
            bool ret = false;

            // Any string that contains iBridge2 also contains iBridge, so every device this method
            // accepts also passes IsMacDevice.
            if (!string.IsNullOrEmpty(deviceType) && deviceType.IndexOf("iBridge2", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                ret = true;
            }

            return ret;
        }

        public static bool CheckIsMacChipDevice(string deviceType)
        {
            bool ret = false;

            if (!string.IsNullOrEmpty(deviceType) && deviceType.IndexOf("Mac", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                ret = true;
            }
            return ret;

        }

        public static bool IsMacDevice(string deviceType)
        {
            if (string.IsNullOrEmpty(deviceType))
            {
                return false;
            }
            // Broader than CheckIsMacChipDevice because it also accepts iBridge. For example,
            // "iBridge1" counts as a Mac device here but fails both other checks.
            if (deviceType.IndexOf("Mac", StringComparison.InvariantCultureIgnoreCase) >= 0 || deviceType.IndexOf("iBridge", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                return true;
            }
            return false;
        }
    }
}
