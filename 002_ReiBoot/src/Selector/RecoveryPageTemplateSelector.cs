/*
 * Chooses the recovery-mode guide template from RecoveryControl.xaml for a device, with a separate
 * deactivated-device variant. The item is either an AppleDevice or a string of the form
 * "<AppleDevice name>_<bool>", where the part after the underscore selects the variant. Both
 * shapes are reduced to a device value and a flag before a single key lookup.
 */
using ReiBoot.Enum;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class RecoveryPageTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			DataTemplate result = null;
            if (item != null)
            {
                // Both shapes go through this parse. An AppleDevice's ToString is its enum name
                // with no underscore, so strList[0] is the whole name; for "iPad_True" the parts
                // are "iPad" and "True".
                string[] strList = item.ToString().Split('_');
                AppleDevice device = (AppleDevice)System.Enum.Parse(typeof(AppleDevice), strList[0]);
                bool isUnc = false;
                if (item is AppleDevice)
                {
                    device = (AppleDevice)item;
                }
                else
                {
                    // Only string items reach this line. Convert.ToBoolean accepts "True" or
                    // "False" in any case, so "iPad_True" gives device iPad, isUnc true and the
                    // key iPadDeactivateRecoveryTemplate.
                    isUnc = Convert.ToBoolean(strList[1]);
                }
                ResourceDictionary resourceDictionary = new ResourceDictionary();
                resourceDictionary.Source = new Uri("/ReiBoot;component/View/StateGuide/RecoveryControl.xaml", UriKind.RelativeOrAbsolute);
                string key = string.Empty;

                if (isUnc)
                {
                    switch (device)
                    {
                        case AppleDevice.iPhone:
                            key = "iPhoneDeactivateRecoveryTemplate";
                            break;
                        case AppleDevice.iPad:
                            key = "iPadDeactivateRecoveryTemplate";
                            break;
                        // iPod and Apple TV have no deactivated variant and use the same keys in
                        // both branches.
                        case AppleDevice.iPod:
                            key = "iPodRecoveryTemplate";
                            break;
                        case AppleDevice.AppleTV:
                            key = "TVRecoveryTemplate";
                            break;
                    }
                }
                else
                {
                    switch (device)
                    {
                        case AppleDevice.iPhone:
                            key = "iPhoneRecoveryTemplate";
                            break;
                        case AppleDevice.iPad:
                            key = "iPadRecoveryTemplate";
                            break;
                        case AppleDevice.iPod:
                            key = "iPodRecoveryTemplate";
                            break;
                        case AppleDevice.AppleTV:
                            key = "TVRecoveryTemplate";
                            break;
                    }
                }
                if (resourceDictionary.Contains(key))
                {
                    result = resourceDictionary[key] as DataTemplate;
                }
            }
			return result;
		}
	}
}
