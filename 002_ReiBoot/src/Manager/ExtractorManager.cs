/*
 * Wraps a SevenZipExtractor for one archive and re-raises its start, progress and finish as this
 * class's own events. The static constructor points the library at 7z\7z.dll under the application
 * base directory before any instance exists. The instance constructor subscribes to the
 * extractor's events. StartExtract runs the extraction on the UI thread, and each progress report
 * is paired with the name of the entry most recently started.
 */
using AppService.Core;
using TS.Common.SevenZip;
using System;
using System.IO;
using System.Windows.Threading;
using ReiBoot.Message;

namespace ReiBoot.Manager
{
    class ExtractorManager
    {
        static ExtractorManager()
        {
            // A static constructor runs before the first instance is built, so the library path is
            // set before the constructor creates the SevenZipExtractor.
            SevenZipBase.SetLibraryPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z", "7z.dll"));
        }

        protected SevenZipExtractor _extractor = null;

        /// <summary>
        /// Written when an entry starts and read by progress reports; it stays empty until the
        /// first entry starts.
        /// </summary>
        protected string _curSubFile = string.Empty;
        public ExtractorManager(string zipfile)
        {
            _extractor = new SevenZipExtractor(zipfile);
            _extractor.Extracting += new EventHandler<ProgressEventArgs>(Extractor_Extracting);
            _extractor.FileExtractionStarted += new EventHandler<FileInfoEventArgs>(Extractor_FileExtractionStarted);
            _extractor.FileExists += new EventHandler<FileOverwriteEventArgs>(Extractor_FileExists);
            _extractor.ExtractionFinished += new EventHandler<EventArgs>(Extractor_ExtractionFinished);
        }

        /// <summary>
        /// 开始解压
        /// </summary>
        /// <param name="folder">解压目的地目录</param>
        public void StartExtract(string folder)
        {
            // Both the extraction call and the start event are marshalled onto the UI thread.
            Execute.OnUIThread(() =>
            {
                _extractor.BeginExtractArchive(folder, DispatcherPriority.Background);

                // UI线程解压时，BeginExtractArchive一开始会阻塞，所以要先发“开始解压”的事件
                StartExtractEvent?.Invoke(this, new EventArgs());
            });
        }

        public event EventHandler<EventArgs> StartExtractEvent;

        public event EventHandler<EventArgs> ExtractionFinishedEvent;

        public event EventHandler<ExtractorProgressChangedEventArgs> ExtractingProgressEvent;

        private void Extractor_ExtractionFinished(object sender, EventArgs e)
        {
            ExtractionFinishedEvent?.Invoke(this, e);
        }

        /// <summary>
        /// The handler changes nothing on the event args, so the overwrite decision stays at
        /// whatever they already carry.
        /// </summary>
        private void Extractor_FileExists(object sender, FileOverwriteEventArgs e)
        {

        }

        private void Extractor_FileExtractionStarted(object sender, FileInfoEventArgs e)
        {
            _curSubFile = e.FileInfo.FileName;
        }

        private void Extractor_Extracting(object sender, ProgressEventArgs e)
        {
            ExtractorProgressChangedEventArgs args = new ExtractorProgressChangedEventArgs();
            // PercentDone is passed through unchanged as Progress.
            args.Progress = e.PercentDone;
            args.ExtractorFileName = _curSubFile;
            ExtractingProgressEvent?.Invoke(this, args);
        }
    }
}
