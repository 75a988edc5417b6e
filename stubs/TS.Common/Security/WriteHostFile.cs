// Stand-in for the maker's hosts-file guard: keeps the system hosts file from redirecting
// Apple's restore and signing servers, which makes restores fail (error 3194).
using System;
using System.IO;
using System.Linq;

namespace TS.Common.Security
{
    public static class WriteHostFile
    {
        private static readonly string[] _appleHosts = { "gs.apple.com", "albert.apple.com", "appldnld.apple.com", "mesu.apple.com" };

        public static void Modify()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "drivers", "etc", "hosts");
            if (!File.Exists(path))
            {
                return;
            }
            string[] lines = File.ReadAllLines(path);
            string[] kept = lines.Where(line => !IsAppleRedirect(line)).ToArray();
            if (kept.Length != lines.Length)
            {
                File.WriteAllLines(path, kept);
                log4net.LogManager.GetLogger("loginfo").Info("hosts: removed redirects of Apple's servers");
            }
        }

        private static bool IsAppleRedirect(string line)
        {
            string text = line.Trim();
            if (text.Length == 0 || text.StartsWith("#"))
            {
                return false;
            }
            string[] parts = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Skip(1).TakeWhile(part => !part.StartsWith("#")).Any(host => _appleHosts.Contains(host.ToLowerInvariant()));
        }
    }
}
