// Stand-in for the Mac helper driver installer LAInstSpdri.exe: installs nothing.
using System;

namespace LAInstSpdri
{
    internal class Program
    {
        private static int Main(string[] args)
        {
            Console.WriteLine("LAInstSpdri stand-in: no driver is installed (the device is simulated).");
            return 0;
        }
    }
}
