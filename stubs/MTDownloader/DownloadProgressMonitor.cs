// Stand-in for the maker's MTDownloader library: remembers how far each attached download is.
using System.Collections.Generic;
using MTDownloader.Business.Contract;
using TS.Downloader;

namespace MTDownloader.Business.Observer
{
    public class DownloadProgressMonitor
    {
        private readonly Dictionary<IDownload, DownloadProgressChangedEventArgs> _progress = new Dictionary<IDownload, DownloadProgressChangedEventArgs>();

        public void Attach(IDownload download)
        {
            MultiPartDownload own = MultiPartDownload.From(download);
            lock (_progress)
            {
                _progress[download] = new DownloadProgressChangedEventArgs(0, 0, 0);
            }
            own.ProgressChanged += (sender, e) =>
            {
                lock (_progress)
                {
                    _progress[download] = e;
                }
            };
        }

        public long GetCurrentProgressInBytes(IDownload download)
        {
            return Get(download).BytesReceived;
        }

        /// <summary>
        /// 0 while the size is not known yet.
        /// </summary>
        public long GetTotalFilesizeInBytes(IDownload download)
        {
            return Get(download).TotalBytes;
        }

        private DownloadProgressChangedEventArgs Get(IDownload download)
        {
            lock (_progress)
            {
                DownloadProgressChangedEventArgs progress;
                return _progress.TryGetValue(download, out progress) ? progress : new DownloadProgressChangedEventArgs(0, 0, 0);
            }
        }
    }
}
