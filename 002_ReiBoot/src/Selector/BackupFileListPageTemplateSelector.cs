/*
 * Picks the data template for the backup file list by mapping a list-state value to a resource key
 * and looking that key up from the container's resources, so the page shows one layout when there
 * are no backups and another when there are some.
 */
using System.Windows;
using System.Windows.Controls;
using ReiBoot.Controls;
using ReiBoot.Enum;

namespace ReiBoot.Selector
{
    class BackupFileListPageTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item or any item that is not a list state yields no template.
            if (item is BackuFileListState == false)
                return null;

            var element = container as FrameworkElement;
            BackuFileListState p = (BackuFileListState)item;
            string str = string.Empty;
            switch (p)
            {
                case BackuFileListState.Nodata:
                    str = "BackupNodataTemplate";
                    break;
                case BackuFileListState.Havedata:
                    str = "BackupHavedataTemplate";
                    break;
                default:
                    break;
            }
            return element.TryFindResource(str) as DataTemplate;
        }
    }
}
