/*
 * Parses and classifies version strings. VersionConvert first tries System.Version directly; if
 * that fails, it retries on the prefix that ends before the first character that is neither a
 * digit nor a dot.
 */
using System;
using System.Text.RegularExpressions;

namespace ReiBoot.Helper
{
    public class VersionHelper
    {
        public static Version VersionConvert(string strVersion)
        {
            try
            {
                return new Version(strVersion);
            }
            catch (Exception)
            {
            }
            // For example, "2.1.3beta" fails directly, the first invalid index is 5, and "2.1.3"
            // is parsed. A string with no such character is rejected with FormatException.
            int firstInvalidCharIndex = GetFirstInvalidCharIndex(strVersion);
            string versionStr = null;
            if (firstInvalidCharIndex == -1)
            {
                throw new FormatException("Invalid version string.");
            }
            versionStr = strVersion.Substring(0, firstInvalidCharIndex);
            return new Version(versionStr);
        }

        public static bool IsBetaVersion(string strVersion)
        {
            if (string.IsNullOrEmpty(strVersion))
            {
                return false;
            }
            // Any character other than a digit or a dot, as in "3.0-rc", marks the string as beta.
            return !Regex.IsMatch(strVersion, "^[0-9\\.]+$");
        }

        private static int GetFirstInvalidCharIndex(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return -1;
            }
            for (int i = 0; i < str.Length; i++)
            {
                // This test is true for letters and for any character that is not alphanumeric;
                // the dot check below then excludes dots, so only digits and dots pass.
                if (!char.IsLetterOrDigit(str[i]) || char.IsLetter(str[i]))
                {
                    if (str[i] != '.')
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public static bool IsValidVersion(string version)
        {
            string reg = @"^\d+(\.\d+){1,3}$";
            return Regex.IsMatch(version, reg);
        }
    }
}
