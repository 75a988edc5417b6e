/*
 * Shows a message dialog about freeing storage; when the user acts in the dialog, it opens a help
 * link and reports a tracking event.
 */
using ReiBoot.Controls;
using ReiBoot.ViewModels.DialogVM;
using System;
using System.Windows;
using TS.UI.Controls;

namespace ReiBoot.Helper
{
    /// <summary>
    /// 提示帮助类
    /// </summary>
    internal class PublicTipsHelper
    {

        #region 显示免费存储空间
        /// <summary>
        /// 显示免费存储空间
        /// </summary>
        /// <param name="msg"></param>
        internal static void ShowFreeSpace(string msg)
        {
            CustomMessageDlgVM dlgVM = new CustomMessageDlgVM();

            dlgVM.ResourceKey = "dt_how_free_space";
            // The handler is subscribed before ShowMessage, so it is in place whenever the dialog
            // raises UserEvent. Each call builds a new view model, so handlers never pile up
            // across calls.
            dlgVM.UserEvent += (object obj, EventArgs args) =>
            {
                TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.HowToFreeMacDiskOrPCStorage, "FreeDiskSpace");
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.ClickQuestion1, Label = "NULL" });
            };

            CustomMessageDialog.ShowMessage<EmptyMessageDialog>(msg, MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk, dlgVM, App.Current.MainWindow);
        }
        #endregion
    }
}
