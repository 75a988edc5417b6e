// Stand-in for the maker's MTDownloader library: the speed of the attached downloads together.
using System.Collections.Generic;
using MTDownloader.Business.Contract;

namespace MTDownloader.Business.Observer
{
    public class DownloadSpeedMonitor
    {
        private readonly Dictionary<IDownload, double> _speeds = new Dictionary<IDownload, double>();

        public void Attach(IDownload download)
        {
            MultiPartDownload own = MultiPartDownload.From(download);
            own.ProgressChanged += (sender, e) => SetSpeed(download, e.Speed);
            own.DownloadCompleted += (sender, e) => SetSpeed(download, 0);
        }

        /// <summary>
        /// Bytes per second; 0 when nothing is downloading.
        /// </summary>
        public long GetCurrentBytesPerSecond()
        {
            double total = 0;
            lock (_speeds)
            {
                foreach (double speed in _speeds.Values)
                {
                    total += speed;
                }
            }
            return (long)total;
        }

        private void SetSpeed(IDownload download, double speed)
        {
            lock (_speeds)
            {
                _speeds[download] = speed;
            }
        }
    }
}
