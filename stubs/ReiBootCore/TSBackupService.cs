// Stand-in for the native device backup service (reiboot.core.backup): the backup side of the one
// simulated device of SimulatedDevice.cs, which keeps in its file its backup password
// (BackupPassword), its backup encryption (BackupEncrypted=1 with a BackupPassword set), its Find My
// state (FindMyIPhone=1) and its data (UserData, one line of text). A backup writes the folder
// <root>\<UDID> with Info.plist and Manifest.plist (XML plists) and the data payload Data.txt; an
// encrypted backup keeps a salted check of the device's password, never the password. A restore
// reads such a folder back into the device. The device must be plugged in, in normal mode, with
// the UDID given. Result codes are those of BackupResult.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using reiboot.core.device;

namespace reiboot.core.backup
{
    /// <summary>
    /// Percent done (0-100) and the bytes copied so far of the total.
    /// </summary>
    public delegate void BackupProgressCallback(double percent, long doneBytes, long totalBytes);

    public static class BackupResult
    {
        public const int Success = 0;

        /// <summary>
        /// Stopped by the caller.
        /// </summary>
        public const int Stopped = -1;

        /// <summary>
        /// The run failed for a reason not listed here.
        /// </summary>
        public const int Failed = -2;

        /// <summary>
        /// The backup folder could not be created or written.
        /// </summary>
        public const int PathError = -4;

        /// <summary>
        /// The password does not open the encrypted backup.
        /// </summary>
        public const int WrongPassword = -6;

        /// <summary>
        /// The backup's drive has less free space than the backup needs.
        /// </summary>
        public const int LowDiskSpace = -105;

        /// <summary>
        /// No device with that UDID is plugged in in normal mode (or it went away during the run).
        /// </summary>
        public const int DeviceDisconnected = 107;

        /// <summary>
        /// The backup folder to restore does not exist.
        /// </summary>
        public const int BackupNotFound = 111;

        /// <summary>
        /// The folder is no complete backup (plists or data missing or unreadable).
        /// </summary>
        public const int BackupInvalid = 112;

        /// <summary>
        /// The backup was made on a newer iOS than the device has.
        /// </summary>
        public const int BackupNotFit = 113;

        /// <summary>
        /// Find My is on: the device refuses a restore.
        /// </summary>
        public const int FindMyOn = 208;
    }

    public static class TSBackupService
    {
        public const string ManifestFile = "Manifest.plist";

        public const string InfoFile = "Info.plist";

        public const string DataFile = "Data.txt";

        private const int Steps = 10;

        private const int StepDelayMs = 100;

        private static bool IsDevice(string udid)
        {
            return !string.IsNullOrEmpty(udid)
                && string.Equals(SimulatedDevice.Mode, "Normal", StringComparison.OrdinalIgnoreCase)
                && string.Equals(SimulatedDevice.Get("UDID"), udid, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsEncrypted(Dictionary<string, string> device)
        {
            string flag;
            string password;
            return device.TryGetValue("BackupEncrypted", out flag) && flag != "0" && flag != string.Empty
                && device.TryGetValue("BackupPassword", out password) && !string.IsNullOrEmpty(password);
        }

        private static string Get(Dictionary<string, string> device, string key)
        {
            string value;
            return device.TryGetValue(key, out value) ? value : string.Empty;
        }

        /// <summary>
        /// 1 when the device encrypts its backups, 0 when not, -1 without that device.
        /// </summary>
        public static int IsDeviceEncrypted(string udid)
        {
            if (!IsDevice(udid))
            {
                return -1;
            }
            return IsEncrypted(SimulatedDevice.Read()) ? 1 : 0;
        }

        /// <summary>
        /// 1 when the password is the device's backup password, 0 when not (or none is set), -1
        /// without that device.
        /// </summary>
        public static int VerifyDevicePassword(string udid, string password)
        {
            if (!IsDevice(udid))
            {
                return -1;
            }
            var device = SimulatedDevice.Read();
            return IsEncrypted(device) && !string.IsNullOrEmpty(password) && Get(device, "BackupPassword") == password ? 1 : 0;
        }

        /// <summary>
        /// Turns backup encryption on with the password: 1 when done, 0 when it is on already or the
        /// password is empty, -1 without that device.
        /// </summary>
        public static int EnablePassword(string udid, string password)
        {
            if (!IsDevice(udid))
            {
                return -1;
            }
            if (string.IsNullOrEmpty(password) || IsEncrypted(SimulatedDevice.Read()))
            {
                return 0;
            }
            SimulatedDevice.Set(new Dictionary<string, string>
            {
                { "BackupEncrypted", "1" },
                { "BackupPassword", password }
            });
            return 1;
        }

        /// <summary>
        /// Turns backup encryption off: 1 when done, 0 when it is off or the password is wrong, -1
        /// without that device.
        /// </summary>
        public static int DisablePassword(string udid, string password)
        {
            if (VerifyDevicePassword(udid, password) != 1)
            {
                return IsDevice(udid) ? 0 : -1;
            }
            SimulatedDevice.Set(new Dictionary<string, string>
            {
                { "BackupEncrypted", "0" },
                { "BackupPassword", string.Empty }
            });
            return 1;
        }

        /// <summary>
        /// 1 when Find My is on, 0 when off, -1 without that device.
        /// </summary>
        public static int IsFindMyOn(string udid)
        {
            if (!IsDevice(udid))
            {
                return -1;
            }
            return SimulatedDevice.GetNumber("FindMyIPhone") != 0 ? 1 : 0;
        }

        /// <summary>
        /// The backup folder: the path itself when it holds a manifest, else its subfolder named by
        /// the source UDID when that holds one, else the path; null when the path does not exist.
        /// </summary>
        private static string FindBackupFolder(string path, string sourceUdid)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                return null;
            }
            if (!File.Exists(Path.Combine(path, ManifestFile)) && !string.IsNullOrEmpty(sourceUdid)
                && File.Exists(Path.Combine(path, sourceUdid, ManifestFile)))
            {
                return Path.Combine(path, sourceUdid);
            }
            return path;
        }

