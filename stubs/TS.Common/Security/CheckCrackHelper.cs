// Stand-in for the maker's TS.Common security checks: whether the program counts as cracked,
// which is the anti-tamper file check (AntiCrackImpl).
namespace TS.Common.Security
{
    public static class CheckCrackHelper
    {
        public static bool IsCreacked()
        {
            return AntiCrackImpl.AntiCrackImpl.CheckFilesBeModified();
        }
    }
}
