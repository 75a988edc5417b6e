// Stand-in for the maker's TS.Downloader library: downloads files over HTTP with the framework's
// HttpWebRequest, each file on its own thread, so one client can fetch many files at once. A file
// comes over one connection (MaxThreadNumber is kept but does not split it) and is written to
// "<file>.<n>.tmp" beside its target, which it replaces only when complete; a cancelled or failed
// download leaves nothing behind. A lost connection starts the file again, up to
// AutoReconnectTimes times (-1: without limit); an HTTP error status ends it at once.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace TS.Downloader
{
    public class MultiThreadDownloadClient : DownloadBase, IDisposable
    {
        private const int DefaultBufferSize = 64 * 1024;

        private const int ProgressInterval = 500;

        private const int ReconnectDelay = 1000;

        private static readonly MultiThreadDownloadClient _instance = new MultiThreadDownloadClient();

        private static int _lastJobId;

        private readonly object _jobsLock = new object();

        private readonly List<DownloadJob> _jobs = new List<DownloadJob>();

        /// <summary>
        /// Raised on the download's thread, at most twice a second and once at the end.
        /// </summary>
        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;

        /// <summary>
        /// Raised once per file, with the file's path as UserState: on the download's thread, or
        /// on the thread that called Dispose for a cancelled one.
        /// </summary>
        public event AsyncCompletedEventHandler DownloadFileCompleted;

        public MultiThreadDownloadClient()
        {
            Timeout = 30000;
        }

        /// <summary>
        /// The client the program shares.
        /// </summary>
        public static MultiThreadDownloadClient Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Milliseconds to wait for the server's answer and for each read; 0 or less: no limit.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// How often a lost connection is tried again; -1: without limit.
        /// </summary>
        public int AutoReconnectTimes { get; set; }

        /// <summary>
        /// Bytes read at a time; 0 or less: 64 KB.
        /// </summary>
        public int BlockBufferSize { get; set; }

        public int MaxThreadNumber { get; set; }

        /// <summary>
        /// Starts downloading url into folder (created if missing) and returns at once. Without
        /// a file name, the last segment of the url's path is the name.
        /// </summary>
        public void DownloadFileAsync(string url, string folder, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Path.GetFileName(new Uri(url).AbsolutePath);
            }
            DownloadJob job = new DownloadJob(this, url, Path.Combine(folder, fileName));
            lock (_jobsLock)
            {
                _jobs.Add(job);
            }
            job.Start();
        }

        /// <summary>
        /// Cancels every download still running; each raises DownloadFileCompleted with Cancelled
        /// before this returns. The client can be used again afterwards.
        /// </summary>
        public void Dispose()
        {
            List<DownloadJob> jobs;
            lock (_jobsLock)
            {
                jobs = new List<DownloadJob>(_jobs);
            }
            foreach (DownloadJob job in jobs)
            {
                job.Cancel();
            }
        }

        private void OnProgressChanged(DownloadProgressChangedEventArgs args)
        {
            DownloadProgressChanged?.Invoke(this, args);
        }

        private void OnCompleted(DownloadJob job, AsyncCompletedEventArgs args)
        {
            lock (_jobsLock)
            {
                _jobs.Remove(job);
            }
            DownloadFileCompleted?.Invoke(this, args);
        }

        /// <summary>
        /// The connection failed or closed early (as opposed to an error status or a local error).
        /// </summary>
        private class ConnectionLostException : IOException
        {
            public ConnectionLostException(string message, Exception inner)
                : base(message, inner)
            {
            }
        }

        private class DownloadJob
        {
            private readonly MultiThreadDownloadClient _client;

            private readonly string _url;

            private readonly string _path;

            private readonly string _tempPath;

            private readonly int _timeout;

            private readonly int _reconnectTimes;

            private readonly int _bufferSize;

            private readonly ManualResetEvent _cancelEvent = new ManualResetEvent(false);

            private readonly object _requestLock = new object();

            private HttpWebRequest _request;

            private volatile bool _cancelled;

            private int _completed;

            public DownloadJob(MultiThreadDownloadClient client, string url, string path)
            {
                _client = client;
                _url = url;
                _path = Path.GetFullPath(path);
                _tempPath = _path + "." + Interlocked.Increment(ref _lastJobId) + ".tmp";
                _timeout = client.Timeout;
                _reconnectTimes = client.AutoReconnectTimes;
                _bufferSize = client.BlockBufferSize > 0 ? client.BlockBufferSize : DefaultBufferSize;
            }

            public void Start()
            {
                Thread thread = new Thread(Run);
                thread.IsBackground = true;
                thread.Name = "Download " + Path.GetFileName(_path);
                thread.Start();
            }

            public void Cancel()
            {
                lock (_requestLock)
                {
                    _cancelled = true;
                    _request?.Abort();
                }
                _cancelEvent.Set();
                Complete(null, true);
            }

            private void Run()
            {
                int reconnects = 0;
                while (true)
                {
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(_path));
                        Transfer();
                        if (_cancelled)
                        {
                            DeleteTemp();
                            return;
                        }
                        if (File.Exists(_path))
                        {
                            File.Delete(_path);
                        }
                        File.Move(_tempPath, _path);
                        Complete(null, false);
                        return;
                    }
                    catch (Exception ex)
                    {
                        DeleteTemp();
                        if (_cancelled)
                        {
                            return;
                        }
                        bool lost = ex is ConnectionLostException
                            || (ex is WebException && ((WebException)ex).Status != WebExceptionStatus.ProtocolError);
                        if (!lost || (_reconnectTimes >= 0 && reconnects >= _reconnectTimes))
                        {
                            Complete(ex, false);
                            return;
                        }
                        reconnects++;
                        if (_cancelEvent.WaitOne(ReconnectDelay))
                        {
                            return;
                        }
                    }
                }
            }

            private void Transfer()
            {
                HttpWebRequest request = CreateRequest(_url, "GET", _timeout);
                lock (_requestLock)
                {
                    if (_cancelled)
                    {
                        return;
                    }
                    _request = request;
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream input = response.GetResponseStream())
                using (FileStream output = new FileStream(_tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    long total = Math.Max(response.ContentLength, 0);
                    byte[] buffer = new byte[_bufferSize];
                    long received = 0;
                    long lastBytes = 0;
                    long lastTime = 0;
                    Stopwatch clock = Stopwatch.StartNew();
                    while (true)
                    {
                        int read;
                        try
                        {
                            read = input.Read(buffer, 0, buffer.Length);
                        }
                        catch (IOException ex)
                        {
                            throw new ConnectionLostException(ex.Message, ex);
                        }
                        if (_cancelled)
                        {
                            return;
                        }
                        if (read <= 0)
                        {
                            break;
                        }
                        output.Write(buffer, 0, read);
                        received += read;
                        long now = clock.ElapsedMilliseconds;
                        if (now - lastTime >= ProgressInterval)
                        {
                            Report(total, received, (received - lastBytes) * 1000.0 / (now - lastTime));
                            lastTime = now;
                            lastBytes = received;
                        }
                    }
                    if (total > 0 && received < total)
                    {
                        throw new ConnectionLostException("The connection closed after " + received + " of " + total + " bytes.", null);
                    }
                    long elapsed = Math.Max(clock.ElapsedMilliseconds, 1);
                    Report(total > 0 ? total : received, received, received * 1000.0 / elapsed);
                }
            }

            private void Report(long total, long received, double speed)
            {
                if (!_cancelled)
                {
                    _client.OnProgressChanged(new DownloadProgressChangedEventArgs(total, received, speed));
                }
            }

            private void Complete(Exception error, bool cancelled)
            {
                if (Interlocked.Exchange(ref _completed, 1) == 0)
                {
                    _client.OnCompleted(this, new AsyncCompletedEventArgs(error, cancelled, _path));
                }
            }

            private void DeleteTemp()
            {
                try
                {
                    if (File.Exists(_tempPath))
                    {
                        File.Delete(_tempPath);
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
