/*
 * Records user operations as web-log entries and reads operating system details through WMI.
 * WriteWebLog combines the operation code and optional parameter with the current language,
 * product, site, version and registered name, then passes the entry to the web-log wrapper.
 * SendPCCategoryToGA queries the OS caption and language code.
 */
using ReiBoot.Manager;
using System;
using System.Globalization;
using System.Linq;
using System.Management;
using WebLogWrapper;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Configuration.Install;

namespace ReiBoot.Helper
{
    public class WebLogHelper
    {
        // Methods
        public static void WriteWebLog(UserOperation op_id, string param = null)
        {
            // Every field except OP_ID and Param is read from singleton helpers at call time, so
            // each entry reflects the language and version current when it is logged; Activity_ID
            // and Version_ID are fixed constants.
            CWebLogWrapper.GetInstance().AddUserLog(new WebLogInfo { Activity_ID = 0, Language_ID = LanguageHelper.GetInstance().CurrentLCID, OP_ID = (int)op_id, Product_ID = VersionManager.GetInstance().CurrentVersion.ProductID, Reg_Email = RegisterHelper.GetInstance().GetRegisterName(), Site_ID = VersionManager.GetInstance().CurrentVersion.SiteID, Version = VersionManager.GetInstance().CurrentVersion.Version, Version_ID = 0xac, Param = param });
        }

        public static void SendPCCategoryToGA(string version)
        {
            // FirstOrDefault yields null when the query returns no instance.
            object osCaption = (from x in (from ManagementObject x in new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem").Get()
                                select x.GetPropertyValue("Caption"))
                           select x).FirstOrDefault<object>();
            object osLanguage = (from x in (from ManagementObject x in new ManagementObjectSearcher("SELECT OSLanguage FROM Win32_OperatingSystem").Get()
                                select x.GetPropertyValue("OSLanguage"))
                           select x).FirstOrDefault<object>();
            // OSLanguage is a numeric language identifier, which is turned into a CultureInfo to
            // get its English name.
            CultureInfo info = CultureInfo.GetCultureInfo(Convert.ToInt32(osLanguage));
            string languageName = info.EnglishName;
            int ID = -1;
        }
    }
}
