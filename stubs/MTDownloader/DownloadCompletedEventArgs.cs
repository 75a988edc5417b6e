// Stand-in for the maker's MTDownloader library: the end of a download. Not Successed and no
// Error: it was cancelled.
using System;

namespace MTDownloader.Business.Contract.Events
{
    public class DownloadCompletedEventArgs : EventArgs
    {
        public DownloadCompletedEventArgs(bool successed, Exception error)
        {
            Successed = successed;
            Error = error;
        }

        public bool Successed { get; private set; }

        public Exception Error { get; private set; }
    }
}
