/*
 * Selects the manual DFU-entry guide for an AppleDevice. Apple TV gets the recovery template from
 * RecoveryControl.xaml. iPhone, iPad, iPod and Mac read their keys from DFUControl.xaml, the same
 * dictionary the automatic DFU and Mac selectors load.
 */
using ReiBoot.Enum;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class ManuallyDFUPageTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(item is AppleDevice))
			{
				return null;
			}
			DataTemplate result = null;
			ResourceDictionary resourceDictionary = new ResourceDictionary();
			AppleDevice appleDevice = (AppleDevice)item;
			if (appleDevice == AppleDevice.AppleTV)
			{
				resourceDictionary.Source = new Uri("/ReiBoot;component/View/StateGuide/RecoveryControl.xaml", UriKind.RelativeOrAbsolute);
				string key = "TVRecoveryTemplate";
				if (resourceDictionary.Contains(key))
				{
					result = (resourceDictionary[key] as DataTemplate);
				}
			}
			else
			{
				resourceDictionary.Source = new Uri("/ReiBoot;component/View/StateGuide/DFUControl.xaml", UriKind.RelativeOrAbsolute);
				string key2 = string.Empty;
				switch (appleDevice)
				{
				case AppleDevice.iPhone:
					key2 = "ManuallyiPhoneDFUTemplate";
					break;
				case AppleDevice.iPad:
					key2 = "ManuallyiPadDFUTemplate";
					break;
				// iPod has no manual variant and reuses the iPodDFUTemplate key of the automatic
				// DFU selector. Mac is handled here but not in the automatic DFU selector.
				case AppleDevice.iPod:
					key2 = "iPodDFUTemplate";
					break;
				case AppleDevice.Mac:
					key2 = "MacDFUTemplate";
					break;
				}
				if (resourceDictionary.Contains(key2))
				{
					result = (resourceDictionary[key2] as DataTemplate);
				}
			}
			return result;
		}
	}
}
