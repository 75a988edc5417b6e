// Stand-in for the native module's allocator: frees what the stand-in structs allocate.
using System;
using System.Runtime.InteropServices;

public static unsafe class Module1
{
    public static void delete(void* pointer, ulong size)
    {
        Marshal.FreeHGlobal((IntPtr)pointer);
    }
}
