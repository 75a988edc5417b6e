// Stand-in for the maker's TS.Base library: a downloader as the shared components drive it.
using System;

namespace TS.Base.Download
{
    public interface IDownload : IDisposable
    {
        event EventHandler<AsyncDownCompleteEventArgs> Completed;

        event EventHandler<DownloadProgressEventArgs> ProgressChanged;

        void SetParameter(DownloadInfo info);

        /// <summary>
        /// Downloads url into folder; without a file name the name is taken from the url.
        /// </summary>
        void Start(string url, string folder, string fileName = null);

        void Stop();
    }
}
