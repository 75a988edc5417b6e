namespace ReiBoot.Enum
{
    /// <summary>
    /// The functions the home screen and the function config offer, by the names the config's
    /// "Function" values use.
    /// </summary>
    public enum FunctionModel
    {
        None = 0,
        Unknown,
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
