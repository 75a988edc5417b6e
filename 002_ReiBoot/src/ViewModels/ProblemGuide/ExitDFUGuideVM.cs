using ReiBoot.Enum;

namespace ReiBoot.ViewModels.ProblemGuide
{
    /// <summary>
    /// Guide for taking a device out of DFU mode; its video link is in the view's code-behind.
    /// </summary>
    class ExitDFUGuideVM : DeviceGuideVM
    {
        public ExitDFUGuideVM()
        {
            _coveredDevices = new[] { AppleDevice.iPhone, AppleDevice.iPad, AppleDevice.iPod };
        }
    }
}
