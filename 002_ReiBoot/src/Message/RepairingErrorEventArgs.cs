/*
 * Event payload holding a single repair error code, fixed at construction because its setter is
 * private.
 */
using System;

namespace ReiBoot.Message
{
    public class RepairingErrorEventArgs : EventArgs
    {
        public RepairingErrorEventArgs(int code)
        {
            ErrorCode = code;
        }

        /// <summary>
        /// 修复错误码
        /// </summary>
        public int ErrorCode { get; private set; }
    }
}
