// Stand-in for the maker's libcurl wrapper (LibcurlCLR): GET and POST handed on to the
// framework's HttpWebRequest. Like libcurl, an error status is an answer (its code and body are
// returned); only a failed connection or a timeout throws (WebException). Timeouts are in
// milliseconds, 0 for none; the framework has no separate connect timeout, so connectTimeout also
// bounds the wait for the answer's headers and requestTimeout each read of the body.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using TS.Base;

namespace LibcurlCLR
{
    public static class LibcurlHelper
    {
        public static HttpResponseInfo Get(string url, Dictionary<string, string> requestHeaders, uint connectTimeout, uint requestTimeout)
        {
            HttpWebRequest request = CreateRequest(url, "GET", requestHeaders, connectTimeout, requestTimeout);
            return Send(request);
        }

        /// <summary>
        /// postData goes as UTF-8, form-encoded unless the headers name another Content-Type.
        /// </summary>
        public static HttpResponseInfo Post(string url, string postData, Dictionary<string, string> requestHeaders, uint connectTimeout, uint requestTimeout)
        {
            HttpWebRequest request = CreateRequest(url, "POST", requestHeaders, connectTimeout, requestTimeout);
            if (string.IsNullOrEmpty(request.ContentType))
            {
                request.ContentType = "application/x-www-form-urlencoded";
            }
            byte[] body = Encoding.UTF8.GetBytes(postData ?? string.Empty);
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            return Send(request);
        }

        private static HttpWebRequest CreateRequest(string url, string method, Dictionary<string, string> requestHeaders, uint connectTimeout, uint requestTimeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = ToTimeout(connectTimeout);
            request.ReadWriteTimeout = ToTimeout(requestTimeout);
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            if (requestHeaders != null)
            {
                foreach (KeyValuePair<string, string> header in requestHeaders)
                {
                    // The framework takes these headers only through their properties.
                    switch (header.Key.ToLowerInvariant())
                    {
                        case "content-type":
                            request.ContentType = header.Value;
                            break;
                        case "user-agent":
                            request.UserAgent = header.Value;
                            break;
                        case "accept":
                            request.Accept = header.Value;
                            break;
                        case "referer":
                            request.Referer = header.Value;
                            break;
                        default:
                            request.Headers[header.Key] = header.Value;
                            break;
                    }
                }
            }
            return request;
        }

        private static int ToTimeout(uint milliseconds)
        {
            if (milliseconds == 0)
            {
                return System.Threading.Timeout.Infinite;
            }
            return milliseconds > int.MaxValue ? int.MaxValue : (int)milliseconds;
        }

        private static HttpResponseInfo Send(HttpWebRequest request)
        {
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                response = ex.Response as HttpWebResponse;
                if (ex.Status != WebExceptionStatus.ProtocolError || response == null)
                {
                    throw;
                }
            }
            using (response)
            {
                Encoding encoding = Encoding.UTF8;
                if (!string.IsNullOrEmpty(response.CharacterSet))
                {
                    try
                    {
                        encoding = Encoding.GetEncoding(response.CharacterSet);
                    }
                    catch (System.ArgumentException)
                    {
                    }
                }
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
                {
                    return new HttpResponseInfo
                    {
                        StatusCode = (int)response.StatusCode,
                        Content = reader.ReadToEnd()
                    };
                }
            }
        }
    }
}
