/*
 * Adapts MultiThreadDownloadClient to the IDownload interface. SetParameter copies the buffer,
 * reconnect, thread and timeout settings onto the client. Start hooks the client's progress and
 * completion events and begins the download. The two private handlers re-raise those events as
 * DownloadProgressEventArgs and AsyncDownCompleteEventArgs. The client is created once in the
 * constructor; if that throws, the field stays null and every later member does nothing.
 */
using System;
using ReiBoot.Helper;
using TS.Base.Download;
using TS.Downloader;
using DownloadProgressChangedEventArgs = TS.Downloader.DownloadProgressChangedEventArgs;

namespace ReiBoot.Proxy
{
    class DownloaderProxy : IDownload
    {
        private readonly MultiThreadDownloadClient _downloadClient;

        public event EventHandler<AsyncDownCompleteEventArgs> Completed;

        public event EventHandler<DownloadProgressEventArgs> ProgressChanged;

        public DownloaderProxy()
        {
            try
            {
                _downloadClient = new MultiThreadDownloadClient();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog($"DownloaderProxy is error:{ex}");
            }
        }

        private void _downloadClient_DownloadFileCompleted(object sender,
            System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Success means only that no error was reported, so a cancelled download without an
            // error still arrives with IsSuccess true; handlers should also check Cancelled.
            bool IsSuccess = false;
            if (e.Error == null)
            {
                IsSuccess = true;
            }

            // Handlers receive the underlying client as sender, not this proxy.
            Completed?.Invoke(sender, new AsyncDownCompleteEventArgs(e?.Error, e.Cancelled, e?.UserState, IsSuccess));
        }

        private void _downloadClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Byte counts and speed are passed through unchanged from the client.
            ProgressChanged?.Invoke(sender, new DownloadProgressEventArgs(e.TotalBytes, e.BytesReceived, e.Speed));
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Unsubscribing before disposal keeps late client callbacks from reaching this proxy's
            // handlers.
            if (_downloadClient != null)
            {
                _downloadClient.DownloadProgressChanged -= _downloadClient_DownloadProgressChanged;
                _downloadClient.DownloadFileCompleted -= _downloadClient_DownloadFileCompleted;
            }

            _downloadClient?.Dispose();
        }

        /// <summary>
        /// 设置下载参数
        /// </summary>
        /// <param name="info"></param>
        public void SetParameter(DownloadInfo info)
        {
            try
            {
                if (_downloadClient != null && info != null)
                {
                    // The assignments are wrapped so a rejected value is logged instead of thrown;
                    // assignments that already succeeded stay applied.
                    _downloadClient.BlockBufferSize = info.BufferSize;
                    _downloadClient.AutoReconnectTimes = info.AutoReconnectTimes;
                    // 多线程下载时允许开启线程的最大数  
                    _downloadClient.MaxThreadNumber = info.MaxThreadCount;
                    // 设置超时属性    
                    _downloadClient.Timeout = info.TimeOut;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog($"DownloaderProxy is error:{ex}");
            }
        }

        /// <summary>
        /// 启动下载
        ///     如果文件名为空则不需要指定
        /// </summary>
        /// <param name="url">下载路径</param>
        /// <param name="folder">保存路径</param>
        /// <param name="fileName">文件名</param>
        public void Start(string url, string folder, string fileName = null)
        {
            if (_downloadClient != null)
            {
                // Removing before adding leaves exactly one subscription per handler, so calling
                // Start again does not fire Completed or ProgressChanged twice per client event.
                _downloadClient.DownloadProgressChanged -= _downloadClient_DownloadProgressChanged;
                _downloadClient.DownloadFileCompleted -= _downloadClient_DownloadFileCompleted;
                _downloadClient.DownloadProgressChanged += _downloadClient_DownloadProgressChanged;
                _downloadClient.DownloadFileCompleted += _downloadClient_DownloadFileCompleted;
            }

            // Results are reported only through the Completed and ProgressChanged events re-raised
            // by the handlers above.
            _downloadClient?.DownloadFileAsync(url, folder, fileName);
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        public void Stop()
        {
            // Stopping disposes the client, like Dispose, but leaves the handlers subscribed.
            _downloadClient?.Dispose();
        }
    }
}
