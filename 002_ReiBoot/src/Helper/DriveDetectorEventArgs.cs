/*
 * Event data for drive detection: Cancel and HookQueryRemove start false and Drive starts as an
 * empty string.
 */
using System;
using System.Management;
using System.Windows.Forms;

namespace ReiBoot.Helper
{ 
    public class DriveDetectorEventArgs : EventArgs
    {
        public bool Cancel;
        public string Drive;
        public bool HookQueryRemove;
        public DriveDetectorEventArgs() 
        {
            Cancel = false;
            Drive = string.Empty;
            HookQueryRemove = false;
        }
    }
}
