/*
 * Shows the RepairSuccess template for a true item and RepairFail for false, found from the
 * container; a non-bool item gets no template.
 */
using ReiBoot.Enum;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class ResultPageTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(item is bool))
			{
				return null;
			}
			FrameworkElement frameworkElement = container as FrameworkElement;
			bool flag = (bool)item;
			string key = string.Empty;
			if (flag)
			{
				key = "RepairSuccess";
			}
			else
			{
				key = "RepairFail";
			}
			return frameworkElement.TryFindResource(key) as DataTemplate;
		}
	}
}
