/*
 * Keeps first-run and buy-link click data in a config file named GARecord in the app's base
 * directory, under the AppSettings keys FirstRun, LastGoBuy and BuyCount. Times are stored as
 * whole seconds counted from the Unix epoch converted to local time. The reading methods rebuild
 * DateTime values from that same base, so writes and reads agree. One instance is created by the
 * static field; if its config cannot be opened, writes do nothing and reads see empty values.
 * UpdateRenewBuyInfo separately copies the current PID and the registered email into the RenewBuy
 * singleton.
 */
using System;
using System.Linq;
using System.Configuration;
using System.IO;
using System.Collections.Generic;

using TS.Common.Helper;

using TSEmbeddedPurchase.Helpers;

using AppService.Component;

namespace ReiBoot.Helper
{
    class GARecordHelper
    {
        /// <summary>
        /// Backed by the single instance that the static field initializer creates.
        /// </summary>
        public static GARecordHelper Instance
        {
            get { return _instance; }
        }

        public GARecordHelper()
        {
            try
            {
                // OpenMappedExeConfiguration reads the mapped ExeConfigFilename path as a config
                // file, even though the file name has no extension.
                ExeConfigurationFileMap efm = new ExeConfigurationFileMap();
                String configName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GARecord");
                efm.ExeConfigFilename = configName;

                _config = ConfigurationManager.OpenMappedExeConfiguration(efm, ConfigurationUserLevel.None);
            }
            catch(Exception excepition)
            {
                // A null _config is the failure state that the other methods check: writes return
                // early and ReadKey returns empty.
                _config = null;

                LogHelper.WriteLog("GARecordHelper() excepition.", excepition);
            }
        }
        /// <summary>
        /// Stores the first-run time only once. Later calls find the key and return without
        /// changing it.
        /// </summary>
        public void RecoredFirstRunFlag()
        {
            try
            {
                if (_config == null)
                {
                    return;
                }

                String flagKey = "FirstRun";

                Boolean isInMapFile = _config.AppSettings.Settings.AllKeys.Contains(flagKey);
                if (isInMapFile)
                {
                    return;
                }

                DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                // Seconds since the epoch as seen in local time, truncated to a whole number.
                long lTime = (long)(DateTime.Now - dtStart).TotalSeconds;

                _config.AppSettings.Settings.Add(flagKey, String.Format("{0}", lTime));

                // Save writes only the modified sections back to the GARecord file. Without this
                // call the new key exists only in memory.
                _config.Save(ConfigurationSaveMode.Modified);
            }
            catch(Exception excepition)
            {
                LogHelper.WriteLog("RecoredFirstRunFlag excepition.", excepition);
            }
        }
        /// <summary>
        /// Returns the stored first-run time. A missing or unparsable value leaves time at 0, which
        /// gives the epoch base itself, and an exception gives the current time. Example: a stored
        /// value of 86400 gives the base plus one day.
        /// </summary>
        public DateTime FirstRunDateTime()
        {
            try
            {
                String flagKey = "FirstRun";
                String strTime = ReadKey(flagKey);

                Int64 time = 0;
                Int64.TryParse(strTime, out time);

                DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

                return dtStart.AddSeconds(time);
            }
            catch (Exception excepition)
            {
                LogHelper.WriteLog("FirstRunDateTime() excepition.", excepition);

                return DateTime.Now;
            }
        }
        /// <summary>
        /// Increments BuyCount and sets LastGoBuy to now, then saves both in a single write.
        /// Example: a stored count of 2 becomes 3, and a missing or unparsable count becomes 1.
        /// </summary>
        public void UpdateGoBuyLinkDateTimeAndCount()
        {
            try
            {
                if (_config == null)
                {
                    return;
                }

                Int32 count = GoBuyLinkCount();

                ++count;

                String countKey = "BuyCount";
                if (_config.AppSettings.Settings.AllKeys.Contains(countKey))
                {
                    // Existing entries are removed before Add so that each key holds only the new
                    // value.
                    _config.AppSettings.Settings.Remove(countKey);
                }

                _config.AppSettings.Settings.Add(countKey, String.Format("{0}", count));


                String goBuyLinkKey = "LastGoBuy";
                if (_config.AppSettings.Settings.AllKeys.Contains(goBuyLinkKey))
                {
                    _config.AppSettings.Settings.Remove(goBuyLinkKey);
                }

                DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                long lTime = (long)(DateTime.Now - dtStart).TotalSeconds;

                _config.AppSettings.Settings.Add(goBuyLinkKey, String.Format("{0}", lTime));

                _config.Save(ConfigurationSaveMode.Modified);
            }
            catch(Exception excepition)
            {
                LogHelper.WriteLog("UpdateGoBuyLinkDateTimeAndCount() excepition.", excepition);
            }
        }
        /// <summary>
        /// Decodes the LastGoBuy key the same way FirstRunDateTime decodes FirstRun. Before any buy
        /// click this returns the epoch base.
        /// </summary>
        public DateTime LastGoBuyLinkDateTime()
        {
            try
            {
                String goBuyLinkKey = "LastGoBuy";
                String strTime = ReadKey(goBuyLinkKey);

                Int64 time = 0;
                Int64.TryParse(strTime, out time);

                DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

                return dtStart.AddSeconds(time);
            }
            catch(Exception excepition)
            {
                LogHelper.WriteLog("LastGoBuyLinkDateTime() excepition.", excepition);

                return DateTime.Now;
            }
        }
        /// <summary>
        /// True once LastGoBuy holds any non-empty text, which UpdateGoBuyLinkDateTimeAndCount
        /// writes. A read failure inside ReadKey gives false.
        /// </summary>
        public Boolean IsClickedBuy()
        {
            String goBuyLinkKey = "LastGoBuy";
            String strTime = ReadKey(goBuyLinkKey);

            return string.IsNullOrEmpty(strTime) ? false : true;
        }
        public Int32 GoBuyLinkCount()
        {
            String countKey = "BuyCount";
            String strCount = ReadKey(countKey);

            Int32 count = 0;
            Int32.TryParse(strCount, out count);

            return count;
        }
        /// <summary>
        /// The shared read path. It returns empty for a missing config, a missing key or any
        /// exception, so callers parse empty text into their default values.
        /// </summary>
        protected String ReadKey(String key)
        {
            try
            {
                if (_config == null)
                {
                    return string.Empty;
                }

                Boolean isInMapFile = _config.AppSettings.Settings.AllKeys.Contains(key);
                if (!isInMapFile)
                {
                    return string.Empty;
                }

                return _config.AppSettings.Settings[key].Value;
            }
            catch(Exception excepition)
            {
                LogHelper.WriteLog("ReadKey() excepition.", excepition);

                return string.Empty;
            }
        }

        /// <summary>
        /// Copies the current PID into the RenewBuy singleton. Email is set to the user's email
        /// only when the user is registered, and to empty otherwise.
        /// </summary>
        public void UpdateRenewBuyInfo()
        {
            string email = CommonRegister.Helpers.NewRegisterBuyHelper.UserInfo?.email ?? "";
            TS.Common.RenewBuy.RenewBuy.Instance.Pid = TSCommon.TSCommon.Instance().GetPID();
            TS.Common.RenewBuy.RenewBuy.Instance.Email = CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted ? email : string.Empty;
        }

        protected Configuration _config;

        private static GARecordHelper _instance = new GARecordHelper();
    }
}
