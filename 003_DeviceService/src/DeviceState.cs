/// <summary>
/// A device's connection mode, shared by the device service and the program. The callers spell
/// one meaning in several ways; those spellings are aliases of one value. The order
/// Disconnected, Normal, DFU, Recovery is the one the program counts on.
/// </summary>
public enum DeviceState
{
    Disconnected = 0,
    None = Disconnected,
    NoDevice = Disconnected,
    Unknown = Disconnected,
    Unknow = Disconnected,
    Unkonw = Disconnected,
    STATE_UNKNOWN = Disconnected,
    ENUM_DEVICE_STATE_NONE = Disconnected,

    Normal = 1,
    Normal_iOS = Normal,
    iOSMode = Normal,
    ENUM_DEVICE_STATE_NORMAL = Normal,
    DeviceMode = Normal,

    DFU = 2,
    DFUMode = DFU,
    DfuMode = DFU,
    Dfu = DFU,
    ENUM_DEVICE_STATE_DFU = DFU,

    Recovery = 3,
    RecoveryMode = Recovery,
    Recory = Recovery,
    RECOVERY = Recovery,
    STATE_RECOVERY = Recovery,
    ENUM_DEVICE_STATE_RECOVERY = Recovery,

    Repairing = 4,
    RecoveryOrDFU = 5,
    DetectFailed = 6,
    InaccessibleMode = 7,
    PurpleRecovery = 9
}
