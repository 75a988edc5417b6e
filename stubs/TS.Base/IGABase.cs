// Stand-in for the maker's TS.Base library: the analytics sink the shared components are given.
namespace TS.Base
{
    public interface IGABase
    {
        void SendGAReport(string category, string action, string label, bool isAsync);

        void SendGAReport(int pid, string ga3id, string ga4id, string category, string action, string label, bool isAsync);
    }
}
