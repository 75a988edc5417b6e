/*
 * Defines the button sets used by the app's message dialogs. All classes except
 * SharedYesCancelButtons derive from CustomMessageDialog or EmptyMessageDialog and override
 * GetButtons to yield their buttons in the order the base dialog receives them. Most pair a
 * localized button with the inherited CancelButton. That localized button is made by
 * CreateCloseDialogButton, its text is looked up through Components.LanSer, and in two-button
 * dialogs it is tagged with MessageBoxResult.Yes. Single-button dialogs pass no result. Each
 * GetButtons is an iterator, so nothing runs until the sequence is enumerated, and every
 * enumeration reads the strings again and builds a new close button.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using AppService.Component;
using ReiBoot.Enum;
using TS.UI.Controls;

namespace ReiBoot.Controls
{
    public class SharedYesCancelButtons
    {
        /// <summary>
        /// Created once, when the type is first used, and kept for the life of the type, so every
        /// call below hands out buttons owned by this one instance rather than new ones.
        /// </summary>
        private static CustomMessageDialog _dlg = new CustomMessageDialog();
        /// <summary>
        /// Yields the shared dialog's Yes button and then its Cancel button, and repeated calls
        /// yield the same two instances.
        /// </summary>
        public static IEnumerable<Button> YesAandCancelButtons()
        {
            yield return _dlg.YesButton;
            yield return _dlg.CancelButton;
        }
    }

    public class CancelYesDialog : CustomMessageDialog 
    {
        /// <summary>
        /// Yes comes before Cancel here, while YesCancelDialog below yields the same two buttons in
        /// the reverse order.
        /// </summary>
        protected override IEnumerable<Button> GetButtons()
        {
            yield return YesButton;
            yield return CancelButton;
        }
    }

    public class YesCancelDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            yield return CancelButton;
            yield return YesButton;
        }
    }

    public class StopCancelDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn = Components.LanSer.GetString("btn_stop");
            // The stop button is built by the base class from the localized text and tagged with
            // MessageBoxResult.Yes, and the stock CancelButton follows it.
            yield return base.CreateCloseDialogButton(strBtn, true, false, MessageBoxResult.Yes);
            yield return CancelButton;
        }
    }

    public class CloseCancelDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn = Components.LanSer.GetString("Close");
            yield return base.CreateCloseDialogButton(strBtn, true, false, MessageBoxResult.Yes);
            yield return CancelButton;
        }
    }

    public class YesOKDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            // Relabels the inherited CancelButton itself when the sequence is enumerated, so the
            // new text stays on that button instance.
            var btnCancel = CancelButton;
            btnCancel.Content = Components.LanSer.GetString("continue");
            yield return btnCancel;

            var strBtn = Components.LanSer.GetString("OK");
            // The OK button comes second and is the one tagged with MessageBoxResult.Yes.
            yield return base.CreateCloseDialogButton(strBtn, true, false, MessageBoxResult.Yes);
        }
    }

    public class ResetCancelDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn = Components.LanSer.GetString("Btn_Reset");
            yield return base.CreateCloseDialogButton(strBtn, true, false, MessageBoxResult.Yes);
            yield return CancelButton;
        }
    }

    public class RepairCancelDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn = Components.LanSer.GetString("R_parer");
            yield return base.CreateCloseDialogButton(strBtn, true, false, MessageBoxResult.Yes);
            yield return CancelButton;
        }
    }

    /// <summary>
    /// Derives from EmptyMessageDialog but overrides GetButtons without calling the base, so
    /// EmptyMessageDialog's OK button is not part of this set.
    /// </summary>
    public class DeepRepairBackupDialog : EmptyMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn1 = Components.LanSer.GetString("R_parer");
            var strbtn = Components.LanSer.GetString("data_backup");
            // Cancel is yielded first, then the data-backup button tagged with
            // MessageBoxResult.Yes.
            yield return CancelButton;
            yield return base.CreateCloseDialogButton(strbtn, true, false, MessageBoxResult.Yes);
        }
    }

    public class RepairYesDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn = Components.LanSer.GetString("btn_yes");
            yield return base.CreateCloseDialogButton(strBtn, true, false, MessageBoxResult.Yes);
            yield return CancelButton;
        }
    }

    public class DowngradeCancelDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn = Components.LanSer.GetString("Continue");
            yield return base.CreateCloseDialogButton(strBtn, true, false, MessageBoxResult.Yes);
            yield return CancelButton;
        } 
    }

    public class RestoreCancelDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn = Components.LanSer.GetString("continue_1");
            yield return base.CreateCloseDialogButton(strBtn, true, false, MessageBoxResult.Yes);
            yield return CancelButton;
        }
    }

    public class ConfirmUpdateDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn1 = Components.LanSer.GetString("go_to_backup");
            var strBtn2 = Components.LanSer.GetString("backed_up_continue");

            // The inherited CancelButton is relabelled with the go-to-backup text and put first,
            // and the confirm-and-continue button after it carries MessageBoxResult.Yes.
            var cancelBtn = CancelButton;
            cancelBtn.Content = strBtn1;
            yield return cancelBtn;
            yield return base.CreateCloseDialogButton(strBtn2, true, false, MessageBoxResult.Yes);
        }
    }

    public class BackCancelDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn1 = Components.LanSer.GetString("Back");
            yield return base.CreateCloseDialogButton(strBtn1, true, false, MessageBoxResult.Yes);
            yield return CancelButton;
        }
    }

    public class ShareCancelDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn1 = Components.LanSer.GetString("Share");
            yield return base.CreateCloseDialogButton(strBtn1, true, false, MessageBoxResult.Yes);
            yield return CancelButton;
        }
    }

    public class SendCancelDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn1 = Components.LanSer.GetString("btn_send");
            yield return base.CreateCloseDialogButton(strBtn1, true, false, MessageBoxResult.Yes);
            yield return CancelButton;
        }
    }

    public class ConfirmMessageDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn1 = Components.LanSer.GetString("btn_yes");
            // Single-button dialog: the close button uses the overload without a MessageBoxResult
            // argument.
            yield return base.CreateCloseDialogButton(strBtn1, true, false);
        }
    }

    public class OkMessageDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn1 = Components.LanSer.GetString("OK");
            yield return base.CreateCloseDialogButton(strBtn1, true, false);
        }
    }

    public class StartRepairMessageDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn1 = Components.LanSer.GetString("Start_Repair");
            yield return base.CreateCloseDialogButton(strBtn1, true, false);
        }
    }

    public class CustomMessageDialog2 : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn1 = Components.LanSer.GetString("OK");
            yield return base.CreateCloseDialogButton(strBtn1, true, false);
        }
    }

    /// <summary>
    /// Yields only a localized OK button; the subclasses of this class in this document replace the
    /// set entirely instead of extending it.
    /// </summary>
    public class EmptyMessageDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn1 = Components.LanSer.GetString("OK");
            yield return base.CreateCloseDialogButton(strBtn1, true, false);
        }
    }

    public class DowngradeMessageDialog : EmptyMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn1 = Components.LanSer.GetString("Continue");
            // Unlike the two-button dialogs above, this Continue button is made without
            // MessageBoxResult.Yes, and Cancel follows it.
            yield return base.CreateCloseDialogButton(strBtn1, true, false);
            yield return CancelButton;
        }
    }

    public class DowngradeBackupDialog : EmptyMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var strBackBtn = Components.LanSer.GetString("backup_data");
            var strBtn = Components.LanSer.GetString("start_downgrade");
            // The inherited CancelButton is relabelled with the start-downgrade text and yielded
            // first; the backup button after it is the one tagged with MessageBoxResult.Yes.
            var cancelBtn = CancelButton;
            cancelBtn.Content = strBtn;
            yield return cancelBtn;
            yield return base.CreateCloseDialogButton(strBackBtn, true, false, MessageBoxResult.Yes);
        }
    }
}
