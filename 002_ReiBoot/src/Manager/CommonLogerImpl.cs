/*
 * Adapts ILogBase to LogHelper.WriteLog: errors pass the message and exception, Info formats its
 * arguments first, and Log forwards the object and ignores the level.
 */
using ReiBoot.Helper;
using TS.Base;

namespace ReiBoot.Manager
{
    internal class CommonLogerImpl : ILogBase
    {
        void ILogBase.Error(string msg, System.Exception ex)
        {
            LogHelper.WriteLog(msg, ex);
        }

        void ILogBase.Info(string format, params object[] args)
        {
            string msg = format;
            try
            {
                // The string is formatted only when there are arguments, so a message that
                // contains braces is logged as it is; a format error is swallowed and nothing is
                // logged.
                if (args != null && args.Length > 0)
                {
                    msg = string.Format(format, args);
                }
                LogHelper.WriteLog(msg);
            }
            catch (System.Exception)
            {

            }
        }

        void ILogBase.Log(object msgObj, LogLevel level)
        {
            LogHelper.WriteLog(msgObj);
        }
    }
}
