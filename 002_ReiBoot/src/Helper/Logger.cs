/*
 * Adapts a log4net logger named "loginfo" to the application's ILog interface; each method checks
 * that its level is enabled before writing, so a disabled level skips formatting and output.
 */
using System;
using AppService.Component;
using log4net;

namespace ReiBoot.Helper
{
    public class Logger : AppService.Component.ILog
    {
        readonly log4net.ILog _logger = log4net.LogManager.GetLogger("loginfo");

        public void Info(string info)
        {
            if (_logger.IsInfoEnabled)
            {
                _logger.Info(info);
            }
        }

        /// <summary>
        /// WarnFormat applies the arguments as a composite format string, so ("copied {0} files",
        /// 3) logs "copied 3 files".
        /// </summary>
        public void Warn(String format,params Object[] args)
        {
            if (_logger.IsWarnEnabled)
            {
                _logger.WarnFormat(format, args);
            }
        }

        public void Error(string msg)
        {
            if (_logger.IsErrorEnabled)
            {
                _logger.Error(msg);
            }
        }

        public void Error(Exception exception)
        {
            if (_logger.IsErrorEnabled)
            {
                // The exception's message becomes the log text, and the exception itself is
                // attached so its stack trace is written too.
                _logger.Error(exception.Message, exception);
            }
        }

        public void Error(string msg, Exception exception)
        {
            if (_logger.IsErrorEnabled)
            {
                _logger.Error(msg, exception);
            }
        }
    }
}
