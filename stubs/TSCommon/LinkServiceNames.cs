// Stand-in for the maker's TSCommon library: the other names the program calls the link service
// by. Each hands on to the one service, TSCommon.TSCommon.
namespace TSCommon
{
    public static class TSCommonHelper
    {
        public static TSCommon Instance()
        {
            return TSCommon.Instance();
        }
    }

    public static class TSCommonFactory
    {
        public static TSCommon Instance()
        {
            return TSCommon.Instance();
        }
    }

    public static class TSLinkManager
    {
        public static TSCommon Instance()
        {
            return TSCommon.Instance();
        }
    }

    public static class ProductLinkHelper
    {
        public static TSCommon Instance()
        {
            return TSCommon.Instance();
        }
    }

    public static class ProductLinkManager
    {
        public static TSCommon Instance()
        {
            return TSCommon.Instance();
        }
    }

    public static class BuyHelper
    {
        public static TSCommon Instance()
        {
            return TSCommon.Instance();
        }
    }

    public static class CommonHelper
    {
        public static TSCommon Instance()
        {
            return TSCommon.Instance();
        }
    }

    public static class __nca5b25da1ca0d18ff8ad9751
    {
        public static TSCommon Instance()
        {
            return TSCommon.Instance();
        }
    }

    public class CommonApp
    {
        public void JumpLink(ProductLinkType type, string name)
        {
            TSCommon.Instance().JumpLink(type, name);
        }
    }

    public static class Tool
    {
        public static void PlayRecoveryVideo()
        {
            TSCommon.Instance().JumpLink(ProductLinkType.YoutubeIndex, UrlName.WatchRecoveryViedo);
        }

        public static void PlayDFUVideo()
        {
            TSCommon.Instance().JumpLink(ProductLinkType.YoutubeIndex, UrlName.WatchDfuViedo);
        }
    }

    /// <summary>
    /// Link names (the second argument of JumpLink) of the guide videos.
    /// </summary>
    public static class UrlName
    {
        public const string WatchRecoveryViedo = "WatchRecoveryVideo";

        public const string WatchDfuViedo = "WatchDFUVideo";
    }

    /// <summary>
    /// The places a backup tutorial link is opened from.
    /// </summary>
    public enum LinkBlockType
    {
        MenuKeepData
    }

    public static class BackupFlowHelper
    {
        /// <summary>
        /// Opens the tutorial on keeping data, named after where it is opened from.
        /// </summary>
        public static void JumpLinkBakUp(LinkBlockType type)
        {
            TSCommon.Instance().JumpLink(ProductLinkType.Tutorial, type.ToString());
        }
    }
}
