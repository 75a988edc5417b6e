/*
 * Holds a fixed set of device details (ECID, name, product type, OS and build versions, UUID,
 * state and three capacity figures) behind read-only properties. The constructor first gives every
 * field an empty, zero or NONE default. Only then, if a device manager pointer was passed, does it
 * call InitDeviceInfo with that pointer and the handle, which may replace those defaults. The
 * native pointer is kept after construction and is dropped by ClearDeviceManagerPointer or
 * Dispose(true).
 */
using System;
using reiboot.core.device;

unsafe public partial class DeviceInfoManagerImpl : IDisposable
{
    public DeviceInfoManagerImpl(TSDeviceManager* pDeviceMgr, void* handle)
    {
        this.m_pDeviceMgr = pDeviceMgr;
        m_ecid = string.Empty;
        m_deviceName = string.Empty;
        m_productType = string.Empty;
        m_OSVersion = string.Empty;
        m_BuildVersion = string.Empty;
        m_state = DeviceState.ENUM_DEVICE_STATE_NONE;
        m_uuid = string.Empty;
        m_totalDataCapacity = 0;
        m_totalSystemCapacity = 0;
        m_totalDataAvailable = 0;
        // With a null manager the initialization call is skipped, so every getter returns an empty
        // string, zero or ENUM_DEVICE_STATE_NONE.
        if (this.m_pDeviceMgr != null)
        {
            InitDeviceInfo(this.m_pDeviceMgr, handle);
        }
    }
    /// <summary>
    /// Setting this to null, as ClearDeviceManagerPointer and Dispose(true) do, only drops the
    /// reference and does not release the native object.
    /// </summary>
    private TSDeviceManager* m_pDeviceMgr;

    private string m_ecid;
    private string m_deviceName;
    private string m_productType;
    private string m_OSVersion;
    private string m_BuildVersion;
    private DeviceState m_state;
    private string m_uuid;
    private Int64 m_totalDataCapacity;
    private Int64 m_totalSystemCapacity;
    private Int64 m_totalDataAvailable;

    private void ClearDeviceManagerPointer()
    {
        m_pDeviceMgr = null;
    }

    public string Ecid
    {
        get
        {
            return m_ecid;
        }
    }
    public string DeviceName
    {
        get
        {
            return m_deviceName;
        }
    }
    public string ProductType
    {
        get
        {
            return m_productType;
        }
    }
    public string OSVersion
    {
        get
        {
            return m_OSVersion;
        }
    }
    public string BuildVersion
    {
        get
        {
            return m_BuildVersion;
        }
    }
    /// <summary>
    /// Exposes m_state under a different name; it stays ENUM_DEVICE_STATE_NONE unless
    /// initialization sets it.
    /// </summary>
    public DeviceState ConnectionMode
    {
        get
        {
            return m_state;
        }
    }
    public string Uuid
    {
        get
        {
            return m_uuid;
        }
    }
    public Int64 TotalDataCapacity
    {
        get
        {
            return m_totalDataCapacity;
        }
    }
    public Int64 TotalSystemCapacity
    {
        get
        {
            return m_totalSystemCapacity;
        }
    }
    public Int64 TotalDataAvailable
    {
        get
        {
            return m_totalDataAvailable;
        }
    }
    /// <summary>
    /// Only the disposing path clears the pointer, and a call with false does nothing. Repeated
    /// calls are harmless because each one just assigns null again.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            m_pDeviceMgr = null;
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
