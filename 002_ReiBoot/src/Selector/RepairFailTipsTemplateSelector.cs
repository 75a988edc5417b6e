/*
 * Chooses the failure-tip template for a RepairFailType, using a different key table depending on
 * which product function is current. SelectTemplate reads the static
 * ProductFunctionHelper.CurFunctionType when it is called, so the same failure type can show
 * upgrade, downgrade or repair tips.
 */
using ReiBoot.Enum;
using ReiBoot.Helper;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
	internal class RepairFailTipsTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(item is RepairFailType))
			{
				return null;
			}
			FrameworkElement frameworkElement = container as FrameworkElement;
			RepairFailType failType = (RepairFailType)item;
			string key = null;
			switch (ProductFunctionHelper.CurFunctionType)
			{
			case ProductFunction.iOSUpgrade:
				key = this.UpgradeState2TemplateKey(failType);
				break;
			case ProductFunction.iOSDowngrade:
				key = this.DowngradeState2TemplateKey(failType);
				break;
			// Every function other than iOS upgrade and iOS downgrade, including the Mac ones,
			// uses the repair table.
			default:
				key = this.RepairState2TemplateKey(failType);
				break;
			}
			return frameworkElement.TryFindResource(key) as DataTemplate;
		}

		/// <summary>
		/// The StandarUnknow value maps to the differently spelled key StandardUnknow, so the
		/// resource keys must follow the spelling used here, not the enum names.
		/// </summary>
		protected string RepairState2TemplateKey(RepairFailType failType)
		{
			string text = string.Empty;
			switch (failType)
			{
			case RepairFailType.StandarUnknow:
				text = "StandardUnknow";
				break;
			case RepairFailType.Standar68:
				text = "Standar68";
				break;
			case RepairFailType.Standar1002:
				text = "Standar1002";
				break;
			case RepairFailType.Standar4013:
				text = "Standar4013";
				break;
			case RepairFailType.DeepUnknow:
				text = "DeepUnknow";
				break;
			case RepairFailType.Deep4013:
				text = "Deep4013";
				break;
			case RepairFailType.VersionBelow:
				text = "VersionBelow";
				break;
			case RepairFailType.ServiceSignedClose:
				text = "ServerError";
				break;
			}
			return text;
		}

		/// <summary>
		/// Upgrade tips use UP_-prefixed keys, except Standar68, which shares the repair key.
		/// DeepUnknow, Deep4013 and VersionBelow have no case here.
		/// </summary>
		protected string UpgradeState2TemplateKey(RepairFailType failType)
		{
			string text = string.Empty;
			switch (failType)
			{
			case RepairFailType.StandarUnknow:
				text = "UP_StandardUnknow";
				break;
			case RepairFailType.Standar68:
				text = "Standar68";
				break;
			case RepairFailType.Standar1002:
				text = "UP_Standar1002";
				break;
			case RepairFailType.Standar4013:
				text = "UP_4013";
				break;
			case RepairFailType.ServiceSignedClose:
				text = "UP_ServerError";
				break;
			}
			return text;
		}

		/// <summary>
		/// Downgrade reuses the repair keys but folds Standar4013 and Deep4013 into StandardUnknow
		/// and has no VersionBelow case. For example, Deep4013 shows StandardUnknow here but
		/// Deep4013 under repair.
		/// </summary>
		protected string DowngradeState2TemplateKey(RepairFailType failType)
		{
			string text = string.Empty;
			switch (failType)
			{
			case RepairFailType.StandarUnknow:
			case RepairFailType.Standar4013:
			case RepairFailType.Deep4013:
				text = "StandardUnknow";
				break;
			case RepairFailType.Standar68:
				text = "Standar68";
				break;
			case RepairFailType.DeepUnknow:
				text = "DeepUnknow";
				break;
			case RepairFailType.Standar1002:
				text = "Standar1002";
				break;
			case RepairFailType.ServiceSignedClose:
				text = "ServerError";
				break;
			}
			return text;
		}
	}
}
