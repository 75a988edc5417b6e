/*
 * Picks a WPF DataTemplate for a firmware-check status. SelectTemplate accepts either a
 * CheckFirmwareState or a CheckDowngradeFirmwareState, turns it into a resource key with the
 * matching helper, and looks that key up from the container element. Both state types map Checking
 * and CheckFailed to the same keys, so those two screens look alike in either flow.
 */
using ReiBoot.Enum;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class CheckFirmwareTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			string key = string.Empty;
			if (item is CheckFirmwareState)
			{
				CheckFirmwareState state = (CheckFirmwareState)item;
				key = this.CheckFirmwareStateToKey(state);
			}
			else
			{
				if (!(item is CheckDowngradeFirmwareState))
				{
					return null;
				}
				CheckDowngradeFirmwareState state2 = (CheckDowngradeFirmwareState)item;
				key = this.CheckDowngradeFirmwareStateToKey(state2);
			}
			// TryFindResource searches the container's resource tree and then the application
			// resources, and returns null rather than throwing when the key is absent.
			return (container as FrameworkElement).TryFindResource(key) as DataTemplate;
		}

		protected string CheckFirmwareStateToKey(CheckFirmwareState state)
		{
			string text = string.Empty;
			switch (state)
			{
			case CheckFirmwareState.Checking:
				text = "CheckingFirmwareTemplate";
				break;
			case CheckFirmwareState.CheckSuccessed:
				text = "CheckSuccessTemplate";
				break;
			case CheckFirmwareState.CheckFailed:
				text = "CheckFaildTemplate";
				break;
			}
			return text;
		}

		protected string CheckDowngradeFirmwareStateToKey(CheckDowngradeFirmwareState state)
		{
			string text = string.Empty;
			switch (state)
			{
			case CheckDowngradeFirmwareState.Checking:
				text = "CheckingFirmwareTemplate";
				break;
			case CheckDowngradeFirmwareState.CheckSuccessedNoFirmware:
				text = "NoDowngradeFirmwareTemplate";
				break;
			// A firmware that still needs downloading and one that is already ready share a single
			// template.
			case CheckDowngradeFirmwareState.CheckSuccessedNeedDownload:
			case CheckDowngradeFirmwareState.CheckSuccessedReadyFirmware:
				text = "HaveFirmwareTemplate";
				break;
			case CheckDowngradeFirmwareState.CheckFailed:
				text = "CheckFaildTemplate";
				break;
			}
			return text;
		}
	}
}
