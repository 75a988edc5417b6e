/*
 * Selects the repair-mode settings template for a ProductFunction from RepairModelSetting.xaml,
 * which is loaded into a new dictionary on each call. iOS upgrade and downgrade share one key, as
 * do Mac upgrade and downgrade. RepairMac has its own key, and any other function falls back to
 * dt_repairmodel.
 */
using ReiBoot.Enum;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;

namespace ReiBoot.Selector
{
	internal class RepairModelTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			string key = string.Empty;
			if (item is ProductFunction)
			{
				switch ((ProductFunction)item)
				{
				case ProductFunction.iOSUpgrade:
				case ProductFunction.iOSDowngrade:
					key = "dt_iOSUpAndDownModel";
					break;
				case ProductFunction.RepairMac:
					key = "dt_macmodel";
					break;
				case ProductFunction.MacUpgrade:
				case ProductFunction.MacDowngrade:
					key = "dt_MacUpAndDownModel";
					break;
				default:
					key = "dt_repairmodel";
					break;
				}
			}
			// Unlike most selectors here, a non-ProductFunction item does not return early, so the
			// dictionary is still loaded before the lookup.
			ResourceDictionary resourceDictionary = new ResourceDictionary
			{
				Source = new Uri("/ReiBoot;component/Themes/Controls/RepairModelSetting.xaml", UriKind.RelativeOrAbsolute)
			};
			DataTemplate result = null;
			if (resourceDictionary.Contains(key))
			{
				result = (resourceDictionary[key] as DataTemplate);
			}
			return result;
		}
	}
}
