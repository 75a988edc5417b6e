using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ReiBoot.Helper.DF;

namespace ReiBoot.Helper
{
    /// <summary>
    /// Tells when a drive is removed, from the device-change messages a hidden form receives.
    /// </summary>
    public class DriveDetector
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_VOLUME = 0x0002;

        private readonly DetectorForm _form;

        public event DriveDetectorEventHandler DeviceRemoved;

        public DriveDetector()
        {
            _form = new DetectorForm(this);
            _form.Show();
        }

        /// <summary>
        /// DEV_BROADCAST_VOLUME: size, device type, reserved, then the mask of the drive letters.
        /// </summary>
        public void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == WM_DEVICECHANGE && m.WParam.ToInt64() == DBT_DEVICEREMOVECOMPLETE
                && m.LParam != IntPtr.Zero && Marshal.ReadInt32(m.LParam, 4) == DBT_DEVTYP_VOLUME)
            {
                int unitMask = Marshal.ReadInt32(m.LParam, 12);
                for (int i = 0; i < 26; i++)
                {
                    if ((unitMask & (1 << i)) != 0)
                    {
                        DeviceRemoved?.Invoke(this, new DriveDetectorEventArgs { Drive = (char)('A' + i) + ":\\" });
                    }
                }
            }
        }
    }
}
