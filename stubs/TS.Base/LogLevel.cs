// Stand-in for the maker's TS.Base library: the level of a message given to ILogBase.Log.
namespace TS.Base
{
    public enum LogLevel
    {
        Info,
        Error
    }
}
