// Stand-in for the maker's TS.Common helpers: MD5 and SHA-1 of a file, in lower-case hex.
using System;
using System.IO;
using System.Security.Cryptography;
using log4net;

namespace TS.Common.Helper
{
    public static class FileChecksum
    {
        private static readonly ILog _log = LogManager.GetLogger("loginfo");

        /// <summary>
        /// The file's MD5; empty when the file cannot be read.
        /// </summary>
        public static string MD5File(string file)
        {
            using (HashAlgorithm md5 = MD5.Create())
            {
                return HashFile(md5, file);
            }
        }

        /// <summary>
        /// The file's SHA-1; empty when the file cannot be read.
        /// </summary>
        public static string SHA1File(string file)
        {
            using (HashAlgorithm sha1 = SHA1.Create())
            {
                return HashFile(sha1, file);
            }
        }

        private static string HashFile(HashAlgorithm algorithm, string file)
        {
            try
            {
                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1024 * 1024))
                {
                    return BitConverter.ToString(algorithm.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
                }
            }
            catch (Exception ex)
            {
                _log.Info("Checksum of " + file + " failed: " + ex.Message);
                return string.Empty;
            }
        }
    }
}
