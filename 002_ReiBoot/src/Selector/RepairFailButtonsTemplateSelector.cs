/*
 * Maps a RepairFailType to one of four button-set templates resolved from the container. Several
 * failure types share a set; for example, StandarUnknow and Standar4013 both get
 * DeepAndTryButtons.
 */
using ReiBoot.Enum;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class RepairFailButtonsTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(item is RepairFailType))
			{
				return null;
			}
			FrameworkElement frameworkElement = container as FrameworkElement;
			RepairFailType repairFailType = (RepairFailType)item;
			string key = string.Empty;
			// ServiceSignedClose has no case here, although the tips selector maps it to a key of
			// its own.
			switch (repairFailType)
			{
			case RepairFailType.StandarUnknow:
			case RepairFailType.Standar4013:
				key = "DeepAndTryButtons";
				break;
			case RepairFailType.Standar1002:
			case RepairFailType.Standar68:
				key = "DeepRepairButtons";
				break;
			case RepairFailType.DeepUnknow:
			case RepairFailType.Deep4013:
				key = "RetryButtons";
				break;
			case RepairFailType.VersionBelow:
				key = "UpdateButtons";
				break;
			}
			return frameworkElement.TryFindResource(key) as DataTemplate;
		}
	}
}
