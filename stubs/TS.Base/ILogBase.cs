// Stand-in for the maker's TS.Base library: the logger the shared components are given.
using System;

namespace TS.Base
{
    public interface ILogBase
    {
        void Error(string msg, Exception ex);

        void Info(string format, params object[] args);

        void Log(object msgObj, LogLevel level);
    }
}
