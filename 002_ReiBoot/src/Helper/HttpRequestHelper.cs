/*
 * Implements IHttpRequestBase by forwarding GET and POST calls to LibcurlHelper, passing along the
 * headers and two timeouts that default to 60 * 1000. Any exception is swallowed and null
 * returned, including corrupted-state ones that HandleProcessCorruptedStateExceptions lets the
 * catch see, so callers must treat null as a failed request.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Security;
using LibcurlCLR;
using TS.Base;

namespace ReiBoot.Helper
{
    public class HttpRequestHelper : IHttpRequestBase
    {
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        public HttpResponseInfo Get(string url, Dictionary<string, string> requestHeaders,
            uint connectTimeout = 60 * 1000,
            uint requestTimeout = 60 * 1000)
        {
            try
            {
                return LibcurlHelper.Get(url, requestHeaders, connectTimeout, requestTimeout);
            }
            catch (Exception ex)
            {
            }

            // Reached only after an exception from LibcurlHelper.Get, which is discarded without
            // logging.
            return null;
        }

        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        public HttpResponseInfo Post(string url, string postData, Dictionary<string, string> requestHeaders,
            uint connectTimeout = 60 * 1000,
            uint requestTimeout = 60 * 1000)
        {
            try
            {
                return LibcurlHelper.Post(url, postData, requestHeaders, connectTimeout, requestTimeout);
            }
            catch (Exception ex)
            {
            }

            // Reached only after an exception from LibcurlHelper.Post, which is discarded without
            // logging.
            return null;
        }
    }
}
