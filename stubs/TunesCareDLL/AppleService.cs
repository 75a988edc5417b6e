// Stand-in for the maker's TunesCareDLL library: the state of the Apple Mobile Device Service,
// read from Windows through the .NET Framework.
using System;
using System.ComponentModel;
using System.ServiceProcess;

namespace TunesCareDLL
{
    public class AppleService
    {
        private const string ServiceName = "Apple Mobile Device Service";

        private static readonly AppleService _instance = new AppleService();

        public static AppleService GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 0 when the service is missing or cannot be read (as under Mono); otherwise its
        /// ServiceControllerStatus (1 stopped, 2 starting, 3 stopping, 4 running, 5 resuming,
        /// 6 pausing, 7 paused).
        /// </summary>
        public int AppleServiceRunStatu()
        {
            try
            {
                using (ServiceController service = new ServiceController(ServiceName))
                {
                    return (int)service.Status;
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is Win32Exception || ex is PlatformNotSupportedException || ex is NotImplementedException)
            {
                return 0;
            }
        }
    }
}
