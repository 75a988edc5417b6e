// Stand-in for the maker's DllWrapper library: feedback mail and log upload to the maker. Nothing
// is sent; what would be sent (with the compressed log file given) is written to the program's log.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using log4net;

namespace DllWrapper.FeedBack
{
    public static class FeedBack
    {
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        /// <summary>
        /// True when the mail was handed on (written to the log); false when the attachment named
        /// cannot be read.
        /// </summary>
        public static bool SendMail(int pid, string email, string content, string attachmentPath)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Feedback mail (not sent: no feedback service here)");
            text.AppendLine("  product: " + pid);
            text.AppendLine("  email: " + email);
            text.AppendLine("  content: " + content);
            bool success = true;
            if (!string.IsNullOrEmpty(attachmentPath))
            {
                success = DescribeFile(attachmentPath, text);
            }
            _logger.Info(text.ToString().TrimEnd());
            return success;
        }

        /// <summary>
        /// 0 when the file was handed on (written to the log); -1 when it cannot be read.
        /// </summary>
        public static int ReportFile(int pid, string fileName, string filePath)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Log upload (not sent: no upload service here)");
            text.AppendLine("  product: " + pid);
            text.AppendLine("  name: " + fileName);
            bool success = DescribeFile(filePath, text);
            _logger.Info(text.ToString().TrimEnd());
            return success ? 0 : -1;
        }

        /// <summary>
        /// Adds the file's path and size, and the entries when it is a zip archive.
        /// </summary>
        private static bool DescribeFile(string path, StringBuilder text)
        {
            try
            {
                FileInfo file = new FileInfo(path);
                text.AppendLine("  file: " + file.FullName + " (" + file.Length + " bytes)");
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    try
                    {
                        using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read))
                        {
                            foreach (ZipArchiveEntry entry in archive.Entries)
                            {
                                text.AppendLine("    " + entry.FullName + " (" + entry.Length + " bytes)");
                            }
                        }
                    }
                    catch (InvalidDataException)
                    {
                        text.AppendLine("    (not a zip archive)");
                    }
                }
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                text.AppendLine("  file: " + path + " cannot be read: " + ex.Message);
                return false;
            }
        }
    }
}
