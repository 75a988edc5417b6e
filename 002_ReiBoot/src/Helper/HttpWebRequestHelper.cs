/*
 * Performs blocking HTTP GET requests. HttpWebGet returns the response body as a string.
 * DownFileGet copies the body into a MemoryStream through StreamToMemoryStream, then writes it to
 * disk with StreamToFile. Both read the body only when the status is 200 OK.
 */
using System;
using System.IO;
using System.Net;

namespace ReiBoot.Helper
{
    public class HttpWebRequestHelper
    {
        /// <summary>
        /// Returns null when the status is not OK or when any exception occurs; GetResponse throws
        /// WebException for error statuses, and the catch absorbs it.
        /// </summary>
        public static string HttpWebGet(string url)
        {
            string localHTML = null;
            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
                httpRequest.Method = "GET";
                HttpWebResponse response = (HttpWebResponse)httpRequest.GetResponse();
                HttpStatusCode statusCode = response.StatusCode;
                if (object.Equals(HttpStatusCode.OK, statusCode))
                {
                    localHTML = new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
            }
            catch (Exception)
            {
            }
            return localHTML;
        }

        public static bool DownFileGet(string url, string filename)
        {
            bool result = false;
            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
                httpRequest.Method = "GET";
                HttpWebResponse response = (HttpWebResponse)httpRequest.GetResponse();
                HttpStatusCode statusCode = response.StatusCode;
                if (object.Equals(HttpStatusCode.OK, statusCode))
                {
                    StreamToFile(StreamToMemoryStream(response.GetResponseStream()), filename);
                }
                // Success depends only on whether the file exists at this point, not on the status
                // check above.
                if (File.Exists(filename))
                {
                    return result = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("DownFileGetFail:{0}", ex));
            }
            return result;
        }

        public static void StreamToFile(Stream stream, string fileName)
        {
            // The stream must support Length, so the caller passes a MemoryStream rather than the
            // network stream. The Seek afterwards rewinds it, and FileMode.Create overwrites any
            // existing file.
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            stream.Seek(0, SeekOrigin.Begin);
            FileStream fileStream = new FileStream(fileName, FileMode.Create);
            BinaryWriter binWriter = new BinaryWriter(fileStream);
            binWriter.Write(buffer);
            binWriter.Close();
            fileStream.Close();
        }

        public static MemoryStream StreamToMemoryStream(Stream stream)
        {
            MemoryStream iostream = new MemoryStream();
            byte[] buffer = new byte[1024];
            // Copies in chunks of up to 1024 bytes until Read returns 0 at end of stream; for
            // example, a 2500-byte body might arrive as 1024, 1024 and 452 bytes.
            int bytesRead = stream.Read(buffer, 0, 1024);
            while (bytesRead > 0)
            {
                iostream.Write(buffer, 0, bytesRead);
                bytesRead = stream.Read(buffer, 0, 1024);
            }
            // Rewinds so that StreamToFile reads from the start.
            iostream.Position = 0;
            return iostream;
        }
    }
}
