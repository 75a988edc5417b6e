/*
 * Picks a download-failure template from an integer error code. Three specific codes each have
 * their own template; every other code, and a null item, falls back to "Default".
 */
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class DownloadFailTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			FrameworkElement frameworkElement = container as FrameworkElement;
			if (item == null)
			{
				return frameworkElement.TryFindResource("Default") as DataTemplate;
			}
			// A non-null item must be a boxed int, because the unboxing cast throws for any other
			// type.
			int errorCode = (int)item;
			string text = string.Empty;
			switch (errorCode)
			{
			case -2147024784:
				text = "NoSpace";
				break;
			case -2146233088:
				text = "NetwordDisconnt";
				break;
			case -2146233029:
				text = "TimeOut";
				break;
			default:
				text = "Default";
				break;
			}
			return frameworkElement.TryFindResource(text) as DataTemplate;
		}
	}
}
