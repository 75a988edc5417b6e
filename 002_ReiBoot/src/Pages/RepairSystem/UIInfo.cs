using DeviceService;
using ReiBoot.Helper.AppleServices;
using ReiBoot.Manager;
using ReiBoot.ViewModel.RepairSystem;

namespace ReiBoot.Pages.RepairSystem
{
    /// <summary>
    /// Holds a pair of page identifiers: the current one and the one before it.
    /// </summary>
    public class UIInfo
    {
        public string LastUI { get; set; }
        public string CurrentUI { get; set; }
    }
}
