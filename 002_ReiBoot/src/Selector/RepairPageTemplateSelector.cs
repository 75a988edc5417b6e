/*
 * Maps a RepairPage step to the repairing, guided-recovery (with or without a button) or
 * guided-DFU template and resolves it from the container's resources.
 */
using ReiBoot.Enum;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class RepairPageTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(item is RepairPage))
			{
				return null;
			}
			FrameworkElement frameworkElement = container as FrameworkElement;
			RepairPage repairPage = (RepairPage)item;
			string text = string.Empty;
			switch (repairPage)
			{
			case RepairPage.Repairing:
				text = "RepairingTemplate";
				break;
			case RepairPage.GuideRecovery:
				text = "GuideRecoveryTemplate";
				break;
			case RepairPage.GuideRecoveryNoButton:
				text = "GuideRecoveryNoButtonTemplate";
				break;
			case RepairPage.GuideDFU:
				text = "GuideDFUTemplate";
				break;
			}
			// The lookup starts at the container element, so these keys must be in its resources,
			// an ancestor's or the application's.
			return frameworkElement.TryFindResource(text) as DataTemplate;
		}
	}
}
