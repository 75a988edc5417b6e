/*
 * Handler signature for IBackupRestoreService.BackupRestoreProgressEvent, taking the sender and
 * BackuporRestoreProgressEventArgs.
 */
using ReiBoot.BackupAndRestore.Message;

namespace ReiBoot.Interface
{
	public delegate void BackupRestoreProgressEventHandler(object sender, BackuporRestoreProgressEventArgs args);
}
