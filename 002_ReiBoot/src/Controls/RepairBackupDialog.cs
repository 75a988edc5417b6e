using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using AppService.Component;
using AppService.VVM;
using TS.UI.Controls;

namespace ReiBoot.Controls
{
    /// <summary>
    /// The erase warning before a repair, with a backup offer. MessageBoxres keeps the button
    /// pressed: Yes for the backup button (the built-in backup page is opened), OK for the repair
    /// button, None when the window was closed without a choice.
    /// </summary>
    public class RepairBackupDialog : EmptyMessageDialog
    {
        public static System.Windows.MessageBoxResult MessageBoxres { get; private set; } = System.Windows.MessageBoxResult.None;

        protected override IEnumerable<Button> GetButtons()
        {
            var strBtn = Components.LanSer.GetString("R_parer");
            var strBackBtn = Components.LanSer.GetString("backup_data");
            yield return base.CreateCloseDialogButton(strBtn, false, false, TS.UI.Controls.MessageBoxResult.OK);
            yield return base.CreateCloseDialogButton(strBackBtn, true, false, TS.UI.Controls.MessageBoxResult.Yes);
        }

        public static void ShowMessage(string text, string title, Window owner)
        {
            MessageBoxres = System.Windows.MessageBoxResult.None;
            TS.UI.Controls.MessageBoxResult result = ShowMessage<RepairBackupDialog>(text, title, MessageBoxImage.Question, owner);
            switch (result)
            {
                case TS.UI.Controls.MessageBoxResult.OK:
                    MessageBoxres = System.Windows.MessageBoxResult.OK;
                    break;
                case TS.UI.Controls.MessageBoxResult.Yes:
                    MessageBoxres = System.Windows.MessageBoxResult.Yes;
                    NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml");
                    break;
            }
        }
    }
}
