/*
 * Backs a dialog that shows DFU or recovery mode guides and closes itself once a device connects.
 * PageType starts at the Mac DFU guide for Mac functions and at the DFU guide otherwise, and two
 * commands switch between the DFU and recovery guides. The constructor subscribes to
 * DeviceManager's mode changes. The handler unsubscribes on the first connected device and closes
 * the view, and Dispose removes the subscription if no device ever connected.
 */
using System;
using ReiBoot.Enum;
using AppService.VVM;
using TS.UI.Presentations;
using System.Windows;
using System.Windows.Controls;
using DeviceMode = ReiBoot.Manager.DeviceMode;
using ReiBoot.Manager;
using AppService.Core;
using TS.UI.Controls;
using TSCommon;

namespace ReiBoot.ViewModels.DialogVM
{
   class UnusualVM:ViewModelBase, IDisposable
    {
        AppleDevice _deviceType;
        public AppleDevice DeviceType {
            get { return _deviceType; }
            // Choosing a device type returns to the first tab, so the tab index is raised before
            // DeviceType.
            set { SelectedTabIndex = 0;
                _deviceType = value;
                RaisePropertyChanged("DeviceType");
            }
        }

         protected ConnectDevicePage _pageType = Helper.ProductFunctionHelper.IsMacFunction ? ConnectDevicePage.MacDFUGuide : ConnectDevicePage.DFUGuide;
        public ConnectDevicePage PageType {
            get { return _pageType; }
            protected set { _pageType = value;
                RaisePropertyChanged("PageType");
            }
        }

        protected int _selectedTabIndex;
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            protected set
            {
                _selectedTabIndex = value;
                RaisePropertyChanged("SelectedTabIndex");
            }
        }

        public RelayCommand ToDFUCommand
        {
            get
            {
                return new RelayCommand((p) => {
                    // Always the plain DFU guide, even when PageType started as MacDFUGuide.
                    PageType = ConnectDevicePage.DFUGuide;
                });
            }
        }

        public RelayCommand ToRecoveryCommand
        {
            get
            {
                return new RelayCommand((p) => {
                    PageType = ConnectDevicePage.RecoveryGuide;
                });
            }
        }



        public UnusualVM()
        {
            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;
        }
        public void Dispose()
        {
            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
        }

        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)
        {
            if (DeviceManager.CheckHasDeviceConnected())
            {
                // Unsubscribing first means later mode events cannot try to close the window
                // again.
                DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;
                // The close goes through Execute.OnUIThread because window calls need the UI
                // thread. A View that is not a ModernWindow is left open.
                AppService.Core.Execute.OnUIThread(() =>
                {
                    if (View != null)
                    {
                        (View as ModernWindow)?.Close();
                    }
                });
            }
        }

        public RelayCommand WatchVideoCommand
        {
            get
            {
                return new RelayCommand((p) => {
                    var typeStr = p as string;
                    // A null or non-string parameter does nothing.
                    if (typeStr==null)
                    {
                        return;
                    }
                    var videoName = string.Empty;
                    // Only Recovery, ignoring case, picks the recovery video. Every other string
                    // opens the DFU video, and the reported label matches the chosen video.
                    if (typeStr.Equals("Recovery", StringComparison.InvariantCultureIgnoreCase))
                    {
                        videoName = "RecoveryVideo";
                        TSCommon.TSCommon.Instance().JumpLink(ProductLinkType.JumpLink, "WatchRecoveryVideo");
                    }else//Video_DFU
                    {
                        videoName = "DFUVideo";
                        TSCommon.TSCommon.Instance().JumpLink(ProductLinkType.JumpLink, "WatchDFUVideo");
                    }
                    Helper.GA.GetInstance().SendMessageToGA(new Helper.GAMessageEx() { EnumAction = Helper.GAAction.FixingGuide, Label = videoName });
                });
            }
        }

    }
}
