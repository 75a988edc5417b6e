/*
 * Turns a ShowType value into the name of one of four dialog templates (plain or Mac-styled, text
 * or button) and resolves it from the container's resources.
 */
using log4net;
using ReiBoot.Enum;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class DeviceStateDlgTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(item is ShowType))
			{
				return null;
			}
			FrameworkElement frameworkElement = container as FrameworkElement;
			ShowType showType = (ShowType)item;
			string text = string.Empty;
			// The Mac variants use keys of their own rather than a restyling of the plain ones, so
			// each one needs its own resource.
			switch (showType)
			{
			case ShowType.Text:
				text = "TextTemplate";
				break;
			case ShowType.Button:
				text = "ButtonTemplate";
				break;
			case ShowType.MacButton:
				text = "MacButtonTemplate";
				break;
			case ShowType.MacText:
				text = "MacTextTemplate";
				break;
			}
			return frameworkElement.TryFindResource(text) as DataTemplate;
		}
	}
}
