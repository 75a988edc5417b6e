/*
 * Shows the discount or the no-discount template depending on a boolean item; any item that is not
 * a bool gets no template.
 */
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class DisCountDlgTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(item is bool))
			{
				return null;
			}
			FrameworkElement frameworkElement = container as FrameworkElement;
			bool flag = (bool)item;
			string text = "DisCountTemplate";
			if (!flag)
			{
				text = "NoDisCountTemplate";
			}
			return frameworkElement.TryFindResource(text) as DataTemplate;
		}
	}
}
