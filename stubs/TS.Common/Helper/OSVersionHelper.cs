// Stand-in for the maker's TS.Common helpers: whether the program runs on a Windows it supports
// (Windows 7, 6.1, or later).
using System;

namespace TS.Common.Helper
{
    public static class OSVersionHelper
    {
        public static bool ISSupportOSVersion()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version >= new Version(6, 1);
        }
    }
}
