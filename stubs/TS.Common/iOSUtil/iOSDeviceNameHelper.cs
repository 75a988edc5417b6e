// Stand-in for the maker's TS.Common device names: Apple product types ("iPhone12,1") and their
// marketing names ("iPhone 11"), read from "iOSDeviceNames.ini" beside the program (one
// "type=name" line each, '#' starts a comment).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using log4net;

namespace TS.Common.iOSUtil
{
    public static class iOSDeviceNameHelper
    {
        private static readonly ILog _log = LogManager.GetLogger("loginfo");

        private static readonly Lazy<Dictionary<string, string>> _names = new Lazy<Dictionary<string, string>>(Load);

        public static string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iOSDeviceNames.ini"); }
        }

        /// <summary>
        /// Loads the name table in the background and then calls back with its file.
        /// </summary>
        public static void Init(Action<string> onLoaded)
        {
            Task.Run(() =>
            {
                Dictionary<string, string> names = _names.Value;
                if (names.Count > 0)
                {
                    onLoaded?.Invoke(FilePath);
                }
            });
        }

        /// <summary>
        /// The marketing name of the product type; the type itself when it is not in the table.
        /// </summary>
        public static string GetDeviceName(string productType)
        {
            if (!string.IsNullOrEmpty(productType) && _names.Value.TryGetValue(productType, out string name))
            {
                return name;
            }
            return productType;
        }

        public static Dictionary<string, string> GetAllDeviceInfos()
        {
            return new Dictionary<string, string>(_names.Value, StringComparer.OrdinalIgnoreCase);
        }

        private static Dictionary<string, string> Load()
        {
            var names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int index = line.IndexOf('=');
                    if (index > 0 && !line.TrimStart().StartsWith("#"))
                    {
                        names[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Info("Device names could not be read from " + FilePath + ": " + ex.Message);
            }
            return names;
        }
    }
}
