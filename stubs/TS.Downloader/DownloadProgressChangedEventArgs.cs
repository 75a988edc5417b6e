// Stand-in for the maker's TS.Downloader library: the progress of one file's download.
using System;

namespace TS.Downloader
{
    public class DownloadProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// totalBytes is 0 while the size is unknown; bytesPerSecond is the recent speed.
        /// </summary>
        public DownloadProgressChangedEventArgs(long totalBytes, long bytesReceived, double bytesPerSecond)
        {
            TotalBytes = totalBytes;
            BytesReceived = bytesReceived;
            Speed = bytesPerSecond;
        }

        public long TotalBytes { get; private set; }

        public long BytesReceived { get; private set; }

        /// <summary>
        /// 0 to 100; 0 while the size is unknown.
        /// </summary>
        public double ProgressPercentage
        {
            get
            {
                return TotalBytes > 0 ? BytesReceived * 100.0 / TotalBytes : 0;
            }
        }

        /// <summary>
        /// Bytes per second.
        /// </summary>
        public double Speed { get; private set; }
    }
}
