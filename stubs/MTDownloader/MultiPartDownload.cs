// Stand-in for the maker's MTDownloader library: a download handed on to a TS.Downloader
// MultiThreadDownloadClient of its own. Its target file is set by the DownloadToFileSaver attached
// to it.
using System;
using System.ComponentModel;
using System.IO;
using MTDownloader.Business.Contract;
using MTDownloader.Business.Contract.Enums;
using MTDownloader.Business.Contract.Events;
using TS.Downloader;

namespace MTDownloader.Business
{
    internal class MultiPartDownload : IDownload
    {
        private readonly MultiThreadDownloadClient _client = new MultiThreadDownloadClient();

        private readonly Uri _url;

        private DownloadState _state = DownloadState.Initialized;

        public MultiPartDownload(Uri url, int numberOfParts)
        {
            _url = url;
            _client.MaxThreadNumber = numberOfParts;
            _client.DownloadProgressChanged += OnProgressChanged;
            _client.DownloadFileCompleted += OnCompleted;
        }

        public event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;

        internal event EventHandler<DownloadProgressChangedEventArgs> ProgressChanged;

        public DownloadState State
        {
            get
            {
                return _state;
            }
        }

        internal Uri Url
        {
            get
            {
                return _url;
            }
        }

        internal string TargetFile { get; set; }

        internal static MultiPartDownload From(IDownload download)
        {
            MultiPartDownload own = download as MultiPartDownload;
            if (own == null)
            {
                throw new ArgumentException("Only a download built by MultiPartDownloadBuilder can be watched.", "download");
            }
            return own;
        }

        public void Start()
        {
            if (string.IsNullOrEmpty(TargetFile))
            {
                throw new InvalidOperationException("No DownloadToFileSaver is attached.");
            }
            _state = DownloadState.Downloading;
            _client.DownloadFileAsync(_url.AbsoluteUri, Path.GetDirectoryName(Path.GetFullPath(TargetFile)), Path.GetFileName(TargetFile));
        }

        public void Stop()
        {
            _client.Dispose();
        }

        private void OnProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgressChanged?.Invoke(this, e);
        }

        private void OnCompleted(object sender, AsyncCompletedEventArgs e)
        {
            _state = e.Cancelled ? DownloadState.Cancelled : DownloadState.Completed;
            DownloadCompleted?.Invoke(this, new DownloadCompletedEventArgs(!e.Cancelled && e.Error == null, e.Error));
        }
    }
}
