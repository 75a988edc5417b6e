/*
 * Keeps values parsed from the command-line arguments in a process-wide singleton. Init scans each
 * argument for a "Language" or "ProductName" key written as Name:value and stores the value, which
 * other code reads through the properties.
 */
using System;
using System.Linq;

namespace ReiBoot.Helper
{
    public class StartupParameterHelper
    {
        protected StartupParameterHelper() { }

        protected static StartupParameterHelper _instance = new StartupParameterHelper();

        public static StartupParameterHelper Instance
        {
            get { return _instance; }
        }

        internal string ProductName
        {
            get;
            private set;
        } = string.Empty;

        /// <summary>
        /// Later arguments overwrite earlier ones. The key test is a case-insensitive substring
        /// match, and the language test runs first, so an argument that contains both keys counts
        /// as a language argument.
        /// </summary>
        internal void Init(string[] Args)
        {
            foreach (string this_parameter in Args)
            {
                if (this_parameter.IndexOf("Language", StringComparison.InvariantCultureIgnoreCase) >= 0 )
                {
                    // "Language:en" splits into ["Language","en"] and sets the flag to "en".
                    // "Language:" (empty value) and "Language:a:b" (three parts) are ignored,
                    // which leaves IsHasLanguageFlag false unless an earlier argument set it.
                    string[] tmp = this_parameter.Split(':');
                    if (tmp.Count() == 2 && string.IsNullOrEmpty(tmp[1]) == false)
                    {
                        StartupLanguageFlag = tmp[1];
                        IsHasLanguageFlag = true;
                    }
                }
                else if (this_parameter.IndexOf("ProductName", StringComparison.InvariantCultureIgnoreCase) >= 0 )
                {
                    string[] tmp = this_parameter.Split(':');
                    if (tmp.Count() == 2 && string.IsNullOrEmpty(tmp[1]) == false)
                    {
                        ProductName = tmp[1];
                    }
                }
            }
        }

        internal bool IsHasLanguageFlag
        {
            get;
            private set;
        }

        internal string StartupLanguageFlag
        {
            get;
            private set;
        }

        internal DateTime StartupTime
        {
            get;
            set;
        }
    }
}
