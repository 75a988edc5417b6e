namespace ReiBoot.Manager
{
    /// <summary>
    /// The connected device as the program sees it. ProductVersion holds the Apple product type
    /// (e.g. "iPhone12,1"), DeviceType its marketing name (e.g. "iPhone 11"). With no device
    /// attached the state is Disconnected and the texts are empty.
    /// </summary>
    public class DeviceInfo
    {
        public DeviceState State { get; set; } = DeviceState.Disconnected;

        public string ECID { get; set; } = string.Empty;

        public string UniqueChipID { get; set; } = string.Empty;

        public string ProductVersion { get; set; } = string.Empty;

        public string OSVersion { get; set; } = string.Empty;

        public string BuildVersion { get; set; } = string.Empty;

        public string DeviceType { get; set; } = string.Empty;

        public string DeviceName { get; set; } = string.Empty;

        public string UUID { get; set; } = string.Empty;

        public long ExpectedBackupSize { get; set; }
    }
}
