// Stand-in for the maker's TS.Downloader library: what its downloaders share, handed on to the
// framework's HttpWebRequest.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TS.Downloader
{
    public abstract class DownloadBase
    {
        /// <summary>
        /// The body of the answer to one request, as text. timeout is in milliseconds. An error
        /// status or a failed connection faults the task with the WebException.
        /// </summary>
        public static Task<string> GetHttpContent(string url, HttpMethod method, string contentType, int timeout)
        {
            return Task.Run(() =>
            {
                HttpWebRequest request = CreateRequest(url, method.Method, timeout);
                request.ContentType = contentType;
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return ReadText(response);
                }
            });
        }

        /// <summary>
        /// timeout in milliseconds (0 or less: none) for the answer and for each read.
        /// </summary>
        protected static HttpWebRequest CreateRequest(string url, string method, int timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = timeout > 0 ? timeout : System.Threading.Timeout.Infinite;
            request.ReadWriteTimeout = request.Timeout;
            return request;
        }

        protected static string ReadText(HttpWebResponse response)
        {
            Encoding encoding = Encoding.UTF8;
            if (!string.IsNullOrEmpty(response.CharacterSet))
            {
                try
                {
                    encoding = Encoding.GetEncoding(response.CharacterSet);
                }
                catch (ArgumentException)
                {
                }
            }
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
