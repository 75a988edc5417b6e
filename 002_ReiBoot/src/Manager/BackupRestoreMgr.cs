/*
 * Holds, in one lazily created shared instance, the details of the backup file being handled:
 * path, size, version, UUID, current UUID, password and two encryption flags. ResetData puts all
 * eight properties back to their initial values.
 */
using ReiBoot.Helper;

namespace ReiBoot.Manager
{
    class BackupRestoreMgr
    {

        static BackupRestoreMgr _instance = null;
        static readonly object _lock = new object();

        /// <summary>
        /// The outer null test skips the lock once the instance exists. The inner test stops two
        /// threads that both passed the first test from creating two instances.
        /// </summary>
        public static BackupRestoreMgr Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new BackupRestoreMgr();
                        }
                    }
                }
                return _instance;
            }
        }
        public void ResetData()
        {
            BackupFile = string.Empty;
            IsEncryption = false;
            BackupFileSize = 0;
            BackupFileUuid = string.Empty;
            Password = string.Empty;
            IsSelfEncryption = false;
            CurrentUuid = string.Empty;
            BackupFileVersion = string.Empty;


        }
        public string BackupFile { get; set; } = string.Empty;
        public double BackupFileSize { get; set; } = 0;
        public bool IsSelfEncryption { get; set; } = false;
        public bool IsEncryption { get; set; } = false;
        public string CurrentUuid { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public string BackupFileUuid { get; set; } = string.Empty;
        public string BackupFileVersion { get; set; } = string.Empty;
    }
}
