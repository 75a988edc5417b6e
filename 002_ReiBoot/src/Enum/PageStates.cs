namespace ReiBoot.Enum
{
    /// <summary>
    /// Why a repair failed; the result pages pick their tips and buttons by it.
    /// </summary>
    public enum RepairFailType
    {
        StandarUnknow = 0,
        Standar1002,
        Standar4013,
        Standar68,
        Deep4013,
        DeepUnknow,
        ServiceSignedClose,
        VersionBelow
    }

    public enum AdornerDecoratorType
    {
        None = 0,
        MainFunc,
        MoreFunc
    }

    public enum iOSProblemType
    {
        CommoniOSIssues = 0,
        DeviceBug,
        ScreenStuck,
        iPadAppleTVIssues,
        iPhoneError,
        iTunesError
    }

    /// <summary>
    /// The part of the connect page that is shown.
    /// </summary>
    public enum ConnectDevicePage
    {
        RecoveryGuide = 0,
        DFUGuide,
        MacDFUGuide,
        CheckFirmware
    }

    /// <summary>
    /// The firmware lookup's state; the older pages spell the same states with a prefix.
    /// </summary>
    public enum CheckFirmwareState
    {
        Checking = 0,
        CheckFirmwareState_Start = Checking,
        CheckSuccessed,
        CheckFirmwareState_Succeed = CheckSuccessed,
        CheckFailed,
        CheckFirmwareState_Failed = CheckFailed
    }

    public enum CheckDowngradeFirmwareState
    {
        Checking = 0,
        CheckSuccessedNoFirmware,
        CheckSuccessedNeedDownload,
        CheckSuccessedReadyFirmware,
        CheckFailed
    }

    public enum RepairingTip
    {
        Repairing_Not_Tip = 0,
        Repairing_Connect_Device,
        Repairing_DFU_WakeUP
    }

    /// <summary>
    /// The steps of a repair, in order.
    /// </summary>
    public enum RepairStep
    {
        CheckFirmwareFile = 0,
        ExtractorFirmware,
        BrushDevice
    }

    public enum RepairPage
    {
        Repairing = 0,
        GuideRecovery,
        GuideRecoveryNoButton,
        GuideDFU
    }

    public enum PushButtonResetState
    {
        Reseting = 0,
        ResetSuccess,
        ResetFail
    }

    public enum EnterDFUState
    {
        Ready = 0,
        Success
    }

    public enum BackupAndRestoreState
    {
        BackupAndRestoreIng = 0,
        BackupSuccess,
        RestoreSuccess,
        BackupAndRestoreFail
    }

    public enum BackuFileListState
    {
        Nodata = 0,
        Havedata
    }

    /// <summary>
    /// How a row of the device state dialog offers its action.
    /// </summary>
    public enum ShowType
    {
        Text = 0,
        Button,
        MacText,
        MacButton
    }

    /// <summary>
    /// A plan's billing cycle; the numbers are the goods service's cycle_type values.
    /// </summary>
    public enum CycleType
    {
        OneMonth = 1,
        OneYear = 2
    }

    /// <summary>
    /// The badge a function card carries (the config's "Recommend" value).
    /// </summary>
    public enum RecommendFlag
    {
        None = 0,
        isNew = 1,
        isBeta = 2,
        isHot = 3
    }
}
