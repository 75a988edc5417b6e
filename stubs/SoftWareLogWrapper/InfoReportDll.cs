// Stand-in for the maker's SoftWareLogWrapper library: the problem report sent to the maker. Nothing
// is sent; the report that would be sent is written to the program's log.
using System;
using System.Runtime.InteropServices;
using System.Text;
using log4net;

namespace SoftWareLogWrapper
{
    public static class InfoReportDll
    {
        /// <summary>
        /// Longest text read from one argument.
        /// </summary>
        private const int MaxTextSize = 64 * 1024;

        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        /// <summary>
        /// The arguments point to zero-terminated UTF-8 texts. 0 when the report was handed on
        /// (written to the log); -1 when an argument is missing.
        /// </summary>
        public static int SendInfoReport(IntPtr product, IntPtr email, IntPtr content)
        {
            if (product == IntPtr.Zero || email == IntPtr.Zero || content == IntPtr.Zero)
            {
                return -1;
            }
            _logger.Info("Problem report (not sent: no report service here): product \"" + ReadText(product) + "\", email \"" + ReadText(email) + "\", content: " + ReadText(content));
            return 0;
        }

        private static string ReadText(IntPtr text)
        {
            int length = 0;
            while (length < MaxTextSize && Marshal.ReadByte(text, length) != 0)
            {
                length++;
            }
            byte[] bytes = new byte[length];
            Marshal.Copy(text, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
