// Stand-in for the maker's TS.Base library: the progress of an IDownload run.
using System;

namespace TS.Base.Download
{
    public class DownloadProgressEventArgs : EventArgs
    {
        /// <summary>
        /// speed in bytes per second.
        /// </summary>
        public DownloadProgressEventArgs(long totalBytes, long bytesReceived, double speed)
        {
            TotalBytes = totalBytes;
            BytesReceived = bytesReceived;
            Speed = speed;
        }

        public long TotalBytes { get; private set; }

        public long BytesReceived { get; private set; }

        public double Speed { get; private set; }
    }
}
