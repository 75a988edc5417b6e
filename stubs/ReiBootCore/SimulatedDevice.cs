// Stand-in for the native device layer (a USB iPhone, iPad or Mac is not rebuilt here): one
// simulated device, described by a small key=value file. Its path is the environment variable
// REIBOOT_SIMULATED_DEVICE, else the appSettings key "SimulatedDeviceFile" of the program's
// config, else "SimulatedDevice.ini" beside the program (or one folder up, for tools in a
// subfolder). The path found is put into the environment so that the tools the program starts
// see the same device. Mode=None (or no file) is unplugged; Normal, Recovery and DFU are the modes.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;

namespace reiboot.core.device
{
    public static class SimulatedDevice
    {
        public const string PathVariable = "REIBOOT_SIMULATED_DEVICE";

        private static readonly object _fileLock = new object();

        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(PathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    try
                    {
                        path = ConfigurationManager.AppSettings["SimulatedDeviceFile"];
                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                    string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(baseDir, "SimulatedDevice.ini");
                        string parent = Path.Combine(baseDir, "..", "SimulatedDevice.ini");
                        if (!File.Exists(path) && File.Exists(parent))
                        {
                            path = Path.GetFullPath(parent);
                        }
                    }
                    else if (!Path.IsPathRooted(path))
                    {
                        path = Path.Combine(baseDir, path);
                    }
                    Environment.SetEnvironmentVariable(PathVariable, path);
                }
                return path;
            }
        }

        /// <summary>
        /// The device's values as the file holds them now; empty when the file is missing.
        /// </summary>
        public static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            lock (_fileLock)
            {
                string path = FilePath;
                for (int attempt = 0; attempt < 5; attempt++)
                {
                    try
                    {
                        if (!File.Exists(path))
                        {
                            return values;
                        }
                        foreach (string line in File.ReadAllLines(path))
                        {
                            int index = line.IndexOf('=');
                            if (index > 0 && !line.TrimStart().StartsWith("#"))
                            {
                                values[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                            }
                        }
                        return values;
                    }
                    catch (IOException)
                    {
                        values.Clear();
                        Thread.Sleep(50);
                    }
                }
            }
            return values;
        }

        public static string Get(string key)
        {
            return Read().TryGetValue(key, out string value) ? value : string.Empty;
        }

        public static long GetNumber(string key)
        {
            return long.TryParse(Get(key), out long value) ? value : 0;
        }

        /// <summary>
        /// Writes the given values into the file, keeping the others and their order.
        /// </summary>
        public static void Set(IDictionary<string, string> changes)
        {
            lock (_fileLock)
            {
                string path = FilePath;
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        var lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
                        var pending = new Dictionary<string, string>(changes, StringComparer.OrdinalIgnoreCase);
                        for (int i = 0; i < lines.Count; i++)
                        {
                            int index = lines[i].IndexOf('=');
                            string key = index > 0 ? lines[i].Substring(0, index).Trim() : string.Empty;
                            if (index > 0 && pending.TryGetValue(key, out string value))
                            {
                                lines[i] = key + "=" + value;
                                pending.Remove(key);
                            }
                        }
                        foreach (var pair in pending)
                        {
                            lines.Add(pair.Key + "=" + pair.Value);
                        }
                        Write(path, lines);
                        return;
                    }
                    catch (IOException) when (attempt < 5)
                    {
                        Thread.Sleep(50);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the whole file at once (a new file put in place), so a reader never sees it half
        /// written.
        /// </summary>
        public static void Write(string path, IEnumerable<string> lines)
        {
            string temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllLines(temp, lines);
            if (File.Exists(path))
            {
                File.Replace(temp, path, null);
            }
            else
            {
                File.Move(temp, path);
            }
        }

        public static void Set(string key, string value)
        {
            Set(new Dictionary<string, string> { { key, value } });
        }

        /// <summary>
        /// "None" when unplugged, else Normal, Recovery or DFU.
        /// </summary>
        public static string Mode
        {
            get
            {
                string mode = Get("Mode");
                return string.IsNullOrEmpty(mode) ? "None" : mode;
            }
        }

        public static bool IsPlugged
        {
            get { return !string.Equals(Mode, "None", StringComparison.OrdinalIgnoreCase); }
        }
    }
}
