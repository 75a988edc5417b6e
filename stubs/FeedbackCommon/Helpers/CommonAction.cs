// Stand-in for the maker's FeedbackCommon library: the hooks through which the feedback window asks
// the program for its logs, has the mail sent and opens the program's links.
using System;
using FeedbackCommon.Models;

namespace FeedbackCommon.Helpers
{
    public static class CommonAction
    {
        /// <summary>
        /// Returns the logs to attach: a folder (compressed here) or a file.
        /// </summary>
        public static event Func<string> CompressLog;

        /// <summary>
        /// Sends the mail; true when it was sent.
        /// </summary>
        public static event Func<FeedbackMailModel, bool> SendMailFunc;

        public static event Action CustomerCenterAction;

        public static event Action SupportAction;

        public static event Action OrderFAQAction;

        /// <summary>
        /// Null when the program gave no logs.
        /// </summary>
        internal static string RaiseCompressLog()
        {
            return CompressLog?.Invoke();
        }

        /// <summary>
        /// False when the program gave no sender.
        /// </summary>
        internal static bool RaiseSendMail(FeedbackMailModel mail)
        {
            Func<FeedbackMailModel, bool> send = SendMailFunc;
            return send != null && send(mail);
        }

        internal static void RaiseCustomerCenter()
        {
            CustomerCenterAction?.Invoke();
        }

        internal static void RaiseSupport()
        {
            SupportAction?.Invoke();
        }

        internal static void RaiseOrderFAQ()
        {
            OrderFAQAction?.Invoke();
        }
    }
}
