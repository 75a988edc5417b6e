// Stand-in for the maker's TS.Base library: the HTTP client the shared components are given.
// Timeouts are in milliseconds; 0 means none.
using System.Collections.Generic;

namespace TS.Base
{
    public interface IHttpRequestBase
    {
        HttpResponseInfo Get(string url, Dictionary<string, string> requestHeaders,
            uint connectTimeout = 60 * 1000,
            uint requestTimeout = 60 * 1000);

        HttpResponseInfo Post(string url, string postData, Dictionary<string, string> requestHeaders,
            uint connectTimeout = 60 * 1000,
            uint requestTimeout = 60 * 1000);
    }
}
