using System;

namespace ReiBoot.Message
{
    /// <summary>
    /// 解压缩文件进度事件参数
    /// </summary>
    public class ExtractorProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 进度值
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// 正在处理的文件名
        /// </summary>
        public string ExtractorFileName { get; set; }
    }
}
