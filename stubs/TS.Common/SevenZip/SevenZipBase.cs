// Stand-in for the maker's TS.Common 7-Zip wrapper: SharpCompress is managed code and needs no
// 7z.dll, so the library path the program sets is not used.
namespace TS.Common.SevenZip
{
    public static class SevenZipBase
    {
        public static void SetLibraryPath(string libraryPath)
        {
        }
    }
}
