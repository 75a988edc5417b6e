// Stand-in for the maker's TS.Common anti-tamper check: compares the program's files with the
// manifest the build wrote beside them ("files.sha256", see AntiCrack.targets: one
// "<SHA-256 in hex>  <path relative to the program folder>" line per file).
using System;
using System.IO;
using System.Security.Cryptography;
using log4net;

namespace TS.Common.AntiCrackImpl
{
    public static class AntiCrackImpl
    {
        public const string ManifestName = "files.sha256";

        private static readonly ILog _log = LogManager.GetLogger("loginfo");

        /// <summary>
        /// True when the manifest is missing or unreadable, or a file it lists is missing or
        /// differs from what the build recorded.
        /// </summary>
        public static bool CheckFilesBeModified()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string manifest = Path.Combine(baseDir, ManifestName);
            if (!File.Exists(manifest))
            {
                _log.Info("Files check: " + ManifestName + " is missing.");
                return true;
            }
            try
            {
                using (SHA256 sha = SHA256.Create())
                {
                    foreach (string line in File.ReadAllLines(manifest))
                    {
                        string text = line.Trim();
                        if (text.Length == 0)
                        {
                            continue;
                        }
                        int space = text.IndexOf(' ');
                        if (space <= 0)
                        {
                            _log.Info("Files check: bad line in " + ManifestName + ": " + text);
                            return true;
                        }
                        string expected = text.Substring(0, space);
                        string file = Path.Combine(baseDir, text.Substring(space).Trim().TrimStart('*'));
                        if (!File.Exists(file))
                        {
                            _log.Info("Files check: " + file + " is missing.");
                            return true;
                        }
                        string actual;
                        using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        {
                            actual = BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
                        }
                        if (!string.Equals(expected, actual, StringComparison.OrdinalIgnoreCase))
                        {
                            _log.Info("Files check: " + file + " has been modified.");
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Info("Files check: " + ManifestName + " could not be checked: " + ex.Message);
                return true;
            }
            return false;
        }
    }
}
