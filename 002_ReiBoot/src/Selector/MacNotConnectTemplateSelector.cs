/*
 * Maps a Mac model name to one of the per-model guide templates in DFUControl.xaml. The item must
 * be a string holding the model's display name, and switch compares it for exact, case-sensitive
 * equality. Because of that, near-duplicate spellings such as the 15-inch 2019 name with and
 * without a comma are listed as separate cases. Models that share a layout share one key, and a
 * new dictionary is loaded from the assembly on each call.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class MacNotConnectTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (item == null)
			{
				return null;
			}
			DataTemplate result = null;
			ResourceDictionary resourceDictionary = new ResourceDictionary();
			resourceDictionary.Source = new Uri("/ReiBoot;component/View/StateGuide/DFUControl.xaml", UriKind.RelativeOrAbsolute);
			// A non-null item that is not a string makes this cast throw InvalidCastException.
			string text = (string)item;
			string key = string.Empty;
			switch (text)
			{
			// Example: "MacBook Air (M1, 2020)" matches none of these three labels and lands on
			// MacTwoTemplate below; a name listed nowhere matches no case.
			case "MacBook Air (Retina display, 13-inch, 2020)":
			case "MacBook Air (Retina display, 13-inch, 2019)":
			case "MacBook Air (Retina display, 13-inch, 2018)":
				key = "MacOneTemplate";
				break;
			case "MacBook Air (M2, 2022)":
			case "MacBook Air (M1, 2020)":
				key = "MacTwoTemplate";
				break;
			case "MacBook Pro (13-inch, 2020, 4 Thunderbolt / USB 3 ports)":
			case "MacBook Pro (13-inch, 2020, 2 Thunderbolt / USB 3 ports)":
			case "MacBook Pro (13-inch, 2019, 4 Thunderbolt / USB 3 ports)":
			case "MacBook Pro (13-inch, 2019, 2 Thunderbolt / USB 3 ports)":
			case "MacBook Pro (13-inch, 2018, 4 Thunderbolt / USB 3 ports)":
			case "MacBook Pro (13-inch, 2018 / 2019, 4 Thunderbolt / USB 3 ports)":
			case "MacBook Pro (16-inch, 2019)":
			case "MacBook Pro (15-inch, 2019)":
			case "MacBook Pro (15-inch 2019)":
			case "MacBook Pro (15-inch, 2018)":
				key = "MacThreeTemplate";
				break;
			case "MacBook Pro (16-inch, M2 Max, 2023)":
			case "MacBook Pro (16-inch, M2 Pro, 2023)":
			case "MacBook Pro (14-inch, M2 Pro, 2023)":
			case "MacBook Pro (14-inch, M2 Max, 2023)":
			case "MacBook Pro (16-inch, M1 Max, 2021)":
			case "MacBook Pro (16-inch, M1 Pro, 2021)":
			case "MacBook Pro (14-inch, M1 Max, 2021)":
			case "MacBook Pro (14-inch, M1 Pro, 2021)":
				key = "MacFourTemplate";
				break;
			case "MacBook Pro (13-inch, M2, 2022)":
			case "MacBook Pro (13-inch, M1, 2020)":
				key = "MacFiveTemplate";
				break;
			case "MacBook Pro (16-inch, 2021)":
			case "MacBook Pro (14-inch, 2021)":
				key = "MacSixTemplate";
				break;
			case "iMac (2020)":
				key = "MacEightTemplate";
				break;
			// The two-port and four-port 24-inch iMacs use different templates, so the port count
			// in the name decides the key.
			case "iMac (24-inch, M1, Two Ports, 2021)":
				key = "MacNineTemplate";
				break;
			case "iMac (24-inch, M1, Four Ports, 2021)":
				key = "MacSeventeenTemplate";
				break;
			case "iMac Pro (2017)":
				key = "MacTenTemplate";
				break;
			case "Mac mini (2018)":
				key = "MacLevenTemplate";
				break;
			case "Mac mini (M2, 2023)":
			case "Mac mini (M1, 2020)":
				key = "MacTwelveTemplate";
				break;
			case "Mac mini (M2 Pro, 2023)":
				key = "MacThirteenTemplate";
				break;
			case "Mac Studio (M1 Max, 2022)":
			case "Mac Studio (M1 Ultra, 2022)":
				key = "MacFourteenTemplate";
				break;
			case "Mac Pro (2019, Desktop)":
				key = "MacFifteenTemplate";
				break;
			case "Mac Pro (2020, Rack-mount)":
				key = "MacSixteenTemplate";
				break;
			}
			// The template is returned only when the loaded dictionary holds the chosen key;
			// otherwise result stays null.
			if (resourceDictionary.Contains(key))
			{
				result = (resourceDictionary[key] as DataTemplate);
			}
			return result;
		}
	}
}
