// Stand-in for the maker's MTDownloader library: one download, built by MultiPartDownloadBuilder
// and watched by the observers attached to it.
using System;
using MTDownloader.Business.Contract.Enums;
using MTDownloader.Business.Contract.Events;

namespace MTDownloader.Business.Contract
{
    public interface IDownload
    {
        event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;

        DownloadState State { get; }

        void Start();

        void Stop();
    }
}
