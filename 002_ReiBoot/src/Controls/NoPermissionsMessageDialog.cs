/*
 * Message dialog with a single button, labeled by the localized "OK" string, that closes the
 * dialog with an OK result.
 */
using TS.UI.Controls;

using System.Collections.Generic;
using System.Text;

namespace ReiBoot.Controls
{
    public class NoPermissionsMessageDialog : CustomMessageDialog
    {
        protected override IEnumerable<System.Windows.Controls.Button> GetButtons()
        {
           string okBtntxt= AppService.Component.Components.LanSer.GetString("OK");

           yield return CreateCloseDialogButton(okBtntxt, true, false, TS.UI.Controls.MessageBoxResult.OK);
        }
    }
}
