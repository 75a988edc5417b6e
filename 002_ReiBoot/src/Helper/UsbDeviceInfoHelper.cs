/*
 * Tracks USB entries whose WMI Win32_PnPEntity Name matches a fixed device name and keeps their
 * hash codes in a cache between calls. CheckAppleDeviceHard compares the current query with the
 * cache, drops entries that are gone and adds new ones. For each new entry it sends a tracking
 * event and, three seconds later, checks whether the device manager reports a connected device.
 * The lock serializes callers because the cache is a shared static list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using ReiBoot.Manager;
using TS.Common.Helper;

namespace ReiBoot.Helper
{
    class UsbDeviceInfoHelper
    {
        private static List<int> _appleMobileDeviceDescriptions = new List<int>();
        private static readonly object _objLock = new object();

        /// <summary>
        /// Runs a WMI "select * from" query on the class named by hardType. It keeps the hash code
        /// of each object whose propKey property is non-null and equals propValue exactly as a
        /// string. Any exception, such as an unknown class, returns null instead of an empty list.
        /// </summary>
        public static List<int> GetMatchingDeviceHashCodes(string hardType,string propKey, string propValue = "Apple Mobile Device USB Device")
        {
            List<int> descriptions = new List<int>();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from " + hardType))
                {
                    var queryResults = searcher.Get();
                    if (queryResults != null)
                    {
                        foreach (var item in queryResults)
                        {
                            if (item.Properties[propKey]?.Value != null && item.Properties[propKey].Value.ToString() == propValue)
                            {
                                descriptions.Add(item.GetHashCode());
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return descriptions;
        }

        public static void CheckAppleDeviceHard(string hardType, string propKey, string propValue = "Apple Mobile Device USB Device")
        {
            lock (_objLock)
            {
                LogHelper.WriteLog("UsbDeviceInfoHelper.CheckAppleDeviceHard, Started!");
                try
                {
                    var currentDescriptions = GetMatchingDeviceHashCodes("Win32_PnPEntity", "Name", propValue);
                    // Only an empty list triggers the retry with the alternate name; a null result
                    // from a failed query compares as false here, so it is not retried.
                    if (currentDescriptions?.Count < 1)
                    {
                        //兼容部分win7电脑 description的值可能为：Apple Mobile Device USB Driver
                        propValue = "Apple Mobile Device USB Driver";
                        currentDescriptions = GetMatchingDeviceHashCodes("Win32_PnPEntity", "Name", propValue);
                    }
                    // Example: cache {1,2} and current {2,3} give same {2}, new {3} and removed
                    // {1}, which leaves the cache at {2,3} with one event sent for 3. When the
                    // query returned null, Except throws on the null set and the empty catch
                    // leaves the cache unchanged.
                    var sameHashCodeDecriptions = currentDescriptions?.Intersect(_appleMobileDeviceDescriptions)?.ToList();
                    var newHashCodeDecriptions = currentDescriptions?.Except(sameHashCodeDecriptions)?.ToList();
                    var removedHashCodeDescriptions = _appleMobileDeviceDescriptions.Except(sameHashCodeDecriptions)?.ToList();
                    removedHashCodeDescriptions?.ForEach((p) => { _appleMobileDeviceDescriptions.Remove(p); });
                    newHashCodeDecriptions?.ForEach((p) => {
                        _appleMobileDeviceDescriptions.Add(p);
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.DeviceManager_AppleDevice, Label = "NULL" });
                        Task.Factory.StartNew(() => {
                            System.Threading.Thread.Sleep(3000);
                            if(DeviceManager.CheckHasDeviceConnected() == false)
                            {
                                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ldentiifyDeviceGaps_1, Label = "NULL" });
                            }
                        });
                        LogHelper.WriteLog("UsbDeviceInfoHelper.CheckAppleDeviceHard, GA.Action.PCConnectDevice");
                    });
                }
                catch (Exception)
                {
                }
                LogHelper.WriteLog("UsbDeviceInfoHelper.CheckAppleDeviceHard, End!");
            }
        }
    }
}
