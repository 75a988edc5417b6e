/*
 * Holds the selections of the quick reset page: the current UI language name and the chosen Apple
 * device type. The language is read from the language service at construction and kept current
 * through LanguageChangedEvent and OnLanguageChanged. The device type is set by
 * SelectDeviceTypeCommand, and is preselected as Mac on activation when the current function is
 * MacResetDevice.
 */
using AppService.VVM;
using System;
using TS.UI.Presentations;
using TSCommon;

namespace ReiBoot.ViewModels.DeviceReset
{
    class QuickResetVM : ViewModelBase
    {
        public string SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                selectedLanguage = value;
                RaisePropertyChanged("SelectedLanguage");
            }
        }

        string selectedLanguage=string.Empty;

        Enum.AppleDevice _SelectedAppleDevice;
        public Enum.AppleDevice SelectedAppleDevice
        {
            get => _SelectedAppleDevice;
            set
            {
                _SelectedAppleDevice = value;
                RaisePropertyChanged("SelectedAppleDevice");
            }
        }

        public QuickResetVM() : base()
        {
            SelectedLanguage = AppService.Component.Components.LanSer.CurrentInfo.Name;
            AppService.Component.Components.LanSer.LanguageChangedEvent -= OnLanguageChanged;
            AppService.Component.Components.LanSer.LanguageChangedEvent += OnLanguageChanged;
        }
        public override void OnActivate()
        {
            // Other functions keep whatever device type was selected before.
            if (AppVM.Instance.CurFunctionType == Enum.ProductFunction.MacResetDevice)
            {
                SelectedAppleDevice = Enum.AppleDevice.Mac;
            }
        }
        public RelayCommand IntroduceCommand
        {
            get
            {
                // Opens the ResetIntroduce link, then reports Click6Introduction.
                return new RelayCommand((p) =>
                {
                    TSCommon.TSCommon.Instance().JumpLink(ProductLinkType.JumpLink,"ResetIntroduce");
                    Helper.GA.GetInstance().SendMessageToGA(new Helper.GAMessageEx() { EnumAction = Helper.GAAction.Click6Introduction, Label = string.Empty });
                }
                );
            }
        }

        public RelayCommand SelectDeviceTypeCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // Parameters that are not an AppleDevice value are ignored, leaving the
                    // selection as it was.
                    if (p is Enum.AppleDevice type)
                    {
                        SelectedAppleDevice = type;
                    }
                }
                );
            }
        }

        protected void OnLanguageChanged(object sender, AppService.Component.LanguageChangedEventArgs args)
        {
            SelectedLanguage = args.NewValue.Name;
        }
    }
}
