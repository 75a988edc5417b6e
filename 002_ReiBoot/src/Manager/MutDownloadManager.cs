/*
 * Runs one multi-part HTTP download into a folder and turns its progress and outcome into this
 * class's delegates. StartDownload builds the download and attaches monitors, a file saver and a
 * state persister. A one-second timer then raises DownloadProgressEvent until the download ends.
 * Completion is routed through OnDownloadFileCompleted, which records the result in
 * DownloadResultMgr and raises either the completed or the cancelled delegate. Only the most
 * recent download is tracked, and IsDownloading and StopDownload act on it.
 */
using MTDownloader.Business;
using MTDownloader.Business.Contract;
using MTDownloader.Business.Contract.Enums;
using MTDownloader.Business.DownloadBuilder;
using MTDownloader.Business.Observer;
using System;
using System.IO;
using System.Timers;
using TS.Downloader;
using ReiBoot.Helper;
using log4net.Config;

namespace ReiBoot.Manager
{
    class MutDownloadManager
    {
        /// <summary>
        /// Plain delegate fields rather than events; each is checked for null before it is invoked,
        /// so leaving one unset just skips that notification.
        /// </summary>
        internal DownloadStaredEventHandler DownloadStaredEvent;
        internal DownloadProgressEventHandler DownloadProgressEvent;
        internal DownloadCompletedEventHandler DownloadCompletedEvent;
        internal DownloadCancelEventHandler DownloadCancelledEvent;
        /// <summary>
        /// False before any download has started and once the tracked download has left the
        /// Downloading state.
        /// </summary>
        public bool IsDownloading
        {
            get
            {
                bool isDownloading = false;
                if (null != _downloadObj)
                {
                    isDownloading = (_downloadObj.State == DownloadState.Downloading);
                }
                return isDownloading;
            }
        }

        private IDownload _downloadObj = null;

        public MutDownloadManager()
        {

        }

        public void StartDownload(string saveFolder, string remotePath)
        {
            try
            {
                // A save folder of D:\dl and a remote path ending in fw.zip give D:\dl\fw.zip for
                // the data and D:\dl\fw.zip.cfg for the state that the persister saves every three
                // seconds.
                string fileName = Path.GetFileName(remotePath);
                var targetFile = Path.Combine(saveFolder, fileName);
                var targetTempFile = Path.Combine(saveFolder, fileName + ".cfg");

                var multiPartDownloadBuilder = new MultiPartDownloadBuilder(3);
                // Replaces any earlier download object, so a previous download is no longer seen
                // by IsDownloading or StopDownload.
                _downloadObj = multiPartDownloadBuilder.Build(new Uri(remotePath));

                var speedMonitor = new DownloadSpeedMonitor();
                speedMonitor.Attach(_downloadObj);

                var progressMonitor = new DownloadProgressMonitor();
                progressMonitor.Attach(_downloadObj);

                var fileSaver = new DownloadToFileSaver(targetFile);
                fileSaver.Attach(_downloadObj);

                var downloadPersisted = new DownloadPersisted(targetTempFile) { SaveListIntervalInSeconds = 3 };
                downloadPersisted.Attach(_downloadObj);

                // System.Timers.Timer raises Elapsed on a thread-pool thread, so
                // DownloadProgressEvent handlers run off the caller's thread.
                var downloadSpeedTimer = new Timer(1000);
                downloadSpeedTimer.Enabled = true;
                downloadSpeedTimer.Elapsed += ((p, q) =>
                {
                    long progress = progressMonitor.GetCurrentProgressInBytes(_downloadObj);

                    var args = new DownloadProgressChangedEventArgs(progressMonitor.GetTotalFilesizeInBytes(_downloadObj), progress, speedMonitor.GetCurrentBytesPerSecond());

                    if (DownloadProgressEvent != null)
                    {
                        DownloadProgressEvent(this, args);
                    }

                    // The tick that sees Completed or Cancelled still reports progress first and
                    // then stops the timer, so no further ticks fire.
                    if (_downloadObj.State == DownloadState.Completed || _downloadObj.State == DownloadState.Cancelled)
                    {
                        downloadSpeedTimer.Enabled = false;
                        downloadSpeedTimer.Stop();
                    }

                });

                // Subscribed before Start, so a completion raised during or right after starting
                // is not missed.
                _downloadObj.DownloadCompleted += OnDownloadFileCompleted;

                downloadSpeedTimer.Start();

                _downloadObj.Start();

                // Raised after Start returns; if any setup step throws, the exception is only
                // logged and no start notification is sent.
                if (DownloadStaredEvent != null)
                {
                    this.DownloadStaredEvent(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                ReiBoot.Helper.LogHelper.WriteLog("Start Download：" + ex.Message, ex);
            }
        }

        public void StopDownload()
        {
            if (null != _downloadObj)
            {
                _downloadObj.Stop();
            }
        }


        #region delegat

        /// <summary>
        /// The error and success flag are stored on the shared DownloadResultMgr before any
        /// delegate runs, so handlers can read them there.
        /// </summary>
        private void OnDownloadFileCompleted(object sender, MTDownloader.Business.Contract.Events.DownloadCompletedEventArgs e)
        {
            DownloadResultMgr.Instance.Error = e.Error;
            if (e.Successed)
            {
                DownloadResultMgr.Instance.Success = true;
                if(null != DownloadCompletedEvent)
                {
                    ReiBoot.Message.DownloadCompletedEventArgs ea = new ReiBoot.Message.DownloadCompletedEventArgs();
                    ea.IsSuccess = true;
                    DownloadCompletedEvent(this, ea);
                }
            }
            else
            {
                DownloadResultMgr.Instance.Success = false;

                // A failed result with no error is treated as cancelled and raises only the
                // cancelled delegate.
                if (e.Error == null)
                {
                    if (null != DownloadCancelledEvent)
                    {
                        DownloadCancelledEvent(this, new EventArgs());
                    }
                }
                else
                {
                     // A real error sends a download-failed message through GA and then reports
                     // completion with IsSuccess false and ErrorCode -1.
                     ReiBoot.Helper.GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.DownloadFailedMessage, Label = "NULL" });

                    if (null != DownloadCompletedEvent)
                    {
                        ReiBoot.Message.DownloadCompletedEventArgs ea = new ReiBoot.Message.DownloadCompletedEventArgs();
                        ea.IsSuccess = false;
                        ea.ErrorCode = -1;
                        DownloadCompletedEvent(this, ea);
                    }
                }
            }
        }
        #endregion
    }
}
