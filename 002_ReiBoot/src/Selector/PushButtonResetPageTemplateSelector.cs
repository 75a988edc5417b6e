/*
 * Shows the in-progress, failed or succeeded template for a push-button reset by mapping the
 * PushButtonResetState to a key and finding it from the container element.
 */
using ReiBoot.Enum;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class PushButtonResetPageTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(item is PushButtonResetState))
			{
				return null;
			}
			FrameworkElement frameworkElement = container as FrameworkElement;
			PushButtonResetState pushButtonResetState = (PushButtonResetState)item;
			string text = string.Empty;
			switch (pushButtonResetState)
			{
			case PushButtonResetState.Reseting:
				text = "ResetingTemplate";
				break;
			case PushButtonResetState.ResetFail:
				text = "ResetFailTemplate";
				break;
			case PushButtonResetState.ResetSuccess:
				text = "ResetSuccessTemplate";
				break;
			}
			// TryFindResource returns null rather than throwing when no resource with the key can
			// be reached.
			return frameworkElement.TryFindResource(text) as DataTemplate;
		}
	}
}
