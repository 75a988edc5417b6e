// Stand-in for the external restore engine irestore.exe: restores the simulated device.
// It is run in two forms, each reporting progress over the caller's named pipe in its own format:
//   irestore [-o] [-e] [-v] -i <ecid> -p \\.\pipe\<name> -f "<extracted ipsw folder>"
//     messages of 8 bytes: Int32 step, Int32 progress 0..100
//   irestore [-e] -i <ecid> -p \\.\pipe\<name> -l "<logs folder>" "<extracted ipsw folder>"
//     messages of 16 bytes: Int32 step, Int32 status (0), Double fraction 0..1
// -e erases the user data (with Find My, the passcode and the backup password); -v also prints the
// progress; -o and the logs folder are not used here.
// Steps sent: 1 (device found), then 2 (restoring); never 12 or 13, which make the program kill
// the tool. The device is the one in SimulatedDevice.cs with that ECID; none plugged in with it:
// exit code -1. The device file key FailRestoreWith=<code> (not 0) makes every restore of that
// device fail: RestoreLogCode=<code> is written and the exit code is <code>. A folder without a
// readable BuildManifest.plist fails the same way with code -1.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Xml;
using reiboot.core.device;

namespace irestore
{
    internal class Program
    {
        private const string PipePrefix = @"\\.\pipe\";

        private const int FailedCode = -1;

        private static NamedPipeClientStream _pipe;

        private static bool _fractionMessages;

        private static bool _verbose;

        private static int Main(string[] args)
        {
            string ecid = null;
            string pipeName = null;
            string firmwareFolder = null;
            bool erase = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "-o":
                        break;
                    case "-e":
                        erase = true;
                        break;
                    case "-v":
                        _verbose = true;
                        break;
                    case "-i":
                        ecid = NextArgument(args, ref i);
                        break;
                    case "-p":
                        pipeName = NextArgument(args, ref i);
                        break;
                    case "-l":
                        NextArgument(args, ref i);
                        break;
                    case "-f":
                        firmwareFolder = NextArgument(args, ref i);
                        break;
                    default:
                        // The folder given without -f is the second form, with 16-byte messages.
                        firmwareFolder = args[i];
                        _fractionMessages = true;
                        break;
                }
            }

