/*
 * Turns a site code, a culture-style language name and a LinkType into a URL string. GetLinkString
 * takes the first two characters of the language name. It then picks a home page through
 * GetShowHomeAddress, returns a literal URL unchanged, or fills a template from baseLinks with a
 * host from GetCBSDomain and a numeric pid from GetPid. The constructor loads the templates once
 * into a per-instance dictionary that later calls only read. Site codes are matched without regard
 * to case, while language codes are matched case-sensitively.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ReiBoot.Manager
{
    /// <summary>
    /// Lets callers ask for a link without depending on how the URL is put together; LinkerService
    /// is the implementation shown here.
    /// </summary>
    public interface ILinkerService
    {
        /// <summary>
        /// languageName is expected in a form such as "en-US", whose first two characters are used
        /// as the language code.
        /// </summary>
        string GetLinkString(string site, string languageName, LinkType linkType);
    }

    /// <summary>
    /// Selects which link GetLinkString builds. Every member except Home_Show has an entry in
    /// baseLinks, and Home_Show is resolved by GetShowHomeAddress instead.
    /// </summary>
    public enum LinkType
    {
        Home,
        Home_Show,
        Product,
        Support,
        Help,
        Thanks_Register,
        Buy,
        ContactUS,
        Install,
        Update,
        Facebook_reiboot,
        Facebook_share_reiboot,
        iTunes_download_url,
        UltData,
        iCareFone,
        RepairFail,
        iTunesPaged,
        RegisterQuery,
        MenuRegisterFAQ
    }

    public class LinkerService : ILinkerService
    {
        /// <summary>
        /// Maps each LinkType to a format string whose {0} is the host and {1} the pid. One entry
        /// is a complete URL with no placeholders.
        /// </summary>
        private Dictionary<LinkType, string> baseLinks = new Dictionary<LinkType, string>();

        public LinkerService()
        {
            // Must run before GetLinkString, which indexes baseLinks directly and would throw
            // KeyNotFoundException on an empty dictionary.
            InitBaseLinks();
        }

        /// <summary>
        /// Uses the indexer rather than Add, so calling it again overwrites the same keys instead
        /// of throwing on duplicates. The templates differ only in the value of the a query
        /// parameter.
        /// </summary>
        public void InitBaseLinks()
        {
            baseLinks[LinkType.Home] = "http://{0}/go?pid={1}&a=dh";
            baseLinks[LinkType.Product] = "http://{0}/go?pid={1}&a=dp";
            baseLinks[LinkType.Support] = "http://{0}/go?pid={1}&a=do";
            baseLinks[LinkType.Help] = "http://{0}/go?pid={1}&a=g";
            baseLinks[LinkType.Thanks_Register] = "http://{0}/go?pid={1}&a=r";
            baseLinks[LinkType.Buy] = "http://{0}/go?pid={1}&a=db";
            baseLinks[LinkType.Install] = "http://{0}/go?pid={1}&a=i";
            baseLinks[LinkType.Update] = "http://{0}/go?pid={1}&a=u";

            baseLinks[LinkType.ContactUS] = "http://{0}/go?pid={1}&a=ds";
            baseLinks[LinkType.Facebook_reiboot] = "http://{0}/go?pid={1}&a=c1";
            baseLinks[LinkType.Facebook_share_reiboot] = "http://{0}/go?pid={1}&a=c4";
            // A fixed address that GetLinkString returns as is, so it never goes through
            // string.Format and never carries a pid or version.
            baseLinks[LinkType.iTunes_download_url] = "https://www.apple.com/itunes/download/";
            baseLinks[LinkType.UltData] = "http://{0}/go?pid={1}&a=c2";
            baseLinks[LinkType.iCareFone] = "http://{0}/go?pid={1}&a=c3";
			baseLinks[LinkType.RepairFail] = "http://{0}/go?pid={1}&a=c5";

			baseLinks[LinkType.iTunesPaged] = "http://{0}/go?pid={1}&a=c6";
            baseLinks[LinkType.RegisterQuery] = "http://{0}/go?pid={1}&a=c7";
            baseLinks[LinkType.MenuRegisterFAQ] = "http://{0}/go?pid={1}&a=c8";
        }

        /// <summary>
        /// Dispatches on linkType. Example: site "TS", language "de-DE" and LinkType.Product give
        /// shortLanguage "de", the host from the ts branch and pid 1268. The Product template is
        /// then formatted with those two values.
        /// </summary>
        public string GetLinkString(string site, string languageName, LinkType linkType)
        {
            // Substring throws ArgumentOutOfRangeException when languageName has fewer than two
            // characters, and a null languageName throws before any branch runs.
            string shortLanguage = languageName.Substring(0, 2);
            
            // Home_Show has no entry in baseLinks, so it must be handled before the dictionary
            // lookup below.
            if (LinkType.Home_Show == linkType)
            {
                return GetShowHomeAddress(site, shortLanguage);
            }
            else if (LinkType.iTunes_download_url == linkType)
            {
                return baseLinks[linkType];
            }
            else
            {
                // Passes both the two-letter prefix and the full name, since only the zh-cn check
                // uses the full name.
                int pid = GetPid(site, shortLanguage, languageName);
                string domain = GetCBSDomain(site);
                string link = string.Format(baseLinks[linkType], domain, pid);

                // Only these three link types carry the program version.
                if (linkType == LinkType.Update || linkType == LinkType.Install || LinkType.Buy == linkType)
                {
                    string version = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
                    link += "&v=" + version;
                }
                return link;
            }
        }

        /// <summary>
        /// Maps a site code to the host used in the templates, ignoring case. ts, net, bing and
        /// yahoo share one host, any uses another, and anything else, including null, gives an
        /// empty string.
        /// </summary>
        private string GetCBSDomain(string site)
        {
            string domain = "";

            if(string.Compare(site, "ts", true) == 0)
            {
                domain = "cbs.vendor-one.example";
            }
            else if(string.Compare(site, "net", true) == 0)
            {
                domain = "cbs.vendor-one.example";
            }
            else if(string.Compare(site, "any", true) == 0)
            {
                domain = "cbs.vendor-two.example";
            }
            else if(string.Compare(site, "bing", true) == 0)
            {
                domain = "cbs.vendor-one.example";
            }
            else if(string.Compare(site, "yahoo", true) == 0)
            {
                domain = "cbs.vendor-one.example";
            }
            return domain;
        }

        /// <summary>
        /// Chooses a numeric pid per site and language. Each site has its own fallback when no
        /// language branch matches: 1051 for ts and for unknown sites, 1081 for net, 1083 for any
        /// whatever the language, 1342 for bing and 1477 for yahoo.
        /// </summary>
        public int GetPid(string site, string shortLanguage, string fullLanguage)
        {
            // Value returned for sites that match no branch below.
            int pid = 1051;
            if(string.Compare(site, "ts", true) == 0)
            {
                // Language comparisons here are case-sensitive, so "DE" falls through to the
                // site's fallback.
                if(string.Compare(shortLanguage, "de") == 0)
                {
                    pid = 1268;
                }
                else if(string.Compare(shortLanguage, "en") == 0)
                {
                    pid = 1051;
                }
                else if(string.Compare(shortLanguage, "es") == 0)
                {
                    pid = 1262;
                }
                else if(string.Compare(shortLanguage, "fr") == 0)
                {
                    pid = 1270;
                }
                else if(string.Compare(shortLanguage, "ja") == 0)
                {
                    pid = 1274;
                }
                else if(string.Compare(shortLanguage, "ru") == 0)
                {
                    pid = 1277;
                }
                else if(string.Compare(shortLanguage, "br") == 0
                    || string.Compare(shortLanguage, "pt") == 0)
                {
                    pid = 1272;
                }
                else if(string.Compare(shortLanguage, "ar") == 0)
                {
                    pid = 1265;
                }
                else if(string.Compare(shortLanguage, "it") == 0)
                {
                    pid = 1305;
                }
                else if(string.Compare(fullLanguage, "zh-cn") == 0)
                {
                    pid = 1679;
                }
                else
                {
                    pid = 1051;
                }
            }
            else if(string.Compare(site, "net", true) == 0)
            {
                pid = 1801;
                if(string.Compare(shortLanguage, "de") == 0)
                {
                    pid = 1299;
                }
                else if(string.Compare(shortLanguage, "en") == 0)
                {
                    pid = 1081;
                }
                else if(string.Compare(shortLanguage, "es") == 0)
                {
                    pid = 1302;
                }
                else if(string.Compare(shortLanguage, "fr") == 0)
                {
                    pid = 1304;
                }
                else if(string.Compare(shortLanguage, "ja") == 0)
                {
                    pid = 1307;
                }
                else if(string.Compare(shortLanguage, "ru") == 0)
                {
                    pid = 1310;
                }
                else if(string.Compare(shortLanguage, "br") == 0
                    || string.Compare(shortLanguage, "pt") == 0)
                {
                    pid = 1308;
                }
                else if(string.Compare(shortLanguage, "ar") == 0)
                {
                    pid = 1301;
                }
                else if(string.Compare(shortLanguage, "it") == 0)
                {
                    pid = 1306;
                }
                else if(string.Compare(fullLanguage, "zh-cn") == 0)
                {
                    pid = 1680;
                }
                else
                {
                    pid = 1081;
                }
            }
            else if(string.Compare(site, "any", true) == 0)
            {
                // Every language shares this one pid for the any site.
                pid = 1083;
            }
            else if(string.Compare(site, "bing", true) == 0)
            {
                pid = 1342;
                if (string.Compare(shortLanguage, "de") == 0)
                {
                    pid = 1353;
                }
                else if (string.Compare(shortLanguage, "en") == 0)
                {
                    pid = 1342;
                }
                else if (string.Compare(shortLanguage, "es") == 0)
                {
                    pid = 1355;
                }
                else if (string.Compare(shortLanguage, "fr") == 0)
                {
                    pid = 1356;
                }
                else if (string.Compare(shortLanguage, "ja") == 0)
                {
                    pid = 1358;
                }
                else if (string.Compare(shortLanguage, "ru") == 0)
                {
                    pid = 1360;
                }
                else if (string.Compare(shortLanguage, "br") == 0
                    || string.Compare(shortLanguage, "pt") == 0)
                {
                    pid = 1359;
                }
                else if (string.Compare(shortLanguage, "ar") == 0)
                {
                    pid = 1354;
                }
                else if (string.Compare(shortLanguage, "it") == 0)
                {
                    pid = 1357;
                }
                else
                {
                    pid = 1342;
                }
            }
            else if(string.Compare(site, "yahoo", true) == 0)
            {
                pid = 1477;
                if (string.Compare(shortLanguage, "de") == 0)
                {
                    pid = 1478;
                }
                else if (string.Compare(shortLanguage, "en") == 0)
                {
                    pid = 1477;
                }
                else if (string.Compare(shortLanguage, "es") == 0)
                {
                    pid = 1480;
                }
                else if (string.Compare(shortLanguage, "fr") == 0)
                {
                    pid = 1481;
                }
                else if (string.Compare(shortLanguage, "ja") == 0)
                {
                    pid = 1482;
                }
                else if (string.Compare(shortLanguage, "ru") == 0)
                {
                    pid = 1484;
                }
                else if (string.Compare(shortLanguage, "br") == 0
                    || string.Compare(shortLanguage, "pt") == 0)
                {
                    pid = 1483;
                }
                else if (string.Compare(shortLanguage, "ar") == 0)
                {
                    pid = 1479;
                }
                else if (string.Compare(shortLanguage, "it") == 0)
                {
                    pid = 1515;
                }
                else
                {
                    pid = 1477;
                }
            }
            return pid;
        }

        /// <summary>
        /// Returns a language-specific home page for the site. languageName is the two-letter
        /// prefix passed in by GetLinkString and is matched case-sensitively. Unmatched prefixes
        /// get the site's root page, and an unknown site returns an empty string. site.ToLower()
        /// throws on a null site, unlike the string.Compare checks in the other helpers.
        /// </summary>
        private string GetShowHomeAddress(string site, string languageName)
        {
            string url = string.Empty;

            if(site.ToLower() == "ts")
            {
                if(string.Compare(languageName, "de") == 0)
                {
                    url = "https://www.vendor-one.example/de/";
                }
                else if(string.Compare(languageName, "en") == 0)
                {
                    url = "https://www.vendor-one.example/";
                }
                else if(string.Compare(languageName, "es") == 0)
                {
                    url = "https://www.vendor-one.example/es/";
                }
                else if(string.Compare(languageName, "fr") == 0)
                {
                    url = "https://www.vendor-one.example/fr/";
                }
                else if(string.Compare(languageName, "ja") == 0)
                {
                    // For ts, ja and ru use separate hosts rather than a path under the main host.
                    url = "https://www.vendor-one-jp.example/";
                }
                else if(string.Compare(languageName, "ru") == 0)
                {
                    url = "https://www.vendor-one-ru.example/";
                }
                else if(string.Compare(languageName, "br") == 0 || string.Compare(languageName, "pt") == 0)
                {
                    url = "https://www.vendor-one.example/br/";
                }
                else if(string.Compare(languageName, "ar") == 0)
                {
                    url = "https://www.vendor-one.example/ar";
                }
                else if(string.Compare(languageName, "it") == 0)
                {
                    url = "https://www.vendor-one.example/it/";
                }
                else
                {
                    url = "https://www.vendor-one.example/";
                }
            }
            else if(site.ToLower() == "net" || site.ToLower() == "bing" || site.ToLower() == "yahoo")
            {
                if (string.Compare(languageName, "de") == 0)
                {
                    url = "https://www.vendor-one-net.example/de/";
                }
                else if (string.Compare(languageName, "en") == 0)
                {
                    url = "https://www.vendor-one-net.example/";
                }
                else if (string.Compare(languageName, "es") == 0)
                {
                    url = "https://www.vendor-one-net.example/es/";
                }
                else if (string.Compare(languageName, "fr") == 0)
                {
                    url = "https://www.vendor-one-net.example/fr/";
                }
                else if (string.Compare(languageName, "ja") == 0)
                {
                    url = "https://www.vendor-one-net.example/jp/";
                }
                else if (string.Compare(languageName, "ru") == 0)
                {
                    url = "https://www.vendor-one-net.example/ru/";
                }
                else if (string.Compare(languageName, "br") == 0 || string.Compare(languageName, "pt") == 0)
                {
                    url = "https://www.vendor-one-net.example/br/";
                }
                else if (string.Compare(languageName, "ar") == 0)
                {
                    url = "https://www.vendor-one-net.example";
                }
                else if (string.Compare(languageName, "it") == 0)
                {
                    url = "https://www.vendor-one-net.example/it/";
                }
                else
                {
                    url = "https://www.vendor-one-net.example/";
                }
            }
            else if(site.ToLower() == "any")
            {
                // The language is ignored for this site, so every prefix gets the same page.
                url = "https://www.vendor-two.example/";
            }

            return url;
        }
    }
}
