/*
 * Reports whether a "TestForRepair" file exists in the application directory; the static
 * constructor checks once, on first use, so the value stays fixed for the life of the process.
 */
using System;

namespace ReiBoot.Helper
{
    class TestConfigHelper
    {
        static TestConfigHelper()
        {
            Init();
        }

        private static void Init()
        {
            string fileForRepair = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestForRepair");
            if (System.IO.File.Exists(fileForRepair))
            {
                IsTestForRepair = true;
            }
        }
        internal static bool IsTestForRepair { get; private set; }
    }
}
