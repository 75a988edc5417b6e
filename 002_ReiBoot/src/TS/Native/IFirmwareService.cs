/*
 * Contract for looking up FirmwareInfo by a device type string.
 */
namespace TS.Native
{
    public interface IFirmwareService
    {
        FirmwareInfo GetFirmwareInfo(string deviceType);
    }
}
