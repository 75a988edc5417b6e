using System;
using System.IO;
using ReiBoot.Helper;
using ReiBoot.Manager;
using TS.Common.SevenZip;

namespace ReiBoot.ViewModels.FixiOS
{
    /// <summary>
    /// RepairVM's check of an unpacked firmware folder and its log.
    /// </summary>
    partial class RepairVM
    {
        private readonly Logger _logger = new Logger();

        protected Logger Logger
        {
            get { return _logger; }
        }

        /// <summary>
        /// An unpacked folder is complete when it holds the firmware's BuildManifest.plist and every
        /// file the firmware archive lists. When the archive itself is gone, the manifest alone
        /// decides. Any error counts as incomplete, so the caller unpacks again.
        /// </summary>
        protected bool CheckExistExtractorDir(string extractorDirectory)
        {
            try
            {
                if (string.IsNullOrEmpty(extractorDirectory) || !Directory.Exists(extractorDirectory))
                {
                    return false;
                }
                if (!File.Exists(Path.Combine(extractorDirectory, "BuildManifest.plist")))
                {
                    LogHelper.WriteLog(string.Format("CheckExistExtractorDir: no BuildManifest.plist in {0}", extractorDirectory));
                    return false;
                }

                string ipswFile = ParamesMgr.CurParames.FirmwareFile;
                if (string.IsNullOrEmpty(ipswFile) || !File.Exists(ipswFile))
                {
                    return true;
                }
                SevenZipExtractor extractor = new SevenZipExtractor(ipswFile);
                foreach (string fileName in extractor.ArchiveFileNames)
                {
                    if (!File.Exists(Path.Combine(extractorDirectory, fileName)))
                    {
                        LogHelper.WriteLog(string.Format("CheckExistExtractorDir: {0} is missing in {1}", fileName, extractorDirectory));
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                return false;
            }
        }
    }
}
