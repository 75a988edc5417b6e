// Stand-in for the maker's WebLogWrapper library: user actions logged to the maker's web log. Each
// entry that would be sent is written to the program's log.
using log4net;

namespace WebLogWrapper
{
    public class CWebLogWrapper
    {
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        private static readonly CWebLogWrapper _instance = new CWebLogWrapper();

        public static CWebLogWrapper GetInstance()
        {
            return _instance;
        }

        public void AddUserLog(WebLogInfo info)
        {
            if (info == null)
            {
                return;
            }
            _logger.Info(string.Format("Web log entry (not sent: no web log here): op {0}, activity {1}, language {2}, product {3}, site {4}, version {5} ({6}), email \"{7}\", param \"{8}\"",
                info.OP_ID, info.Activity_ID, info.Language_ID, info.Product_ID, info.Site_ID, info.Version, info.Version_ID, info.Reg_Email, info.Param));
        }
    }

    public class WebLogInfo
    {
        public int Activity_ID { get; set; }

        /// <summary>
        /// The LCID of the program's language.
        /// </summary>
        public int Language_ID { get; set; }

        public int OP_ID { get; set; }

        public int Product_ID { get; set; }

        public string Reg_Email { get; set; }

        public int Site_ID { get; set; }

        public string Version { get; set; }

        public int Version_ID { get; set; }

        public string Param { get; set; }
    }
}
