using System;

namespace ReiBoot.Message
{
    /// <summary>
    /// 设备修复进度事件参数
    /// </summary>
    public class RepairProgressEventArgs : EventArgs
    {
        /// <summary>
        /// 进度
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// 修复逻辑的实例
        /// </summary>
        public object Sender { get; set; }
        /// <summary>
        /// The raw step number from the restore tool; steps 12 and 13 never arrive here.
        /// </summary>
        public int Step { get; set; }
    }
}