        private static Dictionary<string, object> ReadManifest(string folder)
        {
            if (folder == null || BackupPlist.Read(Path.Combine(folder, InfoFile)) == null)
            {
                return null;
            }
            var manifest = BackupPlist.Read(Path.Combine(folder, ManifestFile));
            return manifest != null && manifest.ContainsKey("Lockdown") ? manifest : null;
        }

        /// <summary>
        /// 1 for an encrypted backup, 0 for a plain one, -2 when the folder is no backup.
        /// </summary>
        public static int CheckBackupFolder(string path, string sourceUdid)
        {
            var manifest = ReadManifest(FindBackupFolder(path, sourceUdid));
            if (manifest == null)
            {
                return -2;
            }
            return BackupPlist.GetBool(manifest, "IsEncrypted") ? 1 : 0;
        }

        /// <summary>
        /// 1 when the password opens the backup (any password opens a plain one), 0 when not, -2
        /// when the folder is no backup.
        /// </summary>
        public static int VerifyBackupPassword(string path, string sourceUdid, string password)
        {
            var manifest = ReadManifest(FindBackupFolder(path, sourceUdid));
            if (manifest == null)
            {
                return -2;
            }
            return Opens(manifest, password) ? 1 : 0;
        }

        private static bool Opens(Dictionary<string, object> manifest, string password)
        {
            if (!BackupPlist.GetBool(manifest, "IsEncrypted"))
            {
                return true;
            }
            try
            {
                byte[] salt = Convert.FromBase64String(BackupPlist.GetString(manifest, "PasswordSalt"));
                return !string.IsNullOrEmpty(password) && PasswordCheck(password, salt) == BackupPlist.GetString(manifest, "PasswordCheck");
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static string PasswordCheck(string password, byte[] salt)
        {
            using (var derive = new Rfc2898DeriveBytes(password, salt, 1000))
            {
                return Convert.ToBase64String(derive.GetBytes(32));
            }
        }

        /// <summary>
        /// Stopped or unplugged since the last step, else Success.
        /// </summary>
        private static int CheckRun(string udid, CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return BackupResult.Stopped;
            }
            return IsDevice(udid) ? BackupResult.Success : BackupResult.DeviceDisconnected;
        }

        /// <summary>
        /// Backs the device up into backupRoot\udid. A run that does not succeed removes the folder
        /// it created.
        /// </summary>
        public static int Backup(string udid, string backupRoot, BackupProgressCallback progress, CancellationToken token)
        {
            if (!IsDevice(udid))
            {
                return BackupResult.DeviceDisconnected;
            }
            if (string.IsNullOrEmpty(backupRoot))
            {
                return BackupResult.PathError;
            }
            var device = SimulatedDevice.Read();
            byte[] data = Encoding.UTF8.GetBytes(Get(device, "UserData"));
            string folder = Path.Combine(backupRoot, udid);
            try
            {
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(folder)));
                if (drive.IsReady && drive.AvailableFreeSpace < data.Length + 64 * 1024)
                {
                    return BackupResult.LowDiskSpace;
                }
            }
            catch (Exception)
            {
            }

            bool created = !Directory.Exists(folder);
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception)
            {
                return BackupResult.PathError;
            }

