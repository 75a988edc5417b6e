// Stand-in for the maker's TS.Base library: the downloader contract that the iTunes repair
// library is given (the program's Proxy/DownloaderProxy implements it over TS.Downloader).
using System;

namespace TS.Base.Download
{
    public interface IDownload : IDisposable
    {
        event EventHandler<AsyncDownCompleteEventArgs> Completed;

        event EventHandler<DownloadProgressEventArgs> ProgressChanged;

        void SetParameter(DownloadInfo info);

        void Start(string url, string folder, string fileName = null);

        void Stop();
    }
}
