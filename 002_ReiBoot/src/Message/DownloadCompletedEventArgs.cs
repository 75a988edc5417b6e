/*
 * Carries the outcome of a download to event handlers: a success flag, plus an integer error code
 * for failures.
 */
using System;
using ReiBoot.Enum;

namespace ReiBoot.Message
{
    /// <summary>
    /// 下载完成返回的参数
    /// </summary>
    public class DownloadCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// true下载成功，false下载失败
        /// </summary>
        public bool IsSuccess { get; set; }

        public int ErrorCode { get; set; }
    }
}
