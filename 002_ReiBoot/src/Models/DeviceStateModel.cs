using ReiBoot.Enum;

namespace ReiBoot.Models
{
    /// <summary>
    /// Plain data with no change notification, so the view does not update when these properties
    /// are set.
    /// </summary>
    public class DeviceStateModel
    {
        public long id { get; set; }

        /// <summary>
        /// 唯一ID
        /// </summary>
        public string ECID { get;set; }

        /// <summary>
        /// 检测时间
        /// </summary>
        public string DetectionTime { get; set; }

        /// <summary>
        /// Both strings are set separately; nothing here keeps FormatDetectionTime in step with
        /// DetectionTime.
        /// </summary>
        public string FormatDetectionTime { get; set; }

        /// <summary>
        /// device名称，当前显示的名称
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// 图片用的名称
        /// </summary>
        public string DeviceNameModel { get; set; }

        public bool IsMacDevice { get; set; }

        /// <summary>
        /// 是什么机型，例如iPhone 7
        /// </summary>
        public string DeviceType { get; set; }

        /// <summary>
        /// 设备状态
        /// </summary>
        public string DeviceState { get; set; }
        public ShowType DeviceShowType { get; set; }
    }
}
