/*
 * Backs a dialog that enables a backup password on the connected device. SetPasswordCommand runs
 * on a background task and moves SetState from "Wait" to "Start" to "Finish". It stores the
 * outcome in IsSetSuceess and in BackupRestoreMgr.Password, then closes the dialog on the UI
 * thread. The device-mode handler closes the view once a device is connected, and Dispose
 * unsubscribes it.
 */
using AppService.Component;

using AppService.Core;

using AppService.VVM;

using ReiBoot.Enum;

using ReiBoot.Helper;

using ReiBoot.Manager;

using System;




using System.Threading.Tasks;

using System.Windows;

using System.Windows.Controls;


using TS.UI.Controls;

using TS.UI.Presentations;



namespace ReiBoot.ViewModels.DialogVM

{
    class SetPasswordDlgVM : ViewModelBase,

        IDisposable

    {

        /// <summary>
        /// Moves from "Wait" through "Start" to "Finish" during one run of the command.
        /// </summary>
        private string _setState = "Wait";

        public bool IsSetSuceess = false;

        public SetPasswordDlgVM()

        {

            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;

        }

        private void Instance_DeviceModePropertyChanged(object sender, DeviceModeEventArg e)

        {

            if (DeviceManager.CheckHasDeviceConnected())

            {

                DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;

                Execute.OnUIThread(() =>

                {

                    if (View != null)

                    {

                        (View as ModernWindow)?.Close();

                    }

                });

            }

        }

        public string SetState

        {

            get

            {

                return _setState;

            }

            set

            {

                _setState = value;

                RaisePropertyChanged("SetState");

            }

        }

        public RelayCommand SetPasswordCommand

        {

            get

            {

                return new RelayCommand((p) =>

                {

                    Task.Run(() =>

                    {

                        SetState = "Start";

                        // Enables the fixed password "1". With no current device the UUID passed
                        // is null. Only a return of 1 counts as success.
                        IsSetSuceess = DeviceManager.Ibk_enable_backup_pw(DeviceManager.Instance.CurrentDevice?.UUID, "1") == 1;

                        // Password becomes "1" on success and an empty string otherwise.
                        BackupRestoreMgr.Instance.Password = IsSetSuceess ? BackupRestoreMgr.Instance.Password = "1" : string.Empty;



                        SetState = "Finish";

                        // The dialog is closed whether or not enabling succeeded; callers read
                        // IsSetSuceess for the result.
                        Execute.OnUIThread(() =>

                        {

                            DialogManager.CloseDialog<Dialog.SetPasswordDialog>();

                        });

                    });

                }, null);

            }

        }



        public void Dispose()

        {

            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;

        }

    }

}
