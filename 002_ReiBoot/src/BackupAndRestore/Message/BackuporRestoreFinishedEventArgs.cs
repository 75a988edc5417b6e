/*
 * Event data reporting whether a backup or restore succeeded, with an error code and message.
 */
using System;

namespace ReiBoot.BackupAndRestore.Message
{
    public class BackuporRestoreFinishedEventArgs : EventArgs
    {
        public bool IsSuccess { get; set; }

        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; }
    }
}
