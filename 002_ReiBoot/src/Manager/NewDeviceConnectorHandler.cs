using System;

namespace ReiBoot.Manager
{
    /// <summary>
    /// 发现新设备事件委托信息
    /// </summary>
    public delegate void NewDeviceEventHandler(object sender, EventArgs e);
}
