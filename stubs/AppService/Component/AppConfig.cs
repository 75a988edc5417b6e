// Stand-in for the maker's AppService library: the application's name, site, brand and version.
using System;
using System.Configuration;
using System.Reflection;

namespace AppService.Component
{
    /// <summary>
    /// Read from the appSettings of the program's config file (ProductName, Release, Brand) and the
    /// entry assembly (product, company, version) where a key is unset.
    /// </summary>
    public class AppConfig
    {
        public string Name { get; set; }

        public string Site { get; set; }

        public string Brand { get; set; }

        public Version Version { get; set; }

        internal static AppConfig FromAppSettings()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            return new AppConfig
            {
                Name = Setting("ProductName") ?? entry?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? entry?.GetName().Name ?? string.Empty,
                Site = Setting("Release") ?? string.Empty,
                Brand = Setting("Brand") ?? entry?.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty,
                Version = entry?.GetName().Version ?? new Version(0, 0)
            };
        }

        private static string Setting(string key)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
