/*
 * Downloads the hotfix zip from a site-specific address into HotfixzipTemp.zip in the application
 * folder. It then reports whether a non-empty file ended up there.
 */
using ReiBoot.Helper;
using System;
using System.IO;
using TS.Common.Helper;

namespace ReiBoot.Manager
{
    class DownloadHotFixFileMgr
    {
        public DownloadHotFixFileMgr()
        {
        }
        static private DownloadHotFixFileMgr _instance= new DownloadHotFixFileMgr();
        static public DownloadHotFixFileMgr Instance
        {
            get
            {
                return _instance;
            }
        }
        private string ZipUrl
        {
            get
            {
                // CN-site builds use the CN download host; all other builds use the default host.
                if (SiteHelper.IsCNSite)
                {
                    return $"https://download-cn.example/downloads/iOS/Win/hotfix_irestoreB.zip";
                }
                else
                {
                    return $"https://download.example/downloads/iOS/Win/hotfix_irestoreB.zip";
                }
            }
        }
        /// <summary>
        /// Any earlier copy is deleted first. The result of HttpDownload is then overwritten by the
        /// file check, so success means the file exists and is longer than zero bytes. An exception
        /// is logged and returns false.
        /// </summary>
        public bool DownloadHotFixFile()
        {
            bool isOk = false;
            try
            {
                DiskHelper.DeleteFile(_hotfixZipFilePath);
                isOk = DowmloadHelper.HttpDownload(ZipUrl, _hotfixZipFilePath);
                isOk = File.Exists(_hotfixZipFilePath);
                if (isOk)
                {
                    FileInfo fileInfo = new FileInfo(_hotfixZipFilePath);
                    isOk = fileInfo.Length != 0;
                }
            }
            catch(Exception e)
            {
                LogHelper.WriteLog(string.Format("DownloadHotFixFile is error{0}", e));
            }
            return isOk;

        }
        public readonly string _hotfixZipFilePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,  "HotfixzipTemp.zip");
    }

}
