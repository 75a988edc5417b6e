/*
 * Chooses the DataTemplate for an ExMessageBoxButton value by looking up a keyed resource from the
 * Window that hosts the container. The base selector's result is returned when the item or
 * container is null, when no ancestor Window is found, or when the lookup fails.
 */
using System.Windows;
using System.Windows.Controls;
// ReSharper disable RedundantJumpStatement

namespace UpdateCom.EnumAndTemplateSelector
{
    public class MessageBoxButtonTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var baseTemplate = base.SelectTemplate(item, container);
            if (item == null || container == null)
            {
                return baseTemplate;
            }

            var window = WPFAssets.Helpers.VisualTreeHelperEx.GetParentObject<Window>(container);
            if (window == null)
            {
                return baseTemplate;
            }

            string key = null;
            // The item is cast directly to ExMessageBoxButton. Values other than Left, Right and
            // Both fall back to the Left template key.
            switch ((ExMessageBoxButton)item)
            {
                case ExMessageBoxButton.Left:
                    key = "Template.Button.Left";
                    break;
                case ExMessageBoxButton.Right:
                    key = "Template.Button.Right";
                    break;
                case ExMessageBoxButton.Both:
                    key = "Template.Button.Both";
                    break;
                default:
                    key = "Template.Button.Left";
                    break;
            }

            try
            {
                // FindResource throws when no resource has the key. The empty catch then keeps the
                // base template.
                baseTemplate = ((DataTemplate)window.FindResource(key));
            }
            catch
            {

            }
            return baseTemplate;
        }
    }
}
