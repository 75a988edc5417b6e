/*
 * Each test gets its own temporary folder, a test configuration that points the backup library's
 * JSON file into that folder, and a plugged simulated device holding the marker text "photos and
 * notes". Backups and restores go through the BackupRestoreMgr singleton. The helpers clear it,
 * fill in the fields a page would set, then run BackuporRestoreImpl and block until it raises its
 * finished event. A backup is then parsed with BackupInfoHelper and recorded in the JSON library.
 * Restores take their settings from such a record, so each restore test runs Backup first. The
 * assertions follow the marker text to tell whether data came back, stayed or was erased.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using reiboot.core.backup;
using reiboot.core.device;
using ReiBoot.BackupAndRestore.Implementation;
using ReiBoot.BackupAndRestore.Message;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using Xunit;

namespace ReiBoot.Tests
{
    /// <summary>
    /// Backup and restore through BackuporRestoreImpl on the simulated device. The
    /// progress page (BackuporRestoreProcessVM) records a finished backup in TS_backups.json on the
    /// UI thread of WPF, so its recording step is followed here with the same helpers it calls.
    /// </summary>
    public class BackupTests : IDisposable
    {
        /// <summary>
        /// The assertions expect the plugged simulated device to have this UDID, since a parsed
        /// backup's Uuid and the recorded Uuid are both compared with it.
        /// </summary>
        private const string Udid = "00008030-001A2B3C4D5E6F";

        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets a fresh folder and an empty
        /// backup library.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "reiboot-tests-backup-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// TestConfig.Use comes before Set so the library path goes into the test configuration.
        /// The marker user data is set after the device is plugged in.
        /// </summary>
        public BackupTests()
        {
            TestConfig.Use();
            Directory.CreateDirectory(_root);
            TestConfig.Set("backup_json_lastSavePath", Path.Combine(_root, "TS_BackupFile", "TS_backups.json"));
            TestDevice.Plug();
            SimulatedDevice.Set("UserData", "photos and notes");
        }

        /// <summary>
        /// ResetData keeps the singleton's paths and password from carrying over into the next
        /// test; the recursive delete removes the backups and the JSON library.
        /// </summary>
        public void Dispose()
        {
            BackupRestoreMgr.Instance.ResetData();
            Directory.Delete(_root, true);
        }

        [Fact]
        public void Backup_EndsRecordedInTheLibraryAndReadableByBackupInfoHelper()
        {
            // An empty password gives an unencrypted backup, which the IsEncrypted assertion
            // checks below.
            string path = Backup(string.Empty);

            var info = new BackupInfoHelper();
            Assert.True(info.Parse(path));
            Assert.Equal(Udid, info.GetUuid());
            Assert.Equal("iPhone12,1", info.GetProductType());
            Assert.Equal("14.2", info.GetProductVersion());
            Assert.False(info.IsEncrypted());

            // Single holds because the folder is new: the only entry is the one Backup just
            // recorded.
            BackupFileInfo recorded = new BackupFileRepository("TS_backups.json").GetAllBackups().Single();
            Assert.Equal(path, recorded.Path);
            Assert.Equal(Udid, recorded.Uuid);
        }

        [Fact]
        public void Restore_PutsTheRecordedBackupBackOnTheDevice()
        {
            Backup(string.Empty);
            // Changing the data after the backup makes the restore's effect visible: only a real
            // restore brings the marker text back.
            SimulatedDevice.Set("UserData", "changed since");

            BackuporRestoreFinishedEventArgs result = Restore(new BackupFileRepository("TS_backups.json").GetAllBackups().Single());

            Assert.True(result.IsSuccess);
            Assert.Equal("photos and notes", SimulatedDevice.Get("UserData"));
        }

        [Fact]
        public void Restore_OfAnEncryptedBackup_RefusesAWrongPassword()
        {
            // As the backup page does on iOS 13 and later: the device encrypts with the password "1".
            Assert.Equal(1, DeviceManager.Ibk_enable_backup_pw(Udid, "1"));
            // Backup passes "1" on as the manager's Password; the device-side password set just
            // above is what makes the backup encrypted.
            string path = Backup("1");
            SimulatedDevice.Set("UserData", "changed since");

            // The password dialog's checks, for a backup and for a restore.
            Assert.Equal(0, DeviceManager.Ibk_verify_device_backup_pw(Udid, "2"));
            // The same file check gives 0 for the wrong password "2" and 1 for the right one. The
            // empty second argument is passed exactly as the test gives it.
            Assert.Equal(0, DeviceManager.Ibk_verify_backup_file_password(path, string.Empty, "2"));
            Assert.Equal(1, DeviceManager.Ibk_verify_backup_file_password(path, string.Empty, "1"));

            BackupFileInfo backup = new BackupFileRepository("TS_backups.json").GetAllBackups().Single();
            Assert.True(backup.IsEncrypted);
            // The record's password is what Restore hands to the manager, so a wrong one here must
            // fail with WrongPassword and leave the changed data untouched.
            backup.Password = "2";
            BackuporRestoreFinishedEventArgs result = Restore(backup);

            Assert.False(result.IsSuccess);
            Assert.Equal(BackupResult.WrongPassword, result.ErrorCode);
            Assert.Equal("changed since", SimulatedDevice.Get("UserData"));
        }

        [Fact]
        public void Backup_AfterAReset_HoldsNoneOfTheOldData()
        {
            // Find My and a backup password are switched on first, so the assertions after the
            // reset can show the reset cleared both.
            SimulatedDevice.Set("FindMyIPhone", "1");
            Assert.Equal(1, DeviceManager.Ibk_enable_backup_pw(Udid, "1"));

            Assert.True(IresetHelper.DeviceReset(Udid));
            string path = Backup(string.Empty);

            Assert.Equal(0, DeviceManager.Ibk_verify_device_fmip(Udid));
            var info = new BackupInfoHelper();
            Assert.True(info.Parse(path));
            Assert.False(info.IsEncrypted());
            // Every file of the new backup is searched for the marker text; the reset must have
            // erased the user data it came from.
            Assert.DoesNotContain(Directory.GetFiles(path, "*", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("photos and notes"));
        }

        [Fact]
        public void BackupFileRepository_AddsOnceRemovesAndKeepsItsJsonFile()
        {
            string json = Path.Combine(_root, "TS_BackupFile", "TS_backups.json");
            var repository = new BackupFileRepository("TS_backups.json");
            var backup = new BackupFileInfo { Uuid = Udid, Path = Path.Combine(_root, "a", Udid), Date = "2024-05-01 10:00:00" };

            Assert.True(repository.AddBackup(backup));
            // Same Uuid with the path in upper case is refused, so duplicates are found regardless
            // of path case.
            Assert.False(repository.AddBackup(new BackupFileInfo { Uuid = Udid, Path = backup.Path.ToUpperInvariant() }));
            Assert.Contains(backup.Path, File.ReadAllText(json));

            Assert.True(repository.DeleteSingleBackup(b => b.Path == backup.Path));
            // Removing the last entry leaves an empty JSON array, not an empty or missing file.
            Assert.Equal("[]", File.ReadAllText(json));

            // A broken file is started anew rather than failing every later call.
            File.WriteAllText(json, "{ not json");
            Assert.Empty(repository.GetAllBackups());
            Assert.True(repository.AddBackup(backup));
        }

        [Fact]
        public void BackupFileRepository_MakesItsJsonFileAgainWhenItWasDeleted()
        {
            // Building the first repository must create the TS_BackupFile folder, or the
            // Directory.Delete below would throw DirectoryNotFoundException.
            new BackupFileRepository("TS_backups.json");
            Directory.Delete(Path.Combine(_root, "TS_BackupFile"), true);

            var repository = new BackupFileRepository("TS_backups.json");

            Assert.True(repository.AddBackup(new BackupFileInfo { Uuid = Udid, Path = Path.Combine(_root, "b", Udid) }));
            Assert.Single(repository.GetAllBackups());
        }

        /// <summary>
        /// A backup as the backup page starts it (into a new dated folder under the chosen path)
        /// and as the progress page records it when it has finished.
        /// </summary>
        private string Backup(string password)
        {
            // Clearing first drops fields that only Restore sets, such as BackupFileUuid and
            // IsEncryption, which would otherwise remain from an earlier run in the same test.
            BackupRestoreMgr.Instance.ResetData();
            // A 14-digit UTC timestamp names a new folder under the test root, as the backup page
            // makes one per backup.
            BackupRestoreMgr.Instance.BackupFile = Path.Combine(_root, DateTime.UtcNow.ToString("yyyyMMddHHmmss"));
            BackupRestoreMgr.Instance.CurrentUuid = Udid;
            BackupRestoreMgr.Instance.Password = password;
            Directory.CreateDirectory(BackupRestoreMgr.Instance.BackupFile);
            Assert.True(Run(true).IsSuccess);

            // The backup ends up in a subfolder named by the device UUID inside BackupFile; Parse
            // failing here means nothing was written there.
            string path = Path.Combine(BackupRestoreMgr.Instance.BackupFile, BackupRestoreMgr.Instance.CurrentUuid);
            var info = new BackupInfoHelper();
            Assert.True(info.Parse(path));
            var repository = new BackupFileRepository("TS_backups.json");
            // These are the fields the progress page records. The Password is kept so that a later
            // Restore can hand it back to the manager, and AddBackup returns false for a duplicate
            // path.
            Assert.True(repository.AddBackup(new BackupFileInfo
            {
                Model = string.Format("{0} (iOS {1})", TS.Common.iOSUtil.iOSDeviceNameHelper.GetDeviceName(info.GetProductType()), info.GetProductVersion()),
                Name = info.GetName(),
                Date = TS.Common.Helper.TimeHelper.ToStr(info.GetDate()),
                Version = info.GetProductVersion(),
                Path = path,
                IsCustomized = true,
                IsEncrypted = info.IsEncrypted(),
                Uuid = info.GetUuid(),
                Password = BackupRestoreMgr.Instance.Password
            }));
            return path;
        }

        /// <summary>
        /// A restore as the backup list starts it from a recorded backup.
        /// </summary>
        private static BackuporRestoreFinishedEventArgs Restore(BackupFileInfo backup)
        {
            // For a restore, BackupFile is the backup's own UUID folder, one level deeper than the
            // folder Backup sets. CurrentUuid names the target device, and BackupFileUuid names
            // the device the backup came from.
            BackupRestoreMgr.Instance.ResetData();
            BackupRestoreMgr.Instance.BackupFile = backup.Path;
            BackupRestoreMgr.Instance.CurrentUuid = Udid;
            BackupRestoreMgr.Instance.Password = backup.Password;
            BackupRestoreMgr.Instance.BackupFileUuid = backup.Uuid;
            BackupRestoreMgr.Instance.IsEncryption = backup.IsEncrypted;
            return Run(false);
        }

        /// <summary>
        /// The handler is attached before StartBackupOrRestore, so a finish raised at once is not
        /// missed. finished is assigned before Set, so it is in place when Wait returns.
        /// </summary>
        private static BackuporRestoreFinishedEventArgs Run(bool isBackup)
        {
            var service = new BackuporRestoreImpl(isBackup);
            BackuporRestoreFinishedEventArgs finished = null;
            using (var done = new ManualResetEventSlim())
            {
                service.BackupRestoreFinishedEvent += (s, e) =>
                {
                    finished = e;
                    done.Set();
                };
                Assert.True(service.StartBackupOrRestore());
                // The 15-second limit turns a run that never finishes into a failed assertion
                // rather than a hung test run.
                Assert.True(done.Wait(TimeSpan.FromSeconds(15)));
            }
            return finished;
        }
    }
}
