/*
 * Message dialog with two buttons: the base class's CancelButton relabeled with the localized
 * "go_to_backup" text, followed by a "backed_up_continue" button that closes the dialog with OK.
 */
using System.Collections.Generic;

using System.Windows.Controls;
using TS.UI.Controls;

namespace ReiBoot.Controls
{
    public class FailDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var btnCancelTxt = AppService.Component.Components.LanSer.GetString("go_to_backup");
            var btnContinueTxt = AppService.Component.Components.LanSer.GetString("backed_up_continue");

            var btnCancel = CancelButton;
            btnCancel.Content = btnCancelTxt;
            yield return btnCancel;

            yield return CreateCloseDialogButton(btnContinueTxt, true, false, TS.UI.Controls.MessageBoxResult.OK);
        }
    }
}
