/*
 * Reads and writes values in an INI file at a fixed path through the Win32 private profile
 * functions.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace ReiBoot.Helper
{
    public class IniFile
    {
        public string path;

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Returns an empty string when the section or key is missing; the 255-character buffer
        /// cuts values longer than 254 characters.
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", temp, 255, path);
            return temp.ToString();
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, path);
        }
    }
}
