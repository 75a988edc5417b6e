/*
 * Tracks the remaining uses for each LimitFunction as counters under a LocalMachine registry key.
 * When created, the shared instance builds the key path and seeds missing counters with their
 * limits. SurplusTryCount reads a counter capped at its limit, and IncreaseUseCount lowers it by
 * one but not below zero.
 */
using System;
using System.IO;
using Microsoft.Win32;
using TS.Common.Helper;

namespace ReiBoot.Helper
{
    internal class limitHelper
    {
        private static readonly object _lock = new object();
        private static limitHelper _instance;
        public static limitHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                            _instance = new limitHelper();
                    }
                }
                return _instance;
            }
        }

        protected string _regKeyPath = string.Empty;

        protected string _siteInfo = string.Empty;

        protected limitHelper()
        {
            _siteInfo = ConfigHelper.GetAppConfig("Release");
            try
            {
                string company = ((System.Reflection.AssemblyCompanyAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyCompanyAttribute), false)).Company;
                string product = ((System.Reflection.AssemblyProductAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyProductAttribute), false)).Product;

                _regKeyPath = Path.Combine("SoftWare", company,
                    _siteInfo, product);
            }
            catch
            {
                // Used when the company or product attribute is absent, because reading a property
                // from the null cast result throws.
                _regKeyPath = Path.Combine("SoftWare", "Peldabex",
                    _siteInfo, "Reiboot");
            }

            foreach (LimitFunction lmf in System.Enum.GetValues(typeof(LimitFunction)))
            {
                string keyName = GetregKeyName(lmf);
                string res = RegistryHelper.GetRegistryData(Registry.LocalMachine, _regKeyPath, keyName);
                // Only absent or empty values are seeded, so a counter that has already run down,
                // even to "0", is kept.
                if (string.IsNullOrEmpty(res))
                {
                    var limitCount = TheVersionLimitCount(lmf);
                    RegistryHelper.SetRegistryData(Registry.LocalMachine, _regKeyPath, keyName, limitCount.ToString());
                }
            }
        }

        protected static string GetregKeyName(LimitFunction limitType)
        {
            // The site prefix comes from the app config's Site, not from the Release value in
            // _siteInfo. For example, a Site value S gives "S_Limit_DownloadFirmware".
            return string.Format("{0}_Limit_{1}", AppService.Component.Components.AppConfig.Site, limitType);
        }

        public int TheVersionLimitCount(LimitFunction limitType)
        {
            if (string.IsNullOrEmpty(_siteInfo))
                return 0;
            // Only two particular site values set any limit, and then only for DownloadFirmware,
            // at 5. Every other case gives 0.
            if (_siteInfo.Equals("tscn", StringComparison.InvariantCultureIgnoreCase) || _siteInfo.Equals("nxz", StringComparison.InvariantCultureIgnoreCase))
            {
                if (limitType == LimitFunction.DownloadFirmware)
                    return 5;
            }
            return 0;
        }

        public int SurplusTryCount(LimitFunction limitType)
        {
            string keyName = GetregKeyName(limitType);
            string res = RegistryHelper.GetRegistryData(Registry.LocalMachine, _regKeyPath, keyName);
            int times = 0;
            // Missing or non-numeric values read as 0. A value above the limit is cut to it, so 9
            // with a limit of 5 reads as 5.
            int.TryParse(res, out times);
            if (times > TheVersionLimitCount(limitType))
                times = TheVersionLimitCount(limitType);
            return times;
        }

        public void IncreaseUseCount(LimitFunction limitType)
        {
            var curUseSurpluscount = SurplusTryCount(limitType);
            // Writes the capped count minus one: 5 becomes 4, a stored 9 also becomes 4, and at 0
            // nothing is written.
            if (curUseSurpluscount - 1 >= 0)
            {
                curUseSurpluscount--;
                var keyName = GetregKeyName(limitType);
                RegistryHelper.SetRegistryData(Registry.LocalMachine, _regKeyPath, keyName, curUseSurpluscount.ToString());
            }
        }
    }
}
