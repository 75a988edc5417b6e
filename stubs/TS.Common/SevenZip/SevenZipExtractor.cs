// Stand-in for the maker's TS.Common 7-Zip wrapper: lists and extracts zip (.ipsw) and 7z
// archives with SharpCompress, reporting each file and the progress.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using log4net;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace TS.Common.SevenZip
{
    public class SevenZipExtractor
    {
        private static readonly ILog _log = LogManager.GetLogger("loginfo");

        private readonly string _archivePath;

        public SevenZipExtractor(string archivePath)
        {
            _archivePath = archivePath;
        }

        public event EventHandler<ProgressEventArgs> Extracting;

        public event EventHandler<FileInfoEventArgs> FileExtractionStarted;

        public event EventHandler<FileOverwriteEventArgs> FileExists;

        public event EventHandler<EventArgs> ExtractionFinished;

        /// <summary>
        /// The names of the files in the archive, folders separated as on this system.
        /// </summary>
        public ReadOnlyCollection<string> ArchiveFileNames
        {
            get
            {
                using (IArchive archive = ArchiveFactory.Open(_archivePath, null))
                {
                    return archive.Entries.Where(entry => !entry.IsDirectory).Select(entry => ToFileName(entry.Key)).ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Writes the named file of the archive into the stream.
        /// </summary>
        public void ExtractFile(string fileName, Stream stream)
        {
            using (IArchive archive = ArchiveFactory.Open(_archivePath, null))
            {
                IArchiveEntry entry = archive.Entries.FirstOrDefault(e => !e.IsDirectory && ToFileName(e.Key) == fileName);
                if (entry == null)
                {
                    throw new ArgumentOutOfRangeException(nameof(fileName), fileName, "The archive has no such file.");
                }
                using (Stream source = entry.OpenEntryStream())
                {
                    source.CopyTo(stream);
                }
            }
        }

        /// <summary>
        /// Extracts the whole archive into the folder on a worker thread and returns at once. The
        /// events are raised on the calling thread's dispatcher at the given priority when it has
        /// one, else on the worker thread. ExtractionFinished comes last, also after a failure.
        /// </summary>
        public void BeginExtractArchive(string directory, DispatcherPriority priority)
        {
            Dispatcher dispatcher = Dispatcher.FromThread(System.Threading.Thread.CurrentThread);
            Action<Action> raise = action =>
            {
                if (dispatcher != null && !dispatcher.HasShutdownStarted)
                {
                    dispatcher.BeginInvoke(action, priority);
                }
                else
                {
                    action();
                }
            };
            Task.Run(() =>
            {
                try
                {
                    ExtractArchive(directory, raise);
                }
                catch (Exception ex)
                {
                    _log.Info("Extracting " + _archivePath + " failed: " + ex.Message);
                }
                finally
                {
                    raise(() => ExtractionFinished?.Invoke(this, EventArgs.Empty));
                }
            });
        }

        private void ExtractArchive(string directory, Action<Action> raise)
        {
            using (IArchive archive = ArchiveFactory.Open(_archivePath, null))
            {
                long total = Math.Max(archive.TotalUncompressSize, 1);
                long done = 0;
                int lastPercent = -1;
                byte[] buffer = new byte[1024 * 1024];
                foreach (var item in Entries(archive))
                {
                    string fileName = ToFileName(item.Key.Key);
                    string target = Path.Combine(directory, fileName);
                    if (item.Key.IsDirectory)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    var info = new ArchiveFileInfo(fileName);
                    raise(() => FileExtractionStarted?.Invoke(this, new FileInfoEventArgs(info)));
                    if (File.Exists(target))
                    {
                        raise(() => FileExists?.Invoke(this, new FileOverwriteEventArgs(target)));
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (Stream source = item.Value())
                    using (FileStream output = new FileStream(target, FileMode.Create, FileAccess.Write))
                    {
                        int read;
                        while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            done += read;
                            int percent = (int)Math.Min(100, done * 100 / total);
                            if (percent != lastPercent)
                            {
                                lastPercent = percent;
                                raise(() => Extracting?.Invoke(this, new ProgressEventArgs((byte)percent)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The entries with a way to open each: one after another for 7z and solid archives,
        /// which SharpCompress reads only in order, directly otherwise.
        /// </summary>
        private static IEnumerable<KeyValuePair<IEntry, Func<Stream>>> Entries(IArchive archive)
        {
            if (archive.IsSolid || archive.Type == ArchiveType.SevenZip)
            {
                var reader = archive.ExtractAllEntries();
                while (reader.MoveToNextEntry())
                {
                    yield return new KeyValuePair<IEntry, Func<Stream>>(reader.Entry, reader.OpenEntryStream);
                }
            }
            else
            {
                foreach (IArchiveEntry entry in archive.Entries)
                {
                    yield return new KeyValuePair<IEntry, Func<Stream>>(entry, entry.OpenEntryStream);
                }
            }
        }

        private static string ToFileName(string key)
        {
            return key.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
        }
    }
}
