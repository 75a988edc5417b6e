namespace ReiBoot.Enum
{
    /// <summary>
    /// The kind of Apple device; guides and images are chosen by it.
    /// </summary>
    public enum AppleDevice
    {
        iPhone = 0,
        iPad,
        iPod,
        Mac,
        Watch,
        AppleTV,
        Unknown
    }
}
