/*
 * Message dialog with a single button, labeled by the localized "continue" string, that closes the
 * dialog with an OK result.
 */
using TS.UI.Controls;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ReiBoot.Controls
{
    public class DefaultPasswordDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var btnContinue = AppService.Component.Components.LanSer.GetString("continue");

            yield return CreateCloseDialogButton(btnContinue, true, false, TS.UI.Controls.MessageBoxResult.OK);
        }
    }
}
