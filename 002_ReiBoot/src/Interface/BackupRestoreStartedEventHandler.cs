/*
 * Handler signature for IBackupRestoreService.BackupRestoreStaredEvent; it passes only plain
 * EventArgs, with no data.
 */
using System;

namespace ReiBoot.Interface
{
	public delegate void BackupRestoreStartedEventHandler(object sender, EventArgs args);
}
