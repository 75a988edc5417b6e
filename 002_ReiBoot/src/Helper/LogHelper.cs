/*
 * Sends every message to one shared log4net logger, through static methods and through instance
 * methods on the shared Instance. The calls differ only in the level, info or error, and whether
 * an exception is passed on.
 */
using System;
using log4net;

namespace ReiBoot.Helper
{
    /// <summary>
    /// Writes to the program's log (log4net logger "loginfo").
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// Made once per process; log4net returns the same logger for the same name, so its level
        /// and outputs come from the log4net configuration.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        public static LogHelper Instance { get; } = new LogHelper();

        public static void WriteLog(object msg)
        {
            _logger.Info(msg);
        }

        public static void WriteLog(string msg, Exception ex)
        {
            _logger.Error(msg, ex);
        }

        public void WriteInfo(string msg)
        {
            _logger.Info(msg);
        }

        public void WriteError(string msg)
        {
            _logger.Error(msg);
        }

        public void WriteError(string msg, Exception ex)
        {
            _logger.Error(msg, ex);
        }

        /// <summary>
        /// Logs at info level, exactly as WriteInfo does.
        /// </summary>
        public void WriteShareInfo(string msg)
        {
            _logger.Info(msg);
        }

        public void WriteShareInfo()
        {
            _logger.Info("Share");
        }
    }
}
