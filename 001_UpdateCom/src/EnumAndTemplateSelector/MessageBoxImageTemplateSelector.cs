/*
 * Chooses the DataTemplate for an ExMessageBoxImage value by looking up a keyed resource from the
 * Window that hosts the container. The base selector's result is returned when the item or
 * container is null, when no ancestor Window is found, or when the lookup fails.
 */
using System.Windows;
using System.Windows.Controls;
// ReSharper disable RedundantJumpStatement

namespace UpdateCom.EnumAndTemplateSelector
{
    public class MessageBoxImageTemplateSelector : DataTemplateSelector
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
            // The item is cast directly to ExMessageBoxImage. Hook maps to the "Check" key, and
            // values other than Hook, Question and Warning fall back to the Warning template.
            switch ((ExMessageBoxImage)item)
            {
                case ExMessageBoxImage.Hook:
                    key = "Template.Image.Check";
                    break;
                case ExMessageBoxImage.Question:
                    key = "Template.Image.Question";
                    break;
                case ExMessageBoxImage.Warning:
                    key = "Template.Image.Warning";
                    break;
                default:
                    key = "Template.Image.Warning";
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
