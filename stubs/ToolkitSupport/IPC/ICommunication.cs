// Stand-in for the maker's ToolkitSupport library: the connection to the maker's toolkit program.
using System;

namespace ToolkitSupport.IPC
{
    public interface ICommunication
    {
        event EventHandler<StringEventArgs> ReceiveData;

        void Init(string name);

        void CreatConnect();

        void Send(string msg);
    }

    public enum CommunicationType
    {
        Ipc
    }

    public class StringEventArgs : EventArgs
    {
        public StringEventArgs(string msg)
        {
            Msg = msg;
        }

        public string Msg { get; private set; }
    }
}
