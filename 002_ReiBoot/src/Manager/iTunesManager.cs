/*
 * While a static flag is set, a background task kills any process named iTunes every two seconds.
 * StartClose sets the flag and launches the loop. StopClose clears the flag, and the loop exits at
 * its next check.
 */
using System;
using System.Diagnostics;
using log4net;
using System.Threading;
using System.Threading.Tasks;

namespace ReiBoot.Manager
{
    public class iTunesManager
    {
        private static readonly ILog _logger = LogManager.GetLogger("iTunesManager");
        /// <summary>
        /// Each StartClose call starts another loop, so two calls run two loops until StopClose
        /// clears this flag.
        /// </summary>
        private static bool closeFlag = false;
        static void CloseiTunes()
        {
            Task.Factory.StartNew(() =>
            {
                while (closeFlag)
                {
                    Process[] p = Process.GetProcessesByName("iTunes");
                    if (null != p && p.Length > 0)
                    {
                        foreach (var x in p)
                        {
                            try
                            {
                                // If one kill fails, the error is logged and the remaining
                                // processes are still tried.
                                x.Kill();
                            }
                            catch (Exception ex)
                            {
                                _logger.Error("iTunesManager.CloseiTunes", ex);
                            }
                        }
                    }
                    // The flag is checked again only after this sleep, so StopClose can take up to
                    // two seconds to stop the loop.
                    Thread.Sleep(2000);
                }
            });
        }

        public static void StartClose()
        {
            closeFlag = true;
            CloseiTunes();
        }

        public static void StopClose()
        {
            closeFlag = false;
        }
    }
}
