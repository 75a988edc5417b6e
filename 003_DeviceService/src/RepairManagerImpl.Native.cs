using System;
using System.Runtime.InteropServices;
using reiboot.core.repair;

unsafe public partial class RepairManagerImpl
{
    public RepairManagerImpl()
    {
        m_pRepairManager = TSRepairManager.Create();
        m_pRepairCallback = (DeviceRepairCallback*)Marshal.AllocHGlobal(sizeof(DeviceRepairCallback));
    }

    /// <summary>
    /// The device's restore log code; 0 when its last restore left no error.
    /// </summary>
    public int ReadRestoreLogCode(string ecid, bool isFinished)
    {
        return m_pRepairManager->ReadRestoreLogCode(ecid, isFinished);
    }

    /// <summary>
    /// The space the device's last restore found missing; 0 when none.
    /// </summary>
    public int ReadNeedSpace(string ecid)
    {
        return m_pRepairManager->ReadNeedSpace(ecid);
    }
}
