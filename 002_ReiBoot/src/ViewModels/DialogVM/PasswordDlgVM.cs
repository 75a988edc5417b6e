/*
 * Backs a dialog that checks a backup password. The constructor subscribes to
 * DeviceModePropertyChanged; once a device is connected, the handler unsubscribes and closes the
 * view on the UI thread. DecryptCommand runs the check on a background task and updates the error
 * and button flags. On success it stores the password in BackupRestoreMgr and closes the dialog.
 * Dispose removes the subscription if the handler has not already done so.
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
    class PasswordDlgVM : ViewModelBase,

        IDisposable

    {

        private bool _isDecrySuccess;

        private bool _isPasswordError;

        private string _passwordText = string.Empty;

        private bool _btnIsEnabled = true;



        public PasswordDlgVM()

        {

            DeviceManager.Instance.DeviceModePropertyChanged += Instance_DeviceModePropertyChanged;

        }

        /// <summary>
        /// Removes itself before closing, so the view is closed at most once through this handler.
        /// </summary>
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

        public string PasswordText

        {

            get

            {

                return _passwordText;

            }

            set

            {

                _passwordText = value;

                RaisePropertyChanged("PasswordText");

            }

        }

        public bool IsDecrySuccess

        {

            get

            {

                return _isDecrySuccess;

            }

            set

            {

                _isDecrySuccess = value;

                RaisePropertyChanged("IsDecrySuccess");

            }

        }

        public bool IsPasswordError

        {

            get

            {

                return _isPasswordError;

            }

            set

            {

                _isPasswordError = value;

                RaisePropertyChanged("IsPasswordError");

            }

        }

        public bool BtnIsEnabled

        {

            get

            {

                return _btnIsEnabled;

            }

            set

            {

                _btnIsEnabled = value;

                RaisePropertyChanged("BtnIsEnabled");

            }

        }

        public RelayCommand DecryptCommand

        {

            get

            {

                return new RelayCommand(p =>

                {

                    Task.Run(new Action(() =>

                    {

                        // Flags are reset and the button is disabled for the time the verify call
                        // runs; these properties are set from the thread-pool thread.
                        IsPasswordError = false;

                        BtnIsEnabled = false;

                        // Stays 0 if the call throws, which counts as a failure; only a return of
                        // 1 counts as success.
                        int success = 0;

                        try

                        {

                            // In the Backup function the password is checked against the connected
                            // device by UUID. Otherwise it is checked against BackupRestoreMgr's
                            // BackupFile, with an empty string as the second argument.
                            if (ProductFunctionHelper.CurFunctionType == Enum.ProductFunction.Backup)

                            {

                                success = DeviceManager.Ibk_verify_device_backup_pw(DeviceManager.Instance.CurrentDevice.UUID, this.PasswordText);

                            }

                            else

                            {

                                success = DeviceManager.Ibk_verify_backup_file_password(BackupRestoreMgr.Instance.BackupFile, string.Empty, this.PasswordText);

                            }

                        }

                        catch (Exception ex)

                        {

                            LogHelper.WriteLog(string.Format("DecryptCommand is error: {0}", ex));

                        }

                        BtnIsEnabled = true;

                        // After every check IsPasswordError is the inverse of IsDecrySuccess, and
                        // the button is enabled again.
                        this.IsDecrySuccess = success == 1;

                        IsPasswordError = !this.IsDecrySuccess;

                        if (this.IsDecrySuccess)

                        {

                            //保存到本地

                            BackupRestoreMgr.Instance.Password = PasswordText;

                            // Closed from the background task, right after the password is saved.
                            DialogManager.CloseDialog<Dialog.PasswordDialog>();

                        }

                    }));

                },null);

            }

        }



        public void Dispose()

        {

            DeviceManager.Instance.DeviceModePropertyChanged -= Instance_DeviceModePropertyChanged;

        }

    }

}
