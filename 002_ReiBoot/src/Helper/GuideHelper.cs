/*
 * Starts a locally installed companion program when one is found, and otherwise asks CommonHelper
 * to open a product link. The two Check methods open the 32-bit view of the machine-wide Uninstall
 * registry key, read its InstallLocation value and probe a fixed list of executable names in
 * order. The Guide methods call a Check method, then either start the found file or fall back to
 * JumpLink. Any exception during detection is swallowed and reported as not installed.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using TSCommon;

namespace ReiBoot.Helper
{
    public class GuideHelper
    {
        /// <summary>
        /// Both parameterless guides go through GuideiCarefone(string). Only the key passed to
        /// JumpLink differs; the installation check is the same.
        /// </summary>
        public static void GuideiCarefone()
        {
            GuideiCarefone("iCareFone");
        }

        public static void GuideBackup()
        {
            GuideiCarefone("BackupGuide");
        }

        public static bool CheckInstallediCarefone(out string filename)
        {
            bool isInstalled = false;
            filename = null;
            try
            {
                RegistryKey regLM = null;
                // Opening the 32-bit view explicitly makes a 64-bit process read the same keys
                // that a 32-bit process sees through Registry.LocalMachine.
                if (Environment.Is64BitProcess)
                {
                    regLM = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }
                else
                {
                    regLM = Registry.LocalMachine;
                }
                RegistryKey subkey = regLM.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{Peldabex iCareFone}_is1", false);
                if (subkey == null)
                {
                    return isInstalled;
                }
                // A missing value or a value that is not a string both end detection as not
                // installed.
                if (!(subkey.GetValue("InstallLocation") is string keyValue))
                {
                    return isInstalled;
                }
                List<string> fileNames = new List<string>
                {
                    "Peldabex iCareFone.exe",
                    "NetFrameCheck.exe"
                };
                // Names are tried in list order and the first existing file wins, so the first
                // name is preferred over the second.
                foreach (string fileName in fileNames)
                {
                    string candidatePath = Path.Combine(keyValue, fileName);
                    if (File.Exists(candidatePath))
                    {
                        filename = candidatePath;
                        isInstalled = true;
                        break;
                    }
                }
            }
            catch
            {
            }
            // Any exception, such as denied registry access, leaves filename null and isInstalled
            // false.
            return isInstalled;
        }

		/// <summary>
		/// Uses the same detection steps as CheckInstallediCarefone, with a different uninstall key
		/// and different candidate file names.
		/// </summary>
		public static bool CheckInstalled4UKey(out string filename)
        {
            filename = null;
            bool isInstalled = false;
            try
            {
                RegistryKey regLM = null;
                if (Environment.Is64BitProcess)
                {
                    regLM = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }
                else
                {
                    regLM = Registry.LocalMachine;
                }
                RegistryKey subkey = regLM.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{Peldabex 4uKey}_is1", false);
                if (subkey == null)
                {
                    return isInstalled;
                }
                if (!(subkey.GetValue("InstallLocation") is string keyValue))
                {
                    return isInstalled;
                }
                List<string> fileNames = new List<string>
                {
                    "Peldabex 4uKey.exe",
                    "Start.exe"
                };
                foreach (string fileName in fileNames)
                {
                    string candidatePath = Path.Combine(keyValue, fileName);
                    if (File.Exists(candidatePath))
                    {
                        filename = candidatePath;
                        isInstalled = true;
                        break;
                    }
                }
            }
            catch
            {
            }
            return isInstalled;
        }

        public static void GuidUnlocker()
        {
            if (CheckInstalled4UKey(out var filename))
            {
                Process.Start(filename);
            }
            else
            {
                // When nothing is found, the link opened uses the Unlocker link type and a fixed
                // key.
                CommonHelper.Instance().JumpLink(ProductLinkType.Unlocker, "4UKey");
            }
        }

        public static void GuideiCarefone(string key)
        {
            if (CheckInstallediCarefone(out var filename))
            {
                Process.Start(filename);
            }
            else
            {
                // The caller's key is always paired with ProductLinkType.Unlocker, so the
                // "iCareFone" and "BackupGuide" guides both use that link type.
                CommonHelper.Instance().JumpLink(ProductLinkType.Unlocker, key);
            }
        }
    
    }
}
