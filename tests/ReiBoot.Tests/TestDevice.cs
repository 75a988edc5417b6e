/*
 * Gives the tests one simulated device: the static constructor points the device library at a
 * temporary file, Plug rewrites that file with a fixed iPhone, and Unplug changes only its mode.
 */
using System;
using System.IO;
using reiboot.core.device;

namespace ReiBoot.Tests
{
    /// <summary>
    /// Points the device stand-in at a file of the test's own and writes the device into it.
    /// </summary>
    public static class TestDevice
    {
        public static readonly string FilePath = Path.Combine(Path.GetTempPath(), "reiboot-tests-" + Guid.NewGuid().ToString("N") + ".ini");

        static TestDevice()
        {
            // Runs before any TestDevice member is used, so the variable is already set before
            // Plug's first write.
            Environment.SetEnvironmentVariable(SimulatedDevice.PathVariable, FilePath);
        }

        public static void Plug(string mode = "Normal")
        {
            // The ECID and UDID must match the Ecid and Udid constants that RepairTests and
            // ResetTests wait for.
            SimulatedDevice.Write(FilePath, new[]
            {
                "Mode=" + mode,
                "ECID=0x1A2B3C4D5E6F",
                "UDID=00008030-001A2B3C4D5E6F",
                "DeviceName=Test iPhone",
                "ProductType=iPhone12,1",
                "OSVersion=14.2",
                "BuildVersion=18B92",
                "TotalDataCapacity=60000000000",
                "TotalSystemCapacity=4000000000",
                "TotalDataAvailable=20000000000",
                "Trusted=1",
                "Activated=1",
                "Locked=0",
                "RestoreLogCode=0",
                "NeedSpace=0",
            });
        }

        public static void Unplug()
        {
            // Only the mode changes; the tests then wait until no device is reported as connected.
            SimulatedDevice.Set("Mode", "None");
        }
    }
}
