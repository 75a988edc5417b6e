/*
 * Works out site and build flags once, in the static constructor, from app config values. The
 * Release value becomes SiteFlag, and IsGaltanix, IsCNSite and IsFreeMacRepair are matched against
 * it case-insensitively. ToolKit and IsMSStore are read as separate boolean settings. Each flag is
 * set in its own try block, so a failure leaves that flag at its initializer value while the
 * others are still computed. The setters are private, so the values cannot change from outside
 * after the class is initialized.
 */
using System;
using TS.Common.Helper;
using TS.Common.RenewBuy;

namespace ReiBoot.Helper
{
    static class SiteHelper
    {
        internal static bool IsCNSite
        {
            get;
            private set;
        } = false;

        internal static string SiteFlag
        {
            get;
            private set;
        } = "ts";

        internal static bool IsGaltanix
        {
            get;
            private set;
        } = false;

        internal static bool IsToolKitSubprogram
        {
            get;
            private set;
        } = false;

        internal static bool IsFreeMacRepair
        {
            get;
            private set;
        } = false;

        internal static bool IsMSStore
        {
            get;
            private set;
        } = false;

        static SiteHelper()
        {
            try
            {
                // If reading Release throws, the site from the shared AppConfig component is used
                // instead.
                SiteFlag = ConfigHelper.GetAppConfig("Release");
            }
            catch (Exception exp)
            {
                log4net.LogManager.GetLogger("loginfo").Info("SiteHelper init Exception, ===== " + exp.Message);

                SiteFlag = AppService.Component.Components.AppConfig.Site;
            }

            try
            {
                // A null SiteFlag makes Equals throw here and in the next two blocks. Each catch
                // logs the error and leaves its flag false.
                if (SiteFlag.Equals("any", StringComparison.InvariantCultureIgnoreCase))
                {
                    IsGaltanix = true;
                }
                else
                {
                    IsGaltanix = false;
                }
            }
            catch (Exception exp)
            {
                log4net.LogManager.GetLogger("loginfo").Info("SiteHelper init Exception, ===== " + exp.Message);
            }

            try
            {
                // Both "tscn" and "nxz" count as CN sites. LinkHelper.JumpBuy uses this flag to
                // decide whether the embedded purchase dialog is allowed.
                if (SiteFlag.Equals("tscn", StringComparison.InvariantCultureIgnoreCase) ||
                    SiteFlag.Equals("nxz", StringComparison.InvariantCultureIgnoreCase))
                {
                    IsCNSite = true;
                }
                else
                {
                    IsCNSite = false;
                }
            }
            catch(Exception exp)
            {
                log4net.LogManager.GetLogger("loginfo").Info("SiteHelper init Exception, ===== " + exp.Message);
            }

            try
            {
                // The five listed values enable free Mac repair. Any other Release value, such as
                // an unknown site name, disables it.
                if (SiteFlag.Equals("ts", StringComparison.InvariantCultureIgnoreCase) ||
                    SiteFlag.Equals("tscn", StringComparison.InvariantCultureIgnoreCase) ||
                    SiteFlag.Equals("nxz", StringComparison.InvariantCultureIgnoreCase) ||
                    SiteFlag.Equals("any", StringComparison.InvariantCultureIgnoreCase) ||
                    SiteFlag.Equals("rb", StringComparison.InvariantCultureIgnoreCase))
                {
                    IsFreeMacRepair = true;
                }
                else
                {
                    IsFreeMacRepair = false;
                }
            }
            catch (Exception exp)
            {
                log4net.LogManager.GetLogger("loginfo").Info("SiteHelper IsFreeMacRepair init Exception, ===== " + exp.Message);
            }

            try
            {
                string isToolKitSubprogram = ConfigHelper.GetAppConfig("ToolKit");
                if (string.IsNullOrEmpty(isToolKitSubprogram))
                {
                    IsToolKitSubprogram = false;
                }

                bool is_ToolKitSubprogram = false;
                // TryParse accepts only true or false, in any case and with surrounding spaces.
                // Any other text keeps the false default.
                if (Boolean.TryParse(isToolKitSubprogram, out is_ToolKitSubprogram))
                {
                    IsToolKitSubprogram = is_ToolKitSubprogram;
                }
            }
            catch (Exception exp)
            {
                log4net.LogManager.GetLogger("loginfo").Info("SiteHelper init IsToolKitSubprogram Exception, ===== " + exp.Message);
            }

            try
            {
                string isMSStore = ConfigHelper.GetAppConfig("IsMSStore");
                if (string.IsNullOrEmpty(isMSStore))
                {
                    IsMSStore = false;
                }

                bool is_MSStore = false;
                // Uses the same parsing rule as ToolKit: "True" sets the flag, while values such
                // as "1" or "yes" leave it false.
                if (Boolean.TryParse(isMSStore, out is_MSStore))
                {
                    IsMSStore = is_MSStore;
                }
            }
            catch (Exception exp)
            {
                log4net.LogManager.GetLogger("loginfo").Info("SiteHelper init IsMSStore Exception, ===== " + exp.Message);
            }
        }
    }
}
