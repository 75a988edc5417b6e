/*
 * Maps a ConnectDevicePage value to one of three template keys and resolves it from the
 * container's resources. The nested ifs are an equality chain over CheckFirmware, RecoveryGuide
 * and DFUGuide.
 */
using ReiBoot.Enum;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class ConnectDevicePageTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(item is ConnectDevicePage))
			{
				return null;
			}
			FrameworkElement frameworkElement = container as FrameworkElement;
			ConnectDevicePage connectDevicePage = (ConnectDevicePage)item;
			string text = string.Empty;
			if (connectDevicePage != ConnectDevicePage.CheckFirmware)
			{
				if (connectDevicePage != ConnectDevicePage.RecoveryGuide)
				{
					if (connectDevicePage == ConnectDevicePage.DFUGuide)
					{
						text = "DFUTemplate";
					}
				}
				else
				{
					text = "RecoveryTemplate";
				}
			}
			else
			{
				text = "CheckFirmwareTemplate";
			}
			// The lookup goes through the container, so each key must be defined where that
			// element can reach it.
			return frameworkElement.TryFindResource(text) as DataTemplate;
		}
	}
}
