// Stand-in for the maker's TS.Common helpers: reads and writes string values of a registry key.
using System;
using log4net;
using Microsoft.Win32;

namespace TS.Common.Helper
{
    public static class RegistryHelper
    {
        private static readonly ILog _log = LogManager.GetLogger("loginfo");

        /// <summary>
        /// The value as text; empty when the key or the value is missing or cannot be read.
        /// </summary>
        public static string GetRegistryData(RegistryKey root, string path, string name)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(path))
                {
                    object value = key?.GetValue(name);
                    return value != null ? value.ToString() : string.Empty;
                }
            }
            catch (Exception ex)
            {
                _log.Info("GetRegistryData " + path + "\\" + name + ": " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes the value, creating the key when needed; a failure is logged.
        /// </summary>
        public static void SetRegistryData(RegistryKey root, string path, string name, string value)
        {
            try
            {
                using (RegistryKey key = root.CreateSubKey(path))
                {
                    key.SetValue(name, value ?? string.Empty);
                }
            }
            catch (Exception ex)
            {
                _log.Info("SetRegistryData " + path + "\\" + name + ": " + ex.Message);
            }
        }
    }
}
