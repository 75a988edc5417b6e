using System;
using System.Threading;
using System.Threading.Tasks;
using reiboot.core.backup;
using ReiBoot.BackupAndRestore.Message;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Manager;
using TS.Common.Helper;

namespace ReiBoot.BackupAndRestore.Implementation
{
    /// <summary>
    /// Runs one backup or restore of the current device through the device's backup service, on a
    /// worker thread. The job's data is taken from BackupRestoreMgr when it starts: a backup goes
    /// into BackupFile, where the device writes the folder named by its UUID (CurrentUuid); a restore
    /// reads the backup folder BackupFile (made by BackupFileUuid) with Password. Events come from
    /// the worker thread: started, progress in percent with the copied size as text, and finished
    /// with the device's result code (0 success, -1 stopped; the others as in
    /// reiboot.core.backup.BackupResult: 107 device gone, 111 backup not found, 112/113 backup
    /// invalid or newer than the device, -4 path error, -105 low disk space).
    /// </summary>
    internal class BackuporRestoreImpl : IBackupRestoreService
    {
        private readonly bool _isBackup;
        private CancellationTokenSource _cancel;
        private Task _task;

        public BackuporRestoreImpl(bool isBackup)
        {
            _isBackup = isBackup;
        }

        public event BackupRestoreStartedEventHandler BackupRestoreStaredEvent;

        public event BackupRestoreProgressEventHandler BackupRestoreProgressEvent;

        public event BackupRestoreFinishedEventHandler BackupRestoreFinishedEvent;

        /// <summary>
        /// False only while a run of this object is still going; every started run ends with the
        /// finished event.
        /// </summary>
        public bool StartBackupOrRestore()
        {
            if (_task != null && !_task.IsCompleted)
            {
                return false;
            }
            string uuid = BackupRestoreMgr.Instance.CurrentUuid;
            string path = BackupRestoreMgr.Instance.BackupFile;
            string sourceUuid = BackupRestoreMgr.Instance.BackupFileUuid;
            string password = BackupRestoreMgr.Instance.Password;
            CancellationTokenSource cancel = new CancellationTokenSource();
            _cancel = cancel;
            _task = Task.Factory.StartNew(() => Run(uuid, path, sourceUuid, password, cancel.Token),
                CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            return true;
        }

        /// <summary>
        /// Asks the running job to stop; it ends with the finished event and error code -1.
        /// </summary>
        public void StopBackupOrRestore()
        {
            _cancel?.Cancel();
        }

        private void Run(string uuid, string path, string sourceUuid, string password, CancellationToken token)
        {
            LogHelper.WriteLog(string.Format("{0} start: {1}", _isBackup ? "Backup" : "Restore", path));
            BackupRestoreStaredEvent?.Invoke(this, EventArgs.Empty);
            int code;
            try
            {
                code = _isBackup
                    ? TSBackupService.Backup(uuid, path, OnProgress, token)
                    : TSBackupService.Restore(uuid, path, sourceUuid, password, OnProgress, token);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Backup or restore failed", ex);
                code = BackupResult.Failed;
            }
            // A stop asked for wins over what the device reported after it.
            if (code != BackupResult.Success && token.IsCancellationRequested)
            {
                code = BackupResult.Stopped;
            }
            LogHelper.WriteLog(string.Format("{0} finished: {1}", _isBackup ? "Backup" : "Restore", code));
            BackupRestoreFinishedEvent?.Invoke(this, new BackuporRestoreFinishedEventArgs
            {
                IsSuccess = code == BackupResult.Success,
                ErrorCode = code
            });
        }

        private void OnProgress(double percent, long doneBytes, long totalBytes)
        {
            string size = doneBytes.ToStorage();
            BackupRestoreProgressEvent?.Invoke(this, new BackuporRestoreProgressEventArgs
            {
                ProgressTotal = percent,
                OverallProgress = (float)percent,
                BackupAdditionalData = size,
                RestoreAdditionalData = size
            });
        }
    }
}
