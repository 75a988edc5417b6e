using System.Linq;
using AppService.VVM;
using ReiBoot.Enum;
using ReiBoot.Manager;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.ProblemGuide
{
    /// <summary>
    /// A mode guide: its steps are picked by the device type, which starts on the connected
    /// device's type; a device the guide does not cover, or no device, starts on iPhone.
    /// </summary>
    class DeviceGuideVM : ViewModelBase
    {
        protected AppleDevice[] _coveredDevices = { AppleDevice.iPhone, AppleDevice.iPad, AppleDevice.iPod, AppleDevice.AppleTV };

        AppleDevice _SelectedAppleDevice = AppleDevice.iPhone;
        public AppleDevice SelectedAppleDevice
        {
            get => _SelectedAppleDevice;
            set
            {
                _SelectedAppleDevice = value;
                RaisePropertyChanged("SelectedAppleDevice");
            }
        }

        public RelayCommand SelectDeviceTypeCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    if (p is AppleDevice type)
                    {
                        SelectedAppleDevice = type;
                    }
                });
            }
        }

        public override void OnActivate()
        {
            AppleDevice device = AppleDevice.iPhone;
            if (DeviceManager.CheckHasDeviceConnected())
            {
                device = ParamesMgr.String2AppleDeviceType(DeviceManager.Instance.CurrentDevice.ProductVersion);
            }
            SelectedAppleDevice = _coveredDevices.Contains(device) ? device : AppleDevice.iPhone;
            base.OnActivate();
        }
    }
}
