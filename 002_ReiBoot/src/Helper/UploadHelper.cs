/*
 * Uploads zipped logs in the background and uses flag files to tell whether the previous run ended
 * normally. Each process works out a unique flag file name when the type is first used.
 * MakeFlag(Start) creates that file and MakeFlag(Close) deletes it, so a matching file left by
 * another run means that run never reached its close step. Call GetLasterRunIsNormalClose before
 * ClearBefoneRunFlag, because the second one deletes those leftover files.
 */
using DllWrapper.FeedBack;
using log4net;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using TS.Common.Helper;
using TSCommon;

namespace ReiBoot.Helper
{
    static class UploadHelper
    {
        private static string _flagFile = string.Empty;

        private static string _filePrefix = "Reiboot_Start";

        static UploadHelper()
        {
            // The name is made unique per start from the number of seconds between the Unix epoch,
            // taken in local time, and now; 1000 seconds gives "Reiboot_Start_1000" in the
            // application directory.
            DateTime start = new DateTime(1970, 1, 1);
            start = TimeZone.CurrentTimeZone.ToLocalTime(start);
            long ts = (long)(DateTime.Now - start).TotalSeconds;
            _flagFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _filePrefix + "_" + ts.ToString());
        }

        internal static void UploadLogFile(string attchmentKeyWord)
        {

            // The work runs on a thread-pool task, so the caller returns at once; every failure
            // below is only logged at Info level and is never thrown.
            Task.Factory.StartNew(()=> {
                try
                {
                    HttpWebRequest request = WebRequest.Create("https://download.vendor.example/downloads/extra/reiboot_log.txt") as HttpWebRequest;
                    using (StreamReader streamReader = new StreamReader(request.GetResponse().GetResponseStream(), System.Text.Encoding.UTF8))
                    {
                        string line = string.Empty;
                        // The first non-empty line of the remote switch file decides. Any non-zero
                        // integer continues to the upload, while "0" or text that doesn't parse
                        // returns without uploading. A response with no non-empty line also
                        // continues.
                        while ((line = streamReader.ReadLine()) != null)
                        {
                            if (!string.IsNullOrEmpty(line))
                            {
                                int uploadEnabled = 0;
                                int.TryParse(line, out uploadEnabled);
                                if (uploadEnabled != 0)                        
                                {
                                    break;
                                }
                                return;
                            }
                        }
                    }

                    string currentLogDirectory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
                    string tempLogDirectory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs_tmp");

                    System.IO.Directory.CreateDirectory(tempLogDirectory);

                    //复制日志
                    DiskHelper.CopyDirectory(currentLogDirectory, tempLogDirectory);


                    //压缩
                    using (var zipProcess = new System.Diagnostics.Process())
                    {
                        string zipName = string.Empty;
                        if (string.IsNullOrEmpty(attchmentKeyWord))
                        {
                            zipName = "reiboot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip";
                        }
                        else
                        {
                            // Double quotes are removed because the name goes inside a quoted 7z
                            // argument; the keyword a"b gives "reiboot_ab_<yyyyMMdd_HHmmss>.zip".
                            string keyWord = attchmentKeyWord.Replace("\"", string.Empty);
                            zipName = "reiboot_" + keyWord + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip";
                        }

                        // The archive path is relative to the working directory set below, the
                        // application directory, which is where filePath later looks for it.
                        zipProcess.StartInfo.Arguments = " a -t7z \"" + zipName + "\" \"logs_tmp\\*\"";
                        zipProcess.StartInfo.CreateNoWindow = true;
                        zipProcess.StartInfo.FileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z", "7z.exe");
                        zipProcess.StartInfo.UseShellExecute = false;
                        zipProcess.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                        zipProcess.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;

                        //run the process
                        if (!zipProcess.Start())
                        {
                            return;
                        }
                        // Waiting makes sure the archive is complete before it is reported and
                        // deleted.
                        zipProcess.WaitForExit();

                        string filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, zipName);

                        //上传日志
                        int ret = FeedBack.ReportFile(TSCommon.TSCommon.Instance().GetPID(), zipName, filePath);
                        _logger.Info($"upload log file ==== {ret}");

                        //删除临时文件
                        if (!string.IsNullOrEmpty(tempLogDirectory) && tempLogDirectory.Length > 10)
                        {
                            DiskHelper.DeleteDirectory(tempLogDirectory);
                        }
                        System.IO.File.Delete(filePath);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Info($"UploadLogFile {ex.ToString()}");
                }            
            });


        }

        private static readonly ILog _logger = LogManager.GetLogger("UploadHelper");

        internal static void MakeFlag(CrashFlag flag)
        {
            switch (flag)
            {
                case CrashFlag.Start:
                    MakeStartFlag();
                    break;
                case CrashFlag.Close:
                    MakeCloseFlag();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 获取上一次运行是否正常关闭
        /// </summary>
        internal static bool GetLasterRunIsNormalClose()
        {
            // Starts as true, so a directory holding no flag, or only this run's own flag, counts
            // as a normal close. Files whose path contains this run's flag path count as its own;
            // any other file matching the prefix means an earlier run left its flag.
            var result = true;

            var files = System.IO.Directory.EnumerateFiles(AppDomain.CurrentDomain.BaseDirectory, _filePrefix + "*",
                SearchOption.TopDirectoryOnly);
            foreach (var file in files)
            {
                if (!file.Contains(_flagFile))
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        internal static void ClearBefoneRunFlag()
        {
            var files = System.IO.Directory.EnumerateFiles(AppDomain.CurrentDomain.BaseDirectory, _filePrefix + "*",
                SearchOption.TopDirectoryOnly);
            foreach (var file in files)
            {
                // Deletion failures, such as a locked file, are ignored so that startup continues.
                if (!file.Contains(_flagFile))
                {
                    try
                    {
                        System.IO.File.Delete(file);
                    }
                    catch{ }
                }
            }
        }

        private static void MakeStartFlag()
        {
            try
            {
                // Creates an empty file. Errors are swallowed, so if the create fails, the next
                // run's check simply reports a normal close.
                System.IO.File.CreateText(_flagFile).Close();
            }
            catch { }
        }

        private static void MakeCloseFlag()
        {
            try
            {
                System.IO.File.Delete(_flagFile);
            }
            catch { }
        }
    }
}
