/*
 * Loads ExitDFUControl.xaml into a new resource dictionary on each call and returns the exit-DFU
 * guide template for an iPhone, iPad or iPod.
 */
using ReiBoot.Enum;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class ExitDFUPageTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(item is AppleDevice))
			{
				return null;
			}
			DataTemplate result = null;
			ResourceDictionary resourceDictionary = new ResourceDictionary();
			resourceDictionary.Source = new Uri("/ReiBoot;component/View/StateGuide/ExitDFUControl.xaml", UriKind.RelativeOrAbsolute);
			AppleDevice appleDevice = (AppleDevice)item;
			string key = string.Empty;
			switch (appleDevice)
			{
			case AppleDevice.iPhone:
				key = "iPhoneExitDFUTemplate";
				break;
			case AppleDevice.iPad:
				key = "iPadExitDFUTemplate";
				break;
			case AppleDevice.iPod:
				key = "iPodExitDFUTemplate";
				break;
			}
			// AppleDevice values without a case here, such as AppleTV or Mac, leave the key
			// unmatched by any of the three names above.
			if (resourceDictionary.Contains(key))
			{
				result = (resourceDictionary[key] as DataTemplate);
			}
			return result;
		}
	}
}
