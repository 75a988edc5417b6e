/*
 * Fills this object's device fields from the native device manager for one device handle, reading
 * text and numeric values by key, and turns the manager's mode text into a DeviceState through
 * ToDeviceState.
 */
using System;
using reiboot.core.device;

unsafe public partial class DeviceInfoManagerImpl
{
    /// <summary>
    /// Reads the device's information from the native manager for the given handle.
    /// </summary>
    private void InitDeviceInfo(TSDeviceManager* pDeviceMgr, void* handle)
    {
        m_ecid = pDeviceMgr->GetValue(handle, "ECID");
        m_deviceName = pDeviceMgr->GetValue(handle, "DeviceName");
        m_productType = pDeviceMgr->GetValue(handle, "ProductType");
        m_OSVersion = pDeviceMgr->GetValue(handle, "OSVersion");
        m_BuildVersion = pDeviceMgr->GetValue(handle, "BuildVersion");
        m_uuid = pDeviceMgr->GetValue(handle, "UDID");
        m_totalDataCapacity = pDeviceMgr->GetNumber(handle, "TotalDataCapacity");
        m_totalSystemCapacity = pDeviceMgr->GetNumber(handle, "TotalSystemCapacity");
        m_totalDataAvailable = pDeviceMgr->GetNumber(handle, "TotalDataAvailable");
        m_state = ToDeviceState(pDeviceMgr->GetMode(handle));
    }

    public static DeviceState ToDeviceState(string mode)
    {
        DeviceState state;
        // Matching ignores case and aliases share a value, so "dfu" and "DFUMODE" both give DFU
        // (2); null, or text naming no member, falls through to ENUM_DEVICE_STATE_NONE, which
        // equals Disconnected (0).
        if (Enum.TryParse(mode, true, out state))
        {
            return state;
        }
        return DeviceState.ENUM_DEVICE_STATE_NONE;
    }
}
