// Stand-in for the maker's Peldabex.Util library: one restore image (firmware) of a device.
namespace Peldabex.Util
{
    public class FirmwareInfo
    {
        public string ProductVersion { get; set; }

        public string FirmwareURL { get; set; }

        public string FirmwareSHA1 { get; set; }
    }
}
