/*
 * Event payload sent when a repair run ends, holding a success flag, a text message and an integer
 * error code.
 */
using System;

namespace ReiBoot.Message
{
    /// <summary>
    /// 设备修复完成的事件，带有参数
    /// </summary>
    public class RepairFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// true:指定任务完全执行成功，否则为false,例如降级，指定降级到某个版本执行成功才为true
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null, so handlers can read it without a null
        /// check.
        /// </summary>
        public string Message { get; set; } = string.Empty;
        
        public int ErrorCode { get; set; }
    }
}
