// Stand-in for the maker's FeedbackCommon library: the program's settings for the feedback window.
using TS.Base;

namespace FeedbackCommon.Helpers
{
    public static class ResourceDictionaryHelper
    {
        /// <summary>
        /// The picture the feedback window shows once the mail is sent.
        /// </summary>
        public static string SuccessImagePath { get; set; }

        /// <summary>
        /// The program's logger; the stand-in writes to the log through log4net ("loginfo").
        /// </summary>
        internal static ILogBase Logger { get; private set; }

        public static void InitLogger(ILogBase logger)
        {
            Logger = logger;
        }
    }
}
