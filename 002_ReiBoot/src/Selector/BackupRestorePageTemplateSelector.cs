/*
 * Chooses the template for the backup/restore progress page from its current state. The
 * in-progress, failure, restore-success and backup-success states each map to a resource key,
 * which is resolved through the container's resource lookup.
 */
using System.Windows;
using System.Windows.Controls;
using ReiBoot.Controls;
using ReiBoot.Enum;

namespace ReiBoot.Selector
{
    /// <summary>
    /// 自定义数据模板选择器类
    /// </summary>
    class BackupRestorePageTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is BackupAndRestoreState == false)
                return null;

            // The container must be a FrameworkElement, because the lookup at the end is called on
            // it without a null check.
            var element = container as FrameworkElement;
            BackupAndRestoreState p = (BackupAndRestoreState)item;
            string str = string.Empty;
            switch (p)
            {
                case BackupAndRestoreState.BackupAndRestoreIng:
                    str = "BackupAndRestoreIngTemplate";
                    break;
                case BackupAndRestoreState.BackupAndRestoreFail:
                    str = "BackupAndRestoreFailTemplate";
                    break;
                case BackupAndRestoreState.RestoreSuccess:
                    str = "RestoreSuccessTemplate";
                    break;
                case BackupAndRestoreState.BackupSuccess:
                    str = "BackupSuccessTemplate";
                    break;
                default:
                    break;
            }
            // TryFindResource gives null when the key is not found, and the cast gives null for a
            // resource that is not a template.
            return element.TryFindResource(str) as DataTemplate;
        }
    }
}
