/*
 * Holds the details of one repair attempt and formats them as a compact record of device type,
 * pre-repair state, repair mode and result.
 */
using ReiBoot.Enum;

namespace ReiBoot.Helper
{
    public class GARepairData
    {
        public string iOSDeviceType { get; set; }
        public bool IsDeepRepair { get; set; }
        public DeviceState BeforeRepairState { get; set; } = DeviceState.Unknown;
        public bool RepairSuccess { get; set; }

        public override string ToString()
        {
            string strBeforeState = "Normal";
            // Every branch overwrites the initial value. States other than the three listed become
            // "Other" plus the enum name, so the default Unknown gives "OtherUnknown".
            switch (BeforeRepairState)
            {
                case DeviceState.Normal:
                    strBeforeState = "Normal";
                    break;
                case DeviceState.DFU:
                    strBeforeState = "DFU";
                    break;
                case DeviceState.RECOVERY:
                    strBeforeState = "Rec";
                    break;
                default:
                    strBeforeState = $"Other{BeforeRepairState}";
                    break;
            }

            string beginType = IsDeepRepair ? "Adv" : "Sta";

            string repairResult = RepairSuccess ? "1" : "0";

            // Example: device type "iPhone10", state DFU, deep repair and success give
            // "iPhone10_DFU/Adv/1;".
            return iOSDeviceType + "_" + strBeforeState + "/" + beginType + "/" + repairResult + ";";
        }
    }
}
