// Stand-in for the maker's CommonRegister library: sharing the logged-on account with the maker's
// toolkit program through the current user's registry.
using System;
using System.IO;
using System.Security;
using CommonRegister.Models.HttpJsons;
using log4net;
using Microsoft.Win32;

namespace CommonRegister.Helpers
{
    public static class ToolKitSupport
    {
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        public static bool IsToolkitSubProgram { get; set; }

        /// <summary>
        /// Writes the account's email under HKEY_CURRENT_USER\regPath; nothing without an account.
        /// </summary>
        public static void WriteLogonInfoToRegedit(LogonResponseData info, string regPath)
        {
            if (info == null || string.IsNullOrEmpty(regPath))
            {
                return;
            }
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(regPath))
                {
                    key.SetValue("Email", info.email ?? string.Empty);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is SecurityException || ex is UnauthorizedAccessException)
            {
                _logger.Info("CommonRegister: cannot write the logon info to " + regPath + ": " + ex.Message);
            }
        }
    }
}
