/*
 * Backs the page where the user picks backup or restore. Its command stores the choice in
 * ProductFunctionHelper.CurFunctionType, which the progress view model reads on activation, then
 * either moves on or stays: backup needs a registered copy and a device that passes the state
 * check, while restore goes straight to the backup file list. Analytics events are sent for each
 * outcome.
 */
using System;
using AppService.Component;
using AppService.VVM;
using CommonRegister;
using CommonRegister.Helpers;
using CommonRegister.Models;
using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Manager;
using ReiBoot.Models;
using ReiBoot.Selector;
using ReiBoot.ViewModels.DialogVM;
using ReiBoot.Controls;
using RegisterAndLog;
using TS.Common;
using TS.Common.Helper;
using TS.Framework;
using TS.MvvmLight;
using TS.UI;
using TS.UI.Controls;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.BackupRestore
{
    class SelectFunctionVM : ViewModelBase, INavigationBack
    {
        WaittingDialog _waittingDlg;
        /// <summary>
        /// Bound to the user's choice; it starts true and keeps its last value across activations
        /// unless OnActivate sets it.
        /// </summary>
        bool _isBackup = true;
        public bool IsBackup
        {
            get { return _isBackup; }
            set { this._isBackup = value; this.RaisePropertyChanged("IsBackup"); }
        }


        public RelayCommand iOSBackupOrRestoreCommand
        {
            get
            {
                return new RelayCommand(
                    (p) =>
                    {
                        var ga = GAAction.Start;
                        // Set before any check, so a rejected backup attempt still leaves the
                        // function type at Backup.
                        ReiBoot.Helper.ProductFunctionHelper.CurFunctionType = IsBackup
                        ? ProductFunction.Backup
                        : ProductFunction.Restore;

                        if (IsBackup)
                        {
                            // An unregistered copy sends an analytics event and opens the features
                            // dialog instead of continuing.
                            if (!NewRegisterBuyHelper.IsRegisted)
                            {
                                ga = GAAction.UserUnreg_B;
                                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = ga, Label = string.Empty });
                                FeaturesDlgVM fvm = new FeaturesDlgVM();
                                GAHelper.SendFeaturesGA();
                                DialogManager.ShowDialog<FeaturesDialog>(fvm, false);
                                return;
                            }
                            else if (!BackUpRestoreCheckMgr.CheckDeviceState())
                            {
                                ga = GAAction.DevConnErr_B;
                                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = ga, Label = string.Empty });
                                return;
                            }
                            else
                            {
                                // A backup that passes both checks sends three analytics events
                                // before moving to the connect page.
                                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.TapBkup, Label = string.Empty });
                                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.UserReged_B, Label = string.Empty });
                                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.DevReady_B, Label = string.Empty });
                                NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/BackupConnectView.xaml");
                                return;
                            }
                        }
                        // Only restore reaches this point, since every backup branch returns.
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.TapRestore, Label = string.Empty });
                        NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/BackupFileListView.xaml");
                    });
            }
        }

        /// <summary>
        /// Copies a Backup function type into IsBackup, then resets the function type to Backup in
        /// every case; a Restore value therefore leaves IsBackup as it was.
        /// </summary>
        public override void OnActivate()
        {
            if (ProductFunctionHelper.CurFunctionType == ProductFunction.Backup)
            {
                IsBackup = true;
            }
            ReiBoot.Helper.ProductFunctionHelper.CurFunctionType = ReiBoot.Enum.ProductFunction.Backup;
        }

        public override void OnDeactivate()
        {
        }

        #region 接口实现
        /// <summary>
        /// Back navigation is always allowed and always targets the main view.
        /// </summary>
        public bool CanNavigationBack()
        {
            return true;
        }
        public string BackTarget
        {
            get { return "/ReiBoot;component/View/MainView.xaml"; }
        }
        #endregion
    }
}
