using reiboot.core.backup;

namespace ReiBoot.Manager
{
    /// <summary>
    /// The device's backup service (reiboot.core.backup): backup password, Find My state and
    /// backup folder checks of the device with the given UDID. Negative results mean no such
    /// device (-1) or no backup (-2).
    /// </summary>
    public partial class DeviceManager
    {
        /// <summary>
        /// 1 when the device encrypts its backups, 0 when not.
        /// </summary>
        public static int Ibk_verify_device_encrypted(string uuid)
        {
            return TSBackupService.IsDeviceEncrypted(uuid);
        }

        /// <summary>
        /// 1 when the password is the device's backup password.
        /// </summary>
        public static int Ibk_verify_device_backup_pw(string uuid, string password)
        {
            return TSBackupService.VerifyDevicePassword(uuid, password);
        }

        /// <summary>
        /// Turns backup encryption on with the password; 1 when done.
        /// </summary>
        public static int Ibk_enable_backup_pw(string uuid, string password)
        {
            return TSBackupService.EnablePassword(uuid, password);
        }

        /// <summary>
        /// Turns backup encryption off; 1 when done, 0 when the password is wrong or it is off.
        /// </summary>
        public static int Ibk_disable_backup_pw(string uuid, string password)
        {
            return TSBackupService.DisablePassword(uuid, password);
        }

        /// <summary>
        /// 0 when Find My is off, 1 when on.
        /// </summary>
        public static int Ibk_verify_device_fmip(string uuid)
        {
            return TSBackupService.IsFindMyOn(uuid);
        }

        /// <summary>
        /// The backup folder path (or its subfolder named by sourceUuid): 1 encrypted, 0 plain,
        /// -2 not a backup.
        /// </summary>
        public static int Ibk_verify_file_status(string path, string sourceUuid)
        {
            return TSBackupService.CheckBackupFolder(path, sourceUuid);
        }

        /// <summary>
        /// 1 when the password opens the backup folder (a plain backup needs none), 0 when not,
        /// -2 not a backup.
        /// </summary>
        public static int Ibk_verify_backup_file_password(string path, string sourceUuid, string password)
        {
            return TSBackupService.VerifyBackupPassword(path, sourceUuid, password);
        }
    }
}
