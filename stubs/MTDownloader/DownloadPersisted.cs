// Stand-in for the maker's MTDownloader library: keeps a download's state in a small file while
// it runs (address, target file, bytes received and total, one "key=value" a line), written at
// most every SaveListIntervalInSeconds, and removes the file when the download ends. A file left
// behind marks a download that was cut off; it is not resumed from.
using System;
using System.IO;
using MTDownloader.Business.Contract;
using MTDownloader.Business.Contract.Events;
using TS.Downloader;

namespace MTDownloader.Business
{
    public class DownloadPersisted
    {
        private readonly string _fileName;

        private readonly object _fileLock = new object();

        private DateTime _lastSave = DateTime.MinValue;

        private bool _ended;

        public DownloadPersisted(string fileName)
        {
            _fileName = fileName;
        }

        public int SaveListIntervalInSeconds { get; set; }

        public void Attach(IDownload download)
        {
            MultiPartDownload own = MultiPartDownload.From(download);
            own.ProgressChanged += OnProgressChanged;
            own.DownloadCompleted += OnCompleted;
        }

        private void OnProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            MultiPartDownload download = (MultiPartDownload)sender;
            lock (_fileLock)
            {
                if (_ended || (DateTime.UtcNow - _lastSave).TotalSeconds < SaveListIntervalInSeconds)
                {
                    return;
                }
                _lastSave = DateTime.UtcNow;
                File.WriteAllLines(_fileName, new[]
                {
                    "Url=" + download.Url.AbsoluteUri,
                    "File=" + download.TargetFile,
                    "BytesReceived=" + e.BytesReceived,
                    "TotalBytes=" + e.TotalBytes
                });
            }
        }

        private void OnCompleted(object sender, DownloadCompletedEventArgs e)
        {
            lock (_fileLock)
            {
                _ended = true;
                if (File.Exists(_fileName))
                {
                    File.Delete(_fileName);
                }
            }
        }
    }
}
