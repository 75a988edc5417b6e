// Stand-in for the maker's TS.Common helpers: records the user's registration status (3
// registered, 2 not) where the uninstaller reads it, HKEY_CURRENT_USER\Software\<product>.
using System.Reflection;
using Microsoft.Win32;

namespace TS.Common.Helper
{
    public static class UninstallerHelper
    {
        public static void UpdateUserRegistryStatus(int status, string email)
        {
            string path = "Software\\" + (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name;
            RegistryHelper.SetRegistryData(Registry.CurrentUser, path, "UserRegistryStatus", status.ToString());
            RegistryHelper.SetRegistryData(Registry.CurrentUser, path, "UserRegistryEmail", email);
        }
    }
}
