namespace ReiBoot.Manager
{
    /// <summary>
    /// Device modes under the names the window code compares with.
    /// </summary>
    public static class DeviceMode
    {
        public const DeviceState Unknown = DeviceState.Unknown;
    }
}
