// Stand-in for the maker's hosts-file guard: a plain stand-in that leaves the system's hosts
// file alone.
namespace TS.Common.Security
{
    public static class WriteHostFile
    {
        public static void Modify()
        {
        }
    }
}
