// Stand-in for the maker's ToolkitSupport library: the toolkit program does not exist here, so the
// connection never opens; what would be sent is written to the program's log and nothing arrives.
using System;
using log4net;

namespace ToolkitSupport.IPC
{
    public static class CommunicationFactory
    {
        public static ICommunication CreatCommunicationObject(CommunicationType type)
        {
            return new ToolkitCommunication();
        }
    }

    internal class ToolkitCommunication : ICommunication
    {
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        private string _name = string.Empty;

#pragma warning disable CS0067
        /// <summary>
        /// Raised for a message from the toolkit, which never comes.
        /// </summary>
        public event EventHandler<StringEventArgs> ReceiveData;
#pragma warning restore CS0067

        public void Init(string name)
        {
            _name = name;
        }

        public void CreatConnect()
        {
            _logger.Info("ToolkitSupport: no toolkit program here; \"" + _name + "\" is not connected.");
        }

        public void Send(string msg)
        {
            _logger.Info("ToolkitSupport: message to \"" + _name + "\" (not sent: no toolkit here): " + msg);
        }
    }
}
