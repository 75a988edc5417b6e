/*
 * Performs blocking HTTP calls with fixed 30-second timeouts and no keep-alive. For https URLs it
 * first sets the certificate callback and the allowed TLS versions on ServicePointManager. Those
 * settings are process-wide, so they also apply to other requests made later in the same process.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace ReiBoot.Helper
{
    /// <summary>
    /// Sends one HTTP request and hands the response body to a caller-supplied reader; returns
    /// false on any exception or when the reader returns false.
    /// </summary>
    class WebapiHelper
    {
        /// <summary>
        /// Overload without a body. Passing nulls skips the write step, so the request is sent with
        /// no content.
        /// </summary>
        public static bool RequestWebapi(string method,
                                  string api,
                                  Func<StreamReader, bool> func)
        {
            return RequestWebapi(method, api, func, null, null);
        }

        public static bool RequestWebapi(string method,
                                  string api,
                                  Func<StreamReader, bool> func,
                                  string RequestContent,
                                  string RequestType)
        {
            bool state = true;
            try
            {
                HttpWebRequest request = null;
                // The scheme test is a case-insensitive prefix check on the URL text.
                if (api.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
                    // https requests allow TLS 1.0, 1.1 and 1.2 and are sent as HTTP/1.0.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    request = WebRequest.Create(api) as HttpWebRequest;
                    request.ProtocolVersion = HttpVersion.Version10;
                }
                else
                {
                    request = WebRequest.Create(api) as HttpWebRequest;
                }

                request.Method = method;
                request.KeepAlive = false;
                request.Timeout = 30 * 1000;  //30s
                request.ReadWriteTimeout = 30 * 1000; //30s
                // With write buffering turned off, ContentLength has to be set before the request
                // stream is written, which the block below does.
                request.AllowWriteStreamBuffering = false;
                
                // A body is sent only when both the content and the type are non-empty. Otherwise
                // no request stream is opened.
                if (!string.IsNullOrEmpty(RequestContent) && !string.IsNullOrEmpty(RequestType))
                {
                    // A StreamWriter created on a stream writes UTF-8 without a byte order mark,
                    // so this byte count matches the bytes written.
                    request.ContentLength = Encoding.UTF8.GetByteCount(RequestContent);
                    request.ContentType = RequestType;

                    using (StreamWriter sw = new StreamWriter(request.GetRequestStream()))
                    {
                        sw.Write(RequestContent);
                    }
                }

                // GetResponse throws WebException for error status codes and timeouts, and the
                // catch below turns that into a false result.
                using (WebResponse response = request.GetResponse())
                {
                    // Close and clean up the StreamReader
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(responseStream))
                        {
                            // The result of func becomes the return value: false from the reader
                            // makes the call report failure.
                            if (!func(reader))
                                state = false;
                        }                       
                    }
                   
                }
            }
            catch (Exception exp)
            {
                state = false;
                Console.WriteLine(exp.Message, exp);
            }

            return state;
        }

        /// <summary>
        /// Accepts a server certificate only when the chain and name checks report no policy
        /// errors.
        /// </summary>
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }
    }
}
