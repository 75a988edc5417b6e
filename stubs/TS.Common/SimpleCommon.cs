// Stand-in for the maker's TS.Common library: the program's short way to the link service and
// the product ids. Every call hands on to TSCommon.TSCommon (see links.ini there).
using System;
using System.Globalization;
using TSCommon;

namespace TS.Common
{
    public static class SimpleCommon
    {
        /// <summary>
        /// Raised when the updater is about to install a new version and restart the program.
        /// </summary>
        public static event EventHandler UpdaterInstallWillRelanchHandler
        {
            add { ISTSUpdaterManager.Instance().InstallWillRelanchHandler += value; }
            remove { ISTSUpdaterManager.Instance().InstallWillRelanchHandler -= value; }
        }

        public static int GetPID()
        {
            return TSCommon.TSCommon.Instance().GetPID();
        }

        public static int GetMainPID()
        {
            return TSCommon.TSCommon.Instance().GetMainPID();
        }

        public static void JumpLink(ProductLinkType type, string name)
        {
            TSCommon.TSCommon.Instance().JumpLink(type, name);
        }

        /// <summary>
        /// The address of a link, without opening it (a toolkit host opens it itself).
        /// </summary>
        public static string RequestLink(ProductLinkType type, string name)
        {
            return TSCommon.TSCommon.Instance().RequestLink(type, name);
        }

        public static void ChangedLanguage(CultureInfo culture)
        {
            TSCommon.TSCommon.Instance().ChangedLanguage(culture);
        }
    }
}
