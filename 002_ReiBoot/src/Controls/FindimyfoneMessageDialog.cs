/*
 * Message dialog with one button, labeled by the localized "find_my_iphoneipad_is_disabled"
 * string, that closes the dialog with a Cancel result.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using TS.UI.Controls;

namespace ReiBoot.Controls
{
    public class FindimyfoneMessageDialog : CustomMessageDialog
    {
        protected override IEnumerable<Button> GetButtons()
        {
            var okBtnTxt = AppService.Component.Components.LanSer.GetString("find_my_iphoneipad_is_disabled");

            yield return CreateCloseDialogButton(okBtnTxt, true, false, TS.UI.Controls.MessageBoxResult.Cancel);
        }
    }
}
