/*
 * Contract to start and stop a backup or restore job. StartBackupOrRestore returns a bool, and
 * subscribers hear of the job through its started, progress and finished events.
 */
using ReiBoot.BackupAndRestore.Message;

namespace ReiBoot.Interface
{
	internal interface IBackupRestoreService
	{
		event BackupRestoreStartedEventHandler BackupRestoreStaredEvent;

		event BackupRestoreProgressEventHandler BackupRestoreProgressEvent;

		event BackupRestoreFinishedEventHandler BackupRestoreFinishedEvent;

		bool StartBackupOrRestore();

		void StopBackupOrRestore();
	}
}
