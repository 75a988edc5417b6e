/*
 * Handler signature for IBackupRestoreService.BackupRestoreFinishedEvent, taking the sender and
 * BackuporRestoreFinishedEventArgs.
 */
using ReiBoot.BackupAndRestore.Message;

namespace ReiBoot.Interface
{
	public delegate void BackupRestoreFinishedEventHandler(object sender, BackuporRestoreFinishedEventArgs args);
}
