/*
 * Reports network availability in two ways: IsAvailable asks the operating system on each read,
 * and the static constructor forwards the system's availability notice to AvailabilityChanged with
 * a null sender. NetworkPing checks a single host on its own.
 */
using System;
using System.Net.NetworkInformation;

namespace ReiBoot.Helper.Network
{
    /// <summary>
    /// Whether the computer is online, and a notice when that changes.
    /// </summary>
    public static class NetworkStatus
    {
        public static event NetworkStatusChangedHandler AvailabilityChanged;

        static NetworkStatus()
        {
            // Runs once, on first use of the class; the system raises this notice on a worker
            // thread, so UI handlers must marshal.
            NetworkChange.NetworkAvailabilityChanged += (sender, e) => AvailabilityChanged?.Invoke(null, new NetworkStatusChangedArgs(e.IsAvailable));
        }

        public static bool IsAvailable
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        public static bool NetworkPing(string host)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    // Waits up to 3000 ms; a timeout or unreachable host gives a non-success
                    // status, and a bad or unresolvable host throws and is turned into false
                    // below.
                    return ping.Send(host, 3000).Status == IPStatus.Success;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class NetworkStatusChangedArgs : EventArgs
    {
        public bool IsAvailable { get; }

        public NetworkStatusChangedArgs(bool isAvailable)
        {
            IsAvailable = isAvailable;
        }
    }
}
