using AppService.VVM;
using ReiBoot.Enum;
using ReiBoot.Manager;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.ProblemGuide
{
    /// <summary>
    /// Guide for putting a device into DFU mode: the steps are picked by the device type.
    /// </summary>
    class EnterDFUGuideVM : ViewModelBase
    {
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

        public RelayCommand WatchVideoCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    TSCommon.Tool.PlayDFUVideo();
                });
            }
        }

        /// <summary>
        /// Starts on the connected device's type; a device the DFU guides do not cover, or no
        /// device, starts on iPhone.
        /// </summary>
        public override void OnActivate()
        {
            AppleDevice device = AppleDevice.iPhone;
            if (DeviceManager.CheckHasDeviceConnected())
            {
                device = ParamesMgr.String2AppleDeviceType(DeviceManager.Instance.CurrentDevice.ProductVersion);
            }
            if (!(device == AppleDevice.iPhone || device == AppleDevice.iPad || device == AppleDevice.iPod || device == AppleDevice.AppleTV))
            {
                device = AppleDevice.iPhone;
            }
            SelectedAppleDevice = device;
            base.OnActivate();
        }
    }
}
