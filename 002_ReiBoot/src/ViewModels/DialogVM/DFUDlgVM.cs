/*
 * Tracks whether the device has entered DFU mode while a DFU guide dialog is open. The constructor
 * takes the device type from the current parameters and subscribes to DeviceManager's mode-change
 * event. Each event sets State to Success for DFU and to Ready for any other state. Dispose must
 * be called to detach the handler; otherwise the singleton's event keeps referencing this instance
 * and keeps updating it.
 */
using AppService.VVM;
using ReiBoot.Enum;
using ReiBoot.Manager;
using System;
using TS.UI.Presentations;
using TSCommon;
using ReiBoot.Helper;

namespace ReiBoot.ViewModels.DialogVM
{
    internal class DFUDlgVM : ViewModelBase, IDisposable
    {
        private AppleDevice _deviceType;
        public AppleDevice DeviceType
        {
            get { return _deviceType; }
            set
            {
                _deviceType = value;
                RaisePropertyChanged("DeviceType");
            }
        }

        private EnterDFUState _state;
        public EnterDFUState State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }

        public RelayCommand WatchVideoCommand
        {
            get
            {
                // Sends the Guide4013 GA event and opens the tutorial link keyed "WatchDFUVideo".
                return new RelayCommand((p) =>
                 {
                     GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.Guide4013, Label = string.Empty });
                     TSLinkManager.Instance().JumpLink(ProductLinkType.Tutorial, "WatchDFUVideo");
                 });
            }
        }

        public DFUDlgVM()
        {
            DeviceType = ParamesMgr.String2AppleDeviceType(ParamesMgr.CurParames.DeviceType);
            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
        }

        public void Dispose()
        {
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
        }

        private void Instance_DeviceModePropertyChanged(object sender, Manager.DeviceModeEventArg e)
        {
            var state = e.State;
            if (state == DeviceState.ENUM_DEVICE_STATE_DFU)
            {
                State = EnterDFUState.Success;
            }
            else State = EnterDFUState.Ready;
        }
    }
}
