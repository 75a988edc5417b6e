namespace ReiBoot.Enum
{
    /// <summary>
    /// The functions the home screen and the function config offer, by the names the config's
    /// "Function" values use. A name the config gives and this list lacks reads as Unknown.
    /// </summary>
    public enum FunctionModel
    {
        Unknown = 0,
        None,
        iTunesRepair,
        BackupAndRestore,
        RemoveScreenLock,
        MacOSRepair,
        Mac_DeviceReset,
        Repair4013,
        DeviceReset,
        iOS_UP_And_Down,
        Mac_UP_And_Down,
        iOS_BetaDetection,
        Box_FixFunc,
        MoreTool,
        PreventDataRecovery,
        Error1110,
        Backup_Restore,
        iOS_1110_Repair
    }
}
