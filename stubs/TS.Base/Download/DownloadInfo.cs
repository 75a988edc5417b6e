// Stand-in for the maker's TS.Base library: the settings given to IDownload.SetParameter.
namespace TS.Base.Download
{
    public class DownloadInfo
    {
        /// <summary>
        /// bufferSize in bytes (0 or less: the downloader's default), timeOut in milliseconds.
        /// </summary>
        public DownloadInfo(int bufferSize, byte autoReconnectTimes, int maxThreadCount, int timeOut, object userState)
        {
            BufferSize = bufferSize;
            AutoReconnectTimes = autoReconnectTimes;
            MaxThreadCount = maxThreadCount;
            TimeOut = timeOut;
            UserState = userState;
        }

        public int BufferSize { get; set; }

        public int AutoReconnectTimes { get; set; }

        public int MaxThreadCount { get; set; }

        public int TimeOut { get; set; }

        public object UserState { get; set; }
    }
}
