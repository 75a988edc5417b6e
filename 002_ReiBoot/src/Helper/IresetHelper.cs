/*
 * Runs a bundled reset executable for one device and reports its exit code to analytics.
 * DeviceReset checks the uuid, starts the tool from the "ireset" folder under the application base
 * directory with the uuid and the Logs folder as arguments, and waits for it to exit. Exit code 0
 * counts as success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ReiBoot.Enum;
using ReiBoot.Manager;

namespace ReiBoot.Helper
{
    public class IresetHelper
    {
        public static bool DeviceReset(string uuid)
        {
            if (string.IsNullOrEmpty(uuid))
            {
                return false;
            }
            // The uuid goes into the command line unquoted, so only letters, digits and hyphens
            // are accepted; any other character, such as a space, rejects the call before anything
            // runs.
            foreach (char c in uuid)
            {
                if (!char.IsLetterOrDigit(c) && c != '-')
                {
                    return false;
                }
            }
            string logFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            Process ps = new Process();
            // For example, uuid "ab-12" gives the arguments: -u ab-12 -l "<base>\Logs".
            ps.StartInfo.Arguments = "-u " + uuid + " -l \"" + logFilePath + "\"";
            ps.StartInfo.CreateNoWindow = true;
            ps.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ireset", "exela_iearse.exe");
            ps.StartInfo.UseShellExecute = false;
            ps.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            ps.StartInfo.WorkingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ireset");
            if (!ps.Start())
            {
                return false;
            }
            // The calling thread blocks until the tool exits.
            ps.WaitForExit();
            LogHelper.WriteLog(string.Format("DeviceResetExitCode:{0}", ps.ExitCode));
            // The exit code is sent for every run, whether it succeeds or fails.
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.OneClickReset_End_Code,
                Label = ps.ExitCode.ToString()
            });
            if (ps.ExitCode != 0)
            {
                // The detailed failure event is sent only when the current function is
                // ResetDevice. Label5 holds the current device's OS version, or null when
                // DeviceManager has no current device.
                if (object.Equals(ProductFunction.ResetDevice, ProductFunctionHelper.CurFunctionType))
                {
                    Dictionary<string, string> gaLabels = new Dictionary<string, string>();
                    gaLabels.Add("Label1", "OneClick_Reset");
                    gaLabels.Add("Label4", string.Format("{0}", ps.ExitCode));
					if (DeviceManager.Instance.CurrentDevice == null)
					{
						gaLabels.Add("Label5", null);
					}
					else
					{
						gaLabels.Add("Label5", DeviceManager.Instance.CurrentDevice.OSVersion);
					}

                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.ResetFail,
                        Labels = gaLabels
                    });
                }
                return false;
            }
            return true;
        }
    }
}
