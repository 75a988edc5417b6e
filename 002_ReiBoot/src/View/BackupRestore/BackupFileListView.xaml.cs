/*
 * Code-behind of the backup file list page; it only loads its markup.
 */
using AppService.VVM;

namespace ReiBoot.View.BackupRestore
{
    public partial class BackupFileListView : BaseView
    {
        public BackupFileListView()
        {
            InitializeComponent();
        }
    }
}
