// Stand-in for the TS.Native library's firmware information, the type IFirmwareService returns.
// Nothing reads a member of it.
namespace TS.Native
{
    public class FirmwareInfo
    {
    }
}
