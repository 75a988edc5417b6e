namespace ReiBoot.Enum
{
    /// <summary>
    /// The function the user is in; titles, firmware sources, result pages and analytics follow it.
    /// Callers spell some functions in two ways: those spellings are aliases of one value.
    /// </summary>
    public enum ProductFunction
    {
        MainWindows = 0,
        RepairSystem,
        EnterExitRecovery,
        ResetDevice,
        MacResetDevice,
        MoreTools,
        MoreTool = MoreTools,
        iOSUpgrade,
        RepairSystem_iOS_Upgrade = iOSUpgrade,
        iOSDowngrade,
        RepairSystem_iOS_Downgrade = iOSDowngrade,
        iOSRepair,
        RepairMac,
        MacUpgrade,
        MacDowngrade,
        DowngradeMac = MacDowngrade,
        U2LockMac,
        iOSToBetaVersion,
        PreventDataRecovery,
        Error1110,
        Backup,
        Restore
    }
}
