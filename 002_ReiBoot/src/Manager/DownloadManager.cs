/*
 * Wraps the shared MultiThreadDownloadClient instance to run a file download and relay its
 * progress and outcome through four delegate fields. StartDownload disposes the client, rebinds
 * this class's handlers and starts the async download. The completion handler runs at most once
 * per start, under a lock. It records the error and success flag in DownloadResultMgr.Instance,
 * unhooks itself, and then raises either the cancel event or the completion event. StopDownload
 * only disposes the client.
 */
using System;
using System.ComponentModel;
using ReiBoot.Helper;
using TS.Downloader;

namespace ReiBoot.Manager
{
    internal class DownloadManager
    {
        /// <summary>
        /// The client comes from a static Instance, so every DownloadManager shares it, and the
        /// constructor's settings apply to that shared object.
        /// </summary>
        private MultiThreadDownloadClient _downloadObj = MultiThreadDownloadClient.Instance;
        internal DownloadStaredEventHandler DownloadStaredEvent;
        internal DownloadProgressEventHandler DownloadProgressEvent;
        internal DownloadCompletedEventHandler DownloadCompletedEvent;
        internal DownloadCancelEventHandler DownloadCancelledEvent;
        private object _lock = new object();
        /// <summary>
        /// Marks that the current download has already reported its end; StartDownload resets it.
        /// </summary>
        private bool _isCompleted = false;

        public DownloadManager()
        {
            _downloadObj.Timeout = 30000; // 设置下载超时时间
            _downloadObj.AutoReconnectTimes = -1; // 无限自动重连次数
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        /// <param name="saveFolder">文件保存路径</param>
        /// <param name="remotePath">下载文件地址</param>
        public void StartDownload(string saveFolder, string remotePath)
        {
            try
            {
                _isCompleted = false;
                // Disposing first ends any previous transfer on the shared client before a new one
                // begins.
                _downloadObj.Dispose();
                // Removing before adding keeps exactly one subscription of each handler, even when
                // StartDownload is called repeatedly.
                _downloadObj.DownloadProgressChanged -= OnDownloadProgressChanged;
                _downloadObj.DownloadFileCompleted -= OnDownloadFileCompleted;
                _downloadObj.DownloadProgressChanged += OnDownloadProgressChanged;
                _downloadObj.DownloadFileCompleted += OnDownloadFileCompleted;
                // The URL is passed first and the folder second, the reverse of this method's
                // parameter order.
                _downloadObj.DownloadFileAsync(remotePath, saveFolder, null);
                // Raised as soon as the async call returns, not when the first bytes arrive.
                DownloadStaredEvent?.Invoke(this, new EventArgs());
            }
            catch (Exception ex)
            {
                // A failure to start is only logged, and no completion or cancel event follows.
                LogHelper.WriteLog("Start Download：" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 下载进度更新
        /// </summary>
        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Forwards the client's sender and arguments unchanged.
            DownloadProgressEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// 下载完成
        /// </summary>
        private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            lock (_lock)
            {
                // A second completion callback for the same download is dropped here.
                if (_isCompleted)
                {
                    return;
                }

                _isCompleted = true;
                // Stored on every outcome, so it is null after a success.
                DownloadResultMgr.Instance.Error = e.Error;
                // After unhooking, later callbacks from the shared client do not reach this
                // manager until StartDownload binds it again.
                _downloadObj.DownloadProgressChanged -= OnDownloadProgressChanged;
                _downloadObj.DownloadFileCompleted -= OnDownloadFileCompleted;
                // Cancellation is checked before Error, so a cancelled download leaves Success
                // unchanged and raises only the cancel event.
                if (e.Cancelled)
                {
                    DownloadCancelledEvent?.Invoke(this, new EventArgs());
                    return;
                }

                if (e.Error == null)
                {
                    DownloadResultMgr.Instance.Success = true;
                    var args = new Message.DownloadCompletedEventArgs();
                    args.IsSuccess = true;
                    DownloadCompletedEvent?.Invoke(this, args);
                }
                else
                {
                    DownloadResultMgr.Instance.Success = false;
                    var args = new Message.DownloadCompletedEventArgs();
                    args.IsSuccess = false;

                    // Wrapping the logging and analytics means an exception there still lets the
                    // failure event below be raised.
                    try
                    {
                        LogHelper.WriteLog($"Download Fail：{e.Error.Message}, Code:{e.Error.HResult}");
                        GA.GetInstance().SendMessageToGA(new GAMessageEx()
                        {
                            EnumAction = GAAction.DownloadFailedMessage,
                            Label = e.Error.Message
                        });
                        GA.GetInstance().SendMessageToGA(new GAMessageEx()
                        {
                            EnumAction = GAAction.DownloadErrorResult,
                            Label = $"{e.Error.HResult}"
                        });
                    }
                    catch (Exception exception)
                    {
                        LogHelper.WriteLog($"Download Fail Exception：{exception}");
                    }

                    // Every failure reports ErrorCode -1, and the HResult goes only to the log and
                    // analytics.
                    args.ErrorCode = -1;
                    DownloadCompletedEvent?.Invoke(this, args);
                }
            }
        }

        /// <summary>
        /// 停止下载
        /// </summary>
        public void StopDownload()
        {
            // Handlers stay attached here, so any completion callback the client then raises still
            // goes through OnDownloadFileCompleted.
            _downloadObj?.Dispose();
        }
    }
}
