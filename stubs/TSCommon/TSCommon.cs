// Stand-in for the maker's TSCommon library: the product's one link service (links, product ids,
// language). Its data is "links.ini" beside the program: "name=address" lines, '#' starts a
// comment, plus "PID" and "MainPID". A link is looked up as "<type>.<name>", then "<name>", then
// "<type>"; a link found under none of them is the "Official_Home" address. "{lang}" in an
// address becomes the current language ("en", "de", ...). Opening a link starts it with the
// default browser. The other names of this service (TSCommonHelper, TSLinkManager, ...) hand on
// to this class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using log4net;

namespace TSCommon
{
    public class TSCommon
    {
        private static readonly TSCommon _instance = new TSCommon();

        private static readonly ILog _log = LogManager.GetLogger("loginfo");

        private CultureInfo _culture = CultureInfo.CurrentUICulture;

        public static TSCommon Instance()
        {
            return _instance;
        }

        public static string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "links.ini"); }
        }

        public int GetPID()
        {
            return int.TryParse(Get("PID"), out int pid) ? pid : 0;
        }

        public int GetMainPID()
        {
            return int.TryParse(Get("MainPID"), out int pid) ? pid : 0;
        }

        public bool IsCanUpdate()
        {
            return ISTSUpdaterManager.Instance().IsCanUpdate();
        }

        /// <summary>
        /// The language the addresses are given in from now on.
        /// </summary>
        public void ChangedLanguage(CultureInfo culture)
        {
            if (culture != null)
            {
                _culture = culture;
            }
        }

        /// <summary>
        /// The home address as it is shown to the user: no scheme, no trailing slash.
        /// </summary>
        public string GetHomeAddressForAboutShow()
        {
            string address = RequestLink(ProductLinkType.Official_Home);
            int index = address.IndexOf("://", StringComparison.Ordinal);
            if (index >= 0)
            {
                address = address.Substring(index + 3);
            }
            return address.TrimEnd('/');
        }

        /// <summary>
        /// The address of a link, without opening it.
        /// </summary>
        public string RequestLink(ProductLinkType type, string name = "")
        {
            var keys = new List<string>();
            if (!string.IsNullOrEmpty(name))
            {
                keys.Add(type + "." + name);
                keys.Add(name);
            }
            keys.Add(type.ToString());
            keys.Add(ProductLinkType.Official_Home.ToString());
            Dictionary<string, string> links = Read();
            string address = string.Empty;
            foreach (string key in keys)
            {
                if (links.TryGetValue(key, out address))
                {
                    break;
                }
            }
            address = address ?? string.Empty;
            string lang = string.IsNullOrEmpty(_culture.Name) ? "en" : _culture.TwoLetterISOLanguageName;
            return address.Replace("{lang}", lang);
        }

        public void JumpLink(ProductLinkType type, string name = "")
        {
            string address = RequestLink(type, name);
            _log.Info(string.Format("JumpLink {0} \"{1}\": {2}", type, name, address));
            OpenWebSite(address);
        }

        internal void OpenWebSite(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                _log.Info("OpenWebSite: no address to open.");
                return;
            }
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                _log.Info("OpenWebSite " + url + " failed: " + ex.Message);
            }
        }

        private static string Get(string key)
        {
            return Read().TryGetValue(key, out string value) ? value : string.Empty;
        }

        private static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int index = line.IndexOf('=');
                        if (index > 0 && !line.TrimStart().StartsWith("#"))
                        {
                            values[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                        }
                    }
                }
                else
                {
                    _log.Info("links.ini not found: " + FilePath);
                }
            }
            catch (IOException ex)
            {
                _log.Info("links.ini could not be read: " + ex.Message);
            }
            return values;
        }
    }
}
