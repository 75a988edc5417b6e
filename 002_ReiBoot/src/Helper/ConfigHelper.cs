using System;
using System.Configuration;

namespace ReiBoot.Helper
{
    /// <summary>
    /// Reads and writes the appSettings of the program's config file. Until SetConfigPath is
    /// called it is the running program's own config file. A missing key reads as null.
    /// </summary>
    public static class ConfigHelper
    {
        private static readonly object _lock = new object();

        private static string _configPath = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

        /// <summary>
        /// Takes the config file, or the program file whose config it is.
        /// </summary>
        public static void SetConfigPath(string path)
        {
            _configPath = path.EndsWith(".config", StringComparison.OrdinalIgnoreCase) ? path : path + ".config";
        }

        private static Configuration Open()
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = _configPath };
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }

        public static string GetAppConfig(string key)
        {
            lock (_lock)
            {
                return Open().AppSettings.Settings[key]?.Value;
            }
        }

        public static void SaveConfig(string key, string value)
        {
            lock (_lock)
            {
                Configuration config = Open();
                if (config.AppSettings.Settings[key] == null)
                {
                    config.AppSettings.Settings.Add(key, value);
                }
                else
                {
                    config.AppSettings.Settings[key].Value = value;
                }
                config.Save(ConfigurationSaveMode.Modified);
            }
        }
    }
}
