// Stand-in for the maker's FeedbackCommon library: puts the feedback mail together (the program's
// logs compressed into a zip file) and hands it to the program's sender.
using System;
using System.IO;
using System.IO.Compression;
using FeedbackCommon.Models;
using log4net;

namespace FeedbackCommon.Helpers
{
    internal static class FeedbackSender
    {
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        /// <summary>
        /// True when the program's sender reports the mail sent.
        /// </summary>
        internal static bool Send(string email, string description, string info)
        {
            string logPath = CommonAction.RaiseCompressLog();
            string zipPath = null;
            string attachmentPath = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(logPath) && Directory.Exists(logPath))
                {
                    zipPath = Path.Combine(Path.GetTempPath(), "feedback_logs_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip");
                    CompressFolder(logPath, zipPath);
                    attachmentPath = zipPath;
                }
                else if (!string.IsNullOrEmpty(logPath) && File.Exists(logPath))
                {
                    attachmentPath = logPath;
                }

                FeedbackMailModel mail = new FeedbackMailModel
                {
                    UserEmailAddress = email,
                    MailContent = string.IsNullOrEmpty(info) ? description : description + Environment.NewLine + Environment.NewLine + info,
                    AttachmentPath = attachmentPath
                };
                return CommonAction.RaiseSendMail(mail);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                _logger.Info("FeedbackCommon: the logs cannot be compressed: " + ex.Message);
                return false;
            }
            finally
            {
                if (zipPath != null && File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }
            }
        }

        /// <summary>
        /// Every file under the folder, with its relative path; files still being written are read
        /// as they are.
        /// </summary>
        private static void CompressFolder(string folder, string zipPath)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (FileStream zipStream = new FileStream(zipPath, FileMode.Create, FileAccess.Write))
            using (ZipArchive archive = new ZipArchive(zipStream, ZipArchiveMode.Create))
            {
                foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                {
                    string name = file.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/');
                    using (FileStream input = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (Stream output = archive.CreateEntry(name, CompressionLevel.Optimal).Open())
                    {
                        input.CopyTo(output);
                    }
                }
            }
        }
    }
}
