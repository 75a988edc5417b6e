// Stand-in for the external erase tool exela_iearse.exe: erases the simulated device.
// Run as: exela_iearse -u <udid> -l "<logs folder>" (the logs folder is not used here). The device
// is the one in SimulatedDevice.cs with that UDID, in any mode; erasing it leaves it in normal mode
// with the same ECID, all its data space free, no user data, Find My off, no passcode and no backup
// password. Exit code 0 when erased, 1 without a UDID, 2 when no device with
// that UDID is plugged in.
using System;
using System.Collections.Generic;
using reiboot.core.device;

namespace ireset
{
    internal class Program
    {
        private static int Main(string[] args)
        {
            string udid = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "-u")
                {
                    udid = args[++i];
                }
                else if (args[i] == "-l")
                {
                    i++;
                }
            }
            if (string.IsNullOrEmpty(udid))
            {
                Console.Error.WriteLine("Usage: exela_iearse -u <udid> -l <logs folder>");
                return 1;
            }
            if (!SimulatedDevice.IsPlugged || !string.Equals(SimulatedDevice.Get("UDID"), udid, StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("No device with UDID {0} is connected.", udid);
                return 2;
            }

            SimulatedDevice.Set(new Dictionary<string, string>
            {
                { "Mode", "Normal" },
                { "TotalDataAvailable", SimulatedDevice.Get("TotalDataCapacity") },
                { "UserData", string.Empty },
                { "FindMyIPhone", "0" },
                { "PasswordProtected", "0" },
                { "Locked", "0" },
                { "BackupEncrypted", "0" },
                { "BackupPassword", string.Empty }
            });
            Console.WriteLine("Erased the device {0}.", udid);
            return 0;
        }
    }
}
