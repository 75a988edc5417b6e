// Stand-in for the maker's TS.Common helpers: drives, free space, folder sizes, permissions,
// copying and deleting files and folders.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using log4net;

namespace TS.Common.Helper
{
    public static class DiskHelper
    {
        private static readonly ILog _log = LogManager.GetLogger("loginfo");

        /// <summary>
        /// The root of the path's drive: "D:\" with the separator, "D:" without it.
        /// </summary>
        public static string GetPathRoot(string path, bool withSeparator)
        {
            string root = Path.GetPathRoot(Path.GetFullPath(path));
            if (!withSeparator)
            {
                string trimmed = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                if (trimmed.Length > 0)
                {
                    root = trimmed;
                }
            }
            return root;
        }

        /// <summary>
        /// The root ("D:\") of the fixed drive with the most free space, the system drive left
        /// out when asked.
        /// </summary>
        public static string GetHardDiskLargestFreeSpace(bool excludeSystemDrive)
        {
            string systemDir = Environment.SystemDirectory;
            string systemRoot = string.IsNullOrEmpty(systemDir) ? string.Empty : Path.GetPathRoot(systemDir);
            DriveInfo best = null;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (drive.DriveType != DriveType.Fixed || !drive.IsReady)
                    {
                        continue;
                    }
                    if (excludeSystemDrive && string.Equals(drive.RootDirectory.FullName, systemRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (best == null || drive.AvailableFreeSpace > best.AvailableFreeSpace)
                    {
                        best = drive;
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            return best != null ? best.RootDirectory.FullName : Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Free bytes on the drive with the given root; 0 when it cannot be read.
        /// </summary>
        public static long GetHardDiskFreeSpace(string root)
        {
            try
            {
                return new DriveInfo(root).AvailableFreeSpace;
            }
            catch (Exception ex)
            {
                _log.Info("GetHardDiskFreeSpace " + root + ": " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Free bytes on the drive that holds the path; 0 when it cannot be read.
        /// </summary>
        public static long GetSpecifyDirectoryFreeSpace(string path)
        {
            try
            {
                return GetHardDiskFreeSpace(GetPathRoot(path, true));
            }
            catch (Exception ex)
            {
                _log.Info("GetSpecifyDirectoryFreeSpace " + path + ": " + ex.Message);
                return 0;
            }
        }

        public static bool CheckReadPermissionOnDir(string dir)
        {
            try
            {
                Directory.EnumerateFileSystemEntries(dir).FirstOrDefault();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True when a file can be created (and removed again) in the folder.
        /// </summary>
        public static bool CheckWritePermissionOnDir(string dir)
        {
            try
            {
                string probe = Path.Combine(dir, "~write_" + Guid.NewGuid().ToString("N") + ".tmp");
                using (new FileStream(probe, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Bytes of all the files under the folder; 0 when it does not exist.
        /// </summary>
        public static long GetFolderSize(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return 0;
            }
            return new DirectoryInfo(dir).EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
        }

        public static void CopyDirectory(string sourceDir, string destDir)
        {
            Directory.CreateDirectory(destDir);
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                File.Copy(file, Path.Combine(destDir, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(sourceDir))
            {
                CopyDirectory(dir, Path.Combine(destDir, Path.GetFileName(dir)));
            }
        }

        /// <summary>
        /// Deletes the file if it is there, read-only or not; a failure is logged.
        /// </summary>
        public static void DeleteFile(string file)
        {
            try
            {
                if (File.Exists(file))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                _log.Info("DeleteFile " + file + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes the folder and all it holds, read-only files too; a failure is logged.
        /// </summary>
        public static void DeleteDirectory(string dir)
        {
            try
            {
                if (Directory.Exists(dir))
                {
                    foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                    }
                    Directory.Delete(dir, true);
                }
            }
            catch (Exception ex)
            {
                _log.Info("DeleteDirectory " + dir + ": " + ex.Message);
            }
        }

        /// <summary>
        /// A byte count as text with its unit, e.g. "4.5 GB".
        /// </summary>
        public static string ToStorage(this double size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            int unit = 0;
            while (Math.Abs(size) >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return size.ToString("0.##", CultureInfo.InvariantCulture) + " " + units[unit];
        }

        public static string ToStorage(this long size)
        {
            return ((double)size).ToStorage();
        }
    }
}