            int result = Copy(udid, data.Length, progress, token);
            if (result == BackupResult.Success)
            {
                try
                {
                    WriteBackup(folder, device, data);
                }
                catch (Exception)
                {
                    result = BackupResult.PathError;
                }
            }
            if (result != BackupResult.Success)
            {
                if (created)
                {
                    try
                    {
                        Directory.Delete(folder, true);
                    }
                    catch (Exception)
                    {
                    }
                }
                return result;
            }
            progress?.Invoke(100, data.Length, data.Length);
            return BackupResult.Success;
        }

        /// <summary>
        /// The steps of a copy, each checking for a stop or an unplugged device; reports all but the
        /// last step (100 %), which the caller reports once its files are in place.
        /// </summary>
        private static int Copy(string udid, long total, BackupProgressCallback progress, CancellationToken token)
        {
            for (int step = 1; step < Steps; step++)
            {
                token.WaitHandle.WaitOne(StepDelayMs);
                int result = CheckRun(udid, token);
                if (result != BackupResult.Success)
                {
                    return result;
                }
                progress?.Invoke(step * 100.0 / Steps, total * step / Steps, total);
            }
            token.WaitHandle.WaitOne(StepDelayMs);
            return CheckRun(udid, token);
        }

        private static void WriteBackup(string folder, Dictionary<string, string> device, byte[] data)
        {
            DateTime now = DateTime.UtcNow;
            string udid = Get(device, "UDID");
            File.WriteAllBytes(Path.Combine(folder, DataFile), data);

            BackupPlist.Write(Path.Combine(folder, InfoFile), new Dictionary<string, object>
            {
                { "Build Version", Get(device, "BuildVersion") },
                { "Device Name", Get(device, "DeviceName") },
                { "Display Name", Get(device, "DeviceName") },
                { "IsCustomized", true },
                { "Last Backup Date", now },
                { "Product Type", Get(device, "ProductType") },
                { "Product Version", Get(device, "OSVersion") },
                { "Serial Number", Get(device, "SerialNumber") },
                { "Target Identifier", udid },
                { "Target Type", "Device" },
                { "Unique Identifier", udid.ToUpperInvariant() }
            });

            bool encrypted = IsEncrypted(device);
            var manifest = new Dictionary<string, object>
            {
                { "Date", now },
                { "IsEncrypted", encrypted },
                { "Version", "10.0" },
                { "WasPasscodeSet", Get(device, "PasswordProtected") == "1" },
                { "Lockdown", new Dictionary<string, object>
                    {
                        { "BuildVersion", Get(device, "BuildVersion") },
                        { "DeviceName", Get(device, "DeviceName") },
                        { "ProductType", Get(device, "ProductType") },
                        { "ProductVersion", Get(device, "OSVersion") },
                        { "SerialNumber", Get(device, "SerialNumber") },
                        { "UniqueDeviceID", udid }
                    }
                }
            };
            if (encrypted)
            {
                byte[] salt = new byte[16];
                using (var random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(salt);
                }
                manifest["PasswordSalt"] = Convert.ToBase64String(salt);
                manifest["PasswordCheck"] = PasswordCheck(Get(device, "BackupPassword"), salt);
            }
            BackupPlist.Write(Path.Combine(folder, ManifestFile), manifest);
        }

        /// <summary>
        /// Restores the backup folder (or its subfolder named by sourceUdid) to the device: its data
        /// replaces the device's. The backup must be complete, of an iOS not newer than the
        /// device's, opened by the password when encrypted, and Find My must be off.
        /// </summary>
        public static int Restore(string udid, string backupPath, string sourceUdid, string password, BackupProgressCallback progress, CancellationToken token)
        {
            if (!IsDevice(udid))
            {
                return BackupResult.DeviceDisconnected;
            }
            string folder = FindBackupFolder(backupPath, sourceUdid);
            if (folder == null)
            {
                return BackupResult.BackupNotFound;
            }
            var manifest = ReadManifest(folder);
            string dataPath = Path.Combine(folder, DataFile);
            if (manifest == null || !File.Exists(dataPath))
            {
                return BackupResult.BackupInvalid;
            }
            var lockdown = manifest["Lockdown"] as IDictionary<string, object>;
            if (IsNewer(BackupPlist.GetString(lockdown, "ProductVersion"), SimulatedDevice.Get("OSVersion")))
            {
                return BackupResult.BackupNotFit;
            }
            if (IsFindMyOn(udid) != 0)
            {
                return BackupResult.FindMyOn;
            }
            if (!Opens(manifest, password))
            {
                return BackupResult.WrongPassword;
            }
            string data;
            try
            {
                data = File.ReadAllText(dataPath, Encoding.UTF8);
            }
            catch (Exception)
            {
                return BackupResult.BackupInvalid;
            }

            long total = Encoding.UTF8.GetByteCount(data);
            int result = Copy(udid, total, progress, token);
            if (result != BackupResult.Success)
            {
                return result;
            }
            SimulatedDevice.Set("UserData", data.Replace("\r", " ").Replace("\n", " "));
            progress?.Invoke(100, total, total);
            return BackupResult.Success;
        }

        /// <summary>
        /// True when the backup's version (e.g. "14.2") is newer than the device's; an unreadable
        /// version counts as not newer.
        /// </summary>
        private static bool IsNewer(string backupVersion, string deviceVersion)
        {
            Version backup;
            Version current;
            return TryParseVersion(backupVersion, out backup) && TryParseVersion(deviceVersion, out current) && backup > current;
        }

        private static bool TryParseVersion(string text, out Version version)
        {
            if (!string.IsNullOrEmpty(text) && text.IndexOf('.') < 0)
            {
                text += ".0";
            }
            return Version.TryParse(text, out version);
        }
    }
}
