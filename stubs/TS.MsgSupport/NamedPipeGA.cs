// Stand-in for the maker's TS.MsgSupport library: analytics over a named pipe to the maker's
// toolkit, which does not exist here. Each message is written to the program's log instead.
using System;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TS.MsgSupport
{
    public class NamedPipeGA
    {
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        private string _source = string.Empty;

        public static NamedPipeGA Instance { get; } = new NamedPipeGA();

        private NamedPipeGA()
        {
        }

        /// <summary>
        /// The program's folder and version, named with every message.
        /// </summary>
        public void InitPipe(string execPath, Version appVersion)
        {
            _source = execPath + " " + appVersion;
        }

        public void GAReport(GAPipeMsg msg)
        {
            _logger.Info("GA pipe message from " + _source + " (not sent: no toolkit here): " + JsonConvert.SerializeObject(msg, new StringEnumConverter()));
        }
    }
}
