// Stand-in for the maker's TSCommon library: the updater's event arguments and languages.
using System;

namespace TSCommon
{
    public class CheckFinishedEventArgs : EventArgs
    {
        public int ErrorCode { get; set; }
    }

    public class DownloadProgressEventArgs : EventArgs
    {
        public long DownloadSize { get; set; }

        public long TotalSize { get; set; }
    }

    public class DownloadFinishedEventArgs : EventArgs
    {
        public int ErrorCode { get; set; }
    }

    public enum UpdaterLanguage
    {
        English,
        CNTaiWan,
        Chinese,
        Italian,
        Portuguese,
        Japanese,
        Russian,
        French,
        German,
        Spanish,
        Arabic
    }
}
