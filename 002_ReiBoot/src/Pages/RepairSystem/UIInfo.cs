/*
 * Holds two settable strings recording the previous and current UI.
 */
using DeviceService;
using ReiBoot.Manager;

namespace ReiBoot.Pages.RepairSystem
{
    public class UIInfo
    {
        public string LastUI { get; set; }
        public string CurrentUI { get; set; }
    }
}
