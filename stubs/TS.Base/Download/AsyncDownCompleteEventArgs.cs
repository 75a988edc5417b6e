// Stand-in for the maker's TS.Base library: the end of an IDownload run.
using System;
using System.ComponentModel;

namespace TS.Base.Download
{
    public class AsyncDownCompleteEventArgs : AsyncCompletedEventArgs
    {
        public AsyncDownCompleteEventArgs(Exception error, bool cancelled, object userState, bool isSuccess)
            : base(error, cancelled, userState)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; private set; }
    }
}