            // The caller waits for the connection without a timeout, so it is made before
            // anything else can fail.
            if (!string.IsNullOrEmpty(pipeName) && !Connect(pipeName))
            {
                return FailedCode;
            }
            try
            {
                if (string.IsNullOrEmpty(ecid) || string.IsNullOrEmpty(firmwareFolder))
                {
                    Console.Error.WriteLine("Usage: irestore [-o] [-e] [-v] -i <ecid> -p <pipe> (-f <folder> | -l <logs> <folder>)");
                    return FailedCode;
                }
                return Restore(ecid, firmwareFolder, erase);
            }
            finally
            {
                if (_pipe != null)
                {
                    _pipe.Dispose();
                }
            }
        }

        private static string NextArgument(string[] args, ref int i)
        {
            if (i + 1 < args.Length)
            {
                i++;
                return args[i];
            }
            return null;
        }

        private static bool Connect(string pipeName)
        {
            string name = pipeName.StartsWith(PipePrefix, StringComparison.OrdinalIgnoreCase) ? pipeName.Substring(PipePrefix.Length) : pipeName;
            _pipe = new NamedPipeClientStream(".", name, PipeDirection.InOut);
            try
            {
                _pipe.Connect(10000);
            }
            catch (Exception ex) when (ex is TimeoutException || ex is IOException)
            {
                Console.Error.WriteLine("Cannot connect to the pipe {0}: {1}", pipeName, ex.Message);
                _pipe.Dispose();
                _pipe = null;
                return false;
            }
            _pipe.ReadMode = PipeTransmissionMode.Message;
            return true;
        }

        private static int Restore(string ecid, string firmwareFolder, bool erase)
        {
            if (!SimulatedDevice.IsPlugged || !string.Equals(SimulatedDevice.Get("ECID"), ecid, StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("No device with ECID {0} is connected.", ecid);
                return FailedCode;
            }
            Report(1, 0);

            int failCode = (int)SimulatedDevice.GetNumber("FailRestoreWith");
            if (failCode != 0)
            {
                return Fail(failCode, "The device file sets FailRestoreWith.");
            }
            if (!ReadManifest(firmwareFolder, out string productVersion, out string buildVersion))
            {
                return Fail(FailedCode, "No readable BuildManifest.plist in " + firmwareFolder + ".");
            }

            SimulatedDevice.Set("Mode", "Recovery");
            for (int progress = 10; progress < 100; progress += 10)
            {
                Report(2, progress);
                Thread.Sleep(30);
            }

            var values = new Dictionary<string, string>
            {
                { "OSVersion", productVersion },
                { "BuildVersion", buildVersion },
                { "NeedSpace", "0" },
                { "RestoreLogCode", "0" },
                { "Mode", "Normal" }
            };
            if (erase)
            {
                values["TotalDataAvailable"] = SimulatedDevice.Get("TotalDataCapacity");
                values["UserData"] = string.Empty;
                values["FindMyIPhone"] = "0";
                values["PasswordProtected"] = "0";
                values["Locked"] = "0";
                values["BackupEncrypted"] = "0";
                values["BackupPassword"] = string.Empty;
            }
            SimulatedDevice.Set(values);
            Report(2, 100);
            if (_verbose)
            {
                Console.WriteLine("Restored {0} to {1} ({2}).", ecid, productVersion, buildVersion);
            }
            return 0;
        }

        private static int Fail(int code, string reason)
        {
            SimulatedDevice.Set("RestoreLogCode", code.ToString());
            Console.Error.WriteLine("Restore failed with {0}: {1}", code, reason);
            return code;
        }

        /// <summary>
        /// ProductVersion and ProductBuildVersion from the top dictionary of the folder's
        /// BuildManifest.plist (an XML plist).
        /// </summary>
        private static bool ReadManifest(string folder, out string productVersion, out string buildVersion)
        {
            productVersion = null;
            buildVersion = null;
            string path = Path.Combine(folder, "BuildManifest.plist");
            if (!File.Exists(path))
            {
                return false;
            }
            var document = new XmlDocument();
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            try
            {
                using (XmlReader reader = XmlReader.Create(path, settings))
                {
                    document.Load(reader);
                }
            }
            catch (XmlException)
            {
                return false;
            }
            XmlNode dict = document.SelectSingleNode("/plist/dict");
            if (dict == null)
            {
                return false;
            }
            string key = null;
            foreach (XmlNode node in dict.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (node.Name == "key")
                {
                    key = node.InnerText;
                    continue;
                }
                if (key == "ProductVersion")
                {
                    productVersion = node.InnerText;
                }
                else if (key == "ProductBuildVersion")
                {
                    buildVersion = node.InnerText;
                }
                key = null;
            }
            return !string.IsNullOrEmpty(productVersion) && !string.IsNullOrEmpty(buildVersion);
        }

        private static void Report(int step, int progress)
        {
            if (_verbose)
            {
                Console.WriteLine("step {0} progress {1}", step, progress);
            }
            if (_pipe == null)
            {
                return;
            }
            byte[] message = new byte[_fractionMessages ? 16 : 8];
            BitConverter.GetBytes(step).CopyTo(message, 0);
            if (_fractionMessages)
            {
                BitConverter.GetBytes(0).CopyTo(message, 4);
                BitConverter.GetBytes(progress / 100.0).CopyTo(message, 8);
            }
            else
            {
                BitConverter.GetBytes(progress).CopyTo(message, 4);
            }
            _pipe.Write(message, 0, message.Length);
            _pipe.Flush();
        }
    }
}
