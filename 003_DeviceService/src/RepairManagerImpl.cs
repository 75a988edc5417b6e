/*
 * Frees a natively allocated repair callback when the object is disposed. The manager pointer is
 * left untouched during disposal.
 */
using System;
using reiboot.core.repair;

unsafe public partial class RepairManagerImpl:IDisposable
{
    private TSRepairManager* m_pRepairManager;
    private DeviceRepairCallback* m_pRepairCallback;
    unsafe void FinalDel()
    {
        if (m_pRepairCallback != null)
        {
            Module1.delete(m_pRepairCallback, 24UL);
            // Nulling after the delete makes a second Dispose skip the delete.
            m_pRepairCallback = null;
        }
    }
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            FinalDel();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
