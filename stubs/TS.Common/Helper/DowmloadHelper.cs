// Stand-in for the maker's TS.Common helpers: the size of a file on a web server and a plain
// HTTP download to a file.
using System;
using System.IO;
using System.Net;
using log4net;

namespace TS.Common.Helper
{
    public static class DowmloadHelper
    {
        private static readonly ILog _log = LogManager.GetLogger("loginfo");

        /// <summary>
        /// The length the server gives for the address; 0 when it gives none or cannot be reached.
        /// </summary>
        public static long RemoteFileSize(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "HEAD";
                request.Timeout = 20000;
                using (WebResponse response = request.GetResponse())
                {
                    return Math.Max(response.ContentLength, 0);
                }
            }
            catch (Exception ex)
            {
                _log.Info("RemoteFileSize " + url + ": " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Downloads the address to the file; false (and no partial file) when it fails.
        /// </summary>
        public static bool HttpDownload(string url, string file)
        {
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(file));
                Directory.CreateDirectory(dir);
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, file);
                }
                return true;
            }
            catch (Exception ex)
            {
                _log.Info("HttpDownload " + url + ": " + ex.Message);
                DiskHelper.DeleteFile(file);
                return false;
            }
        }
    }
}
