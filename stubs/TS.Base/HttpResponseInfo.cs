// Stand-in for the maker's TS.Base library: an HTTP response as the HTTP client returns it (the
// status code and the body, also for error statuses).
namespace TS.Base
{
    public class HttpResponseInfo
    {
        public int StatusCode { get; set; }

        public string Content { get; set; }
    }
}
