using TSCommon;

namespace ReiBoot.Manager
{
    /// <summary>
    /// The version information the older pages and dialogs call: the product's links by language
    /// and name, read from the program's link service (links.ini).
    /// </summary>
    public class VersionManager
    {
        private static readonly VersionManager _instance = new VersionManager();

        private readonly VersionInfo _currentVersion = new VersionInfo();

        public static VersionManager GetInstance()
        {
            return _instance;
        }

        public static VersionInfo GetCurrentVersionInfo()
        {
            return _instance._currentVersion;
        }

        /// <summary>
        /// Where iTunes is downloaded (the link "iTunes").
        /// </summary>
        public string GetiTunesURL()
        {
            return LinkNames.Request("iTunes");
        }
    }

    public class VersionInfo
    {
        /// <summary>
        /// LinkDic[culture name, lower case][link name] is the address of that link.
        /// </summary>
        public LinkCultures LinkDic { get; } = new LinkCultures();
    }

    public class LinkCultures
    {
        /// <summary>
        /// The links of one language. The link service gives its addresses in the program's
        /// current language.
        /// </summary>
        public LinkNames this[string culture]
        {
            get { return new LinkNames(); }
        }
    }

    public class LinkNames
    {
        /// <summary>
        /// The address of the link of that name (e.g. "buy"); a name the link service does not
        /// know gives the home page.
        /// </summary>
        public string this[string name]
        {
            get { return Request(name); }
        }

        internal static string Request(string name)
        {
            return global::TSCommon.TSCommon.Instance().RequestLink(ProductLinkType.Official_Home, name);
        }
    }
}
