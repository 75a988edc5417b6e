/*
 * Chooses the DFU guide template for an AppleDevice by loading a XAML resource dictionary from the
 * assembly and reading the device's key from it. Apple TV is sent to a template in the recovery
 * dictionary instead of the DFU one, while iPhone, iPad and iPod each have their own key in
 * DFUControl.xaml.
 */
using ReiBoot.Enum;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class DFUPageTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(item is AppleDevice))
			{
				return null;
			}
			DataTemplate result = null;
			// A new dictionary is built on every call, so the XAML at Source is loaded again each
			// time a template is selected.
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
					key2 = "iPhoneDFUTemplate";
					break;
				case AppleDevice.iPad:
					key2 = "iPadDFUTemplate";
					break;
				case AppleDevice.iPod:
					key2 = "iPodDFUTemplate";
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
