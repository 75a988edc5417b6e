// Stand-in for the maker's TS.Common 7-Zip wrapper: what its extraction events carry.
using System;

namespace TS.Common.SevenZip
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(byte percentDone)
        {
            PercentDone = percentDone;
        }

        /// <summary>
        /// How much of the archive is extracted, 0 to 100.
        /// </summary>
        public byte PercentDone { get; }
    }

    public class ArchiveFileInfo
    {
        public ArchiveFileInfo(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// The file's path inside the archive.
        /// </summary>
        public string FileName { get; }
    }

    public class FileInfoEventArgs : EventArgs
    {
        public FileInfoEventArgs(ArchiveFileInfo fileInfo)
        {
            FileInfo = fileInfo;
        }

        public ArchiveFileInfo FileInfo { get; }
    }

    public class FileOverwriteEventArgs : EventArgs
    {
        public FileOverwriteEventArgs(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// The file on disk that is overwritten.
        /// </summary>
        public string FileName { get; }
    }
}
