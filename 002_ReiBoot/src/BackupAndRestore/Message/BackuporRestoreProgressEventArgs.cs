/*
 * Plain property bag for one backup or restore progress update: an operation code and description,
 * two progress values, error state, and one extra data string for each direction.
 */
namespace ReiBoot.BackupAndRestore.Message
{
    public class BackuporRestoreProgressEventArgs
    {
        public int OperationCode { get; set; }

        public string OperationDescription { get; set; }

        public double ProgressTotal { get; set; }

        public float OverallProgress { get; set; }

        public int ErrorCode { get; set; }

        public bool HasError { get; set; }

        public string BackupAdditionalData { get; set; }

        public string RestoreAdditionalData { get; set; }
    }
}
