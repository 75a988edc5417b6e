/*
 * Code-behind of the backup or restore progress page; it only loads its markup.
 */
using AppService.VVM;

namespace ReiBoot.View.BackupRestore
{
    public partial class BackuporRestoreProcessView : BaseView
    {
        public BackuporRestoreProcessView()
        {
            InitializeComponent();
        }
    }
}
