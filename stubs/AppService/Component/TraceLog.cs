// Stand-in for the maker's AppService library: the log used until the application registers its own ILog.
using System.Diagnostics;

namespace AppService.Component
{
    internal class TraceLog : ILog
    {
        public void Info(string info)
        {
            Trace.TraceInformation(info);
        }

        public void Error(string msg)
        {
            Trace.TraceError(msg);
        }
    }
}
