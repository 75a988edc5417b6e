/*
 * Event payload that reports whether a driver package install succeeded, with an integer error
 * code when it did not.
 */
using System;

namespace ReiBoot.Message
{
    /// <summary>
    /// 安装驱动包完成后返回的参数
    /// </summary>
    public class InstallCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// true安装成功，false安装失败
        /// </summary>
        public bool IsSuccess { get; set; }

        public int ErrorCode { get; set; }
    }
}
