/*
 * Backs the page shown when a repair, reset, upgrade, downgrade or related operation finishes.
 * OnActivate copies the outcome from RepairResultMgr.Instance into bindable properties, picks a
 * FailType from the error code and prior device state, and builds a localized title for
 * ProductFunctionHelper.CurFunctionType. The commands record GA messages, then navigate back
 * through INavigationBack.BackTarget, reopen the device connection page, open a dialog or jump to
 * a link. Shared state lives in static holders such as ParamesMgr.CurParames, so OnActivate must
 * run before bindings read meaningful values. While the page is active, a language change rebuilds
 * the title.
 */
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using ReiBoot.Dialog;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Manager;
using ReiBoot.View.ProblemGuide;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using TS.UI.Presentations;
namespace ReiBoot.ViewModels.FixiOS
{
	internal class RepairResultVM : ViewModelBase, INavigationBack
	{
		/// <summary>
		/// Starts true, so bindings see a success state until OnActivate copies the real outcome.
		/// </summary>
		protected bool _repairSuccess = true;
		/// <summary>
		/// Holds the numeric code copied from RepairResultMgr; OnActivate compares it against fixed
		/// codes to choose FailType.
		/// </summary>
		protected int _repairErrorCode;
		protected string _resultTitle = string.Empty;
		protected ReiBoot.Enum.RepairFailType _failType;
		private bool _display1110Tip;
		/// <summary>
		/// Starts true and is only recomputed after a success with a known firmware version; after
		/// a failure, or when the version is null or empty, it keeps its previous value.
		/// </summary>
		private bool _showiCloudActivationLockRemovalToolGuide = true;
		/// <summary>
		/// Resolved once when the view model is built and used only to attach and detach the
		/// language handler; the title text itself is fetched through Components.LanSer.
		/// </summary>
		private ILanguageService _lanSer = IoC.Get<ILanguageService>();
		public bool RepairSuccess
		{
			get
			{
				return _repairSuccess;
			}
			set
			{
				_repairSuccess = value;
				base.RaisePropertyChanged("RepairSuccess");
			}
		}
		public int RepairErrorCode
		{
			get
			{
				return _repairErrorCode;
			}
			set
			{
				_repairErrorCode = value;
				base.RaisePropertyChanged("RepairErrorCode");
			}
		}
		public ReiBoot.Enum.RepairFailType FailType
		{
			get
			{
				return _failType;
			}
			set
			{
				_failType = value;
				base.RaisePropertyChanged("FailType");
			}
		}
		/// <summary>
		/// Computed from the static current function, so it raises no change notification by
		/// itself; OnActivate raises this name explicitly so bindings refresh.
		/// </summary>
		public bool IsResetDevice
		{
			get
			{
				return ProductFunctionHelper.CurFunctionType == ReiBoot.Enum.ProductFunction.ResetDevice || ProductFunctionHelper.CurFunctionType == ReiBoot.Enum.ProductFunction.MacResetDevice;
			}
		}
		/// <summary>
		/// True for both PreventDataRecovery and Error1110, so both flows share the same result
		/// layout.
		/// </summary>
		public bool IsPreventDataRecovery
		{
			get
			{
				return ProductFunctionHelper.CurFunctionType == ReiBoot.Enum.ProductFunction.PreventDataRecovery || ProductFunctionHelper.CurFunctionType == ReiBoot.Enum.ProductFunction.Error1110;
			}
		}
		public string ResultTitle
		{
			get
			{
				return _resultTitle;
			}
			set
			{
				_resultTitle = value;
				base.RaisePropertyChanged("ResultTitle");
			}
		}
		/// <summary>
		/// Reads the shared parameters on every get; DeepCommand sets the underlying flag, and
		/// OnActivate raises this name so the view rereads it.
		/// </summary>
		public bool IsDeepRepair
		{
			get
			{
				return ParamesMgr.CurParames.IsDeepRepair;
			}
		}
		public bool Display1110Tip
		{
			get
			{
				return _display1110Tip;
			}
			set
			{
				_display1110Tip = value;
				base.RaisePropertyChanged("Display1110Tip");
			}
		}
		public bool ShowiCloudActivationLockRemovalToolGuide
		{
			get
			{
				return _showiCloudActivationLockRemovalToolGuide;
			}
			set
			{
				SetProperty(ref _showiCloudActivationLockRemovalToolGuide, value, "ShowiCloudActivationLockRemovalToolGuide");
			}
		}
		/// <summary>
		/// Gives the page path that DoneCommand and TryagainCommand browse back to. Repair flows
		/// return to the problem guide if it is in the navigation history, otherwise to mode
		/// selection; Error1110 makes the same check but falls back to the main view. Any function
		/// type not listed, such as iOSUpgrade, yields an empty string.
		/// </summary>
		string INavigationBack.BackTarget
		{
			get
			{
				string result = string.Empty;
				switch (ProductFunctionHelper.CurFunctionType)
				{
				case ReiBoot.Enum.ProductFunction.RepairSystem:
				case ReiBoot.Enum.ProductFunction.RepairMac:
				{
					if (NavigationHistoryHelper.IsHistoryPage<ProblemGuideMainView>())
					{
						result = "/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml";
					}
					else
					{
						result = "/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml";
					}
					break;
				}
				case ReiBoot.Enum.ProductFunction.ResetDevice:
				case ReiBoot.Enum.ProductFunction.MacResetDevice:
					result = "/ReiBoot;component/View/DeviceReset/DeviceResetMainView.xaml";
					break;
				case ReiBoot.Enum.ProductFunction.iOSToBetaVersion:
				{
					// The beta-upgrade flow returns to the main view when FunctionsHelper reports
					// it as a main function, and to the problem guide otherwise.
					if (FunctionsHelper.IsMainFunction(ReiBoot.Enum.ProductFunction.iOSToBetaVersion))
					{
						result = "/ReiBoot;component/View/MainView.xaml";
					}
					else
					{
						result = "/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml";
					}
					break;
				}
				case ReiBoot.Enum.ProductFunction.PreventDataRecovery:
					result = "/ReiBoot;component/View/PreventDataRecovery/PreventDataMainView.xaml";
					break;
				case ReiBoot.Enum.ProductFunction.Error1110:
					result = (NavigationHistoryHelper.IsHistoryPage<ProblemGuideMainView>() ? "/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml" : "/ReiBoot;component/View/MainView.xaml");
					break;
				}
				return result;
			}
		}
		/// <summary>
		/// Each getter call builds a new RelayCommand, so no command instance is cached; every
		/// command here passes null as its second argument.
		/// </summary>
		public RelayCommand ContactUSCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					MenuCommands.MenuFeedbackCommand.Execute(null);
				}, null);
			}
		}
		public RelayCommand DeepCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					// Label1 reflects the repair mode before the flag is changed below, so a
					// standard repair that escalates is recorded as StandRe.
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					dictionary.Add("Label1", ParamesMgr.CurParames.IsDeepRepair ? "DeepRe" : "StandRe");
					dictionary.Add("Label2", "RepairRailure_Deep");
					GAMessageEx gAMessageEx = new GAMessageEx();
					gAMessageEx.EnumAction = GAAction.RailureRepair;
					gAMessageEx.Labels = dictionary;
					GA.GetInstance().SendMessageToGA(gAMessageEx);
					// Set before navigating so the connection page and the steps after it run the
					// next attempt as a deep repair.
					ParamesMgr.CurParames.IsDeepRepair = true;
					NavigationHelper.BrowseBack("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml", null);
					// A second, separate message is sent after navigation has been requested.
					gAMessageEx = new GAMessageEx();
					gAMessageEx.EnumAction = GAAction.RepairFailedToPro007;
					gAMessageEx.Label = string.Empty;
					GA.GetInstance().SendMessageToGA(gAMessageEx);
				}, null);
			}
		}
		public RelayCommand DoneCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					// Only RepairSystem, PreventDataRecovery and Error1110 send a message; other
					// function types, including RepairMac and the reset flows, go straight to
					// navigation.
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					switch (ProductFunctionHelper.CurFunctionType)
					{
					case ReiBoot.Enum.ProductFunction.RepairSystem:
					{
						dictionary.Add("Label0", "Enter_Repair");
						dictionary.Add("Label1", ParamesMgr.CurParames.IsDeepRepair ? "DeepRe" : "StandRe");
						dictionary.Add("Label2", "click_perform");
						GAMessageEx gAMessageEx = new GAMessageEx();
						gAMessageEx.EnumAction = GAAction.SuccessfulRepair;
						gAMessageEx.Labels = dictionary;
						GA.GetInstance().SendMessageToGA(gAMessageEx);
						break;
					}
					case ReiBoot.Enum.ProductFunction.PreventDataRecovery:
					{
						dictionary.Add("Label2", "ClickFinish");
						GAMessageEx gAMessageEx = new GAMessageEx();
						gAMessageEx.EnumAction = GAAction.SuccessfulAnti;
						gAMessageEx.Labels = dictionary;
						GA.GetInstance().SendMessageToGA(gAMessageEx);
						break;
					}
					case ReiBoot.Enum.ProductFunction.Error1110:
					{
						dictionary.Add("Label2", "ClickFinish");
						GAMessageEx gAMessageEx = new GAMessageEx();
						gAMessageEx.EnumAction = GAAction.Successful1110;
						gAMessageEx.Labels = dictionary;
						GA.GetInstance().SendMessageToGA(gAMessageEx);
						break;
					}
					}
					// BackTarget is implemented explicitly, so it can only be reached through an
					// INavigationBack reference like this one.
					INavigationBack navigationBack = this as INavigationBack;
					if (navigationBack != null)
					{
						NavigationHelper.BrowseBack(navigationBack.BackTarget, null);
					}
				}, null);
			}
		}
		public RelayCommand TryagainCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					// Navigates back first and records the messages afterwards; unlike
					// DeepCommand, this command leaves IsDeepRepair unchanged, so the next attempt
					// keeps the same mode.
					INavigationBack navigationBack = this as INavigationBack;
					if (navigationBack != null)
					{
						NavigationHelper.BrowseBack(navigationBack.BackTarget, null);
					}
					// The extra retry message is sent only for a standard repair; both modes send
					// the RailureRepair message below.
					if (!ParamesMgr.CurParames.IsDeepRepair)
					{
						GAMessageEx gAMessageEx = new GAMessageEx();
						gAMessageEx.EnumAction = GAAction.RepairFailedTotryagain;
						gAMessageEx.Label = string.Empty;
						GA.GetInstance().SendMessageToGA(gAMessageEx);
					}
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					dictionary.Add("Label1", ParamesMgr.CurParames.IsDeepRepair ? "DeepRe" : "StandRe");
					dictionary.Add("Label2", "RepairRailure_tautology");
					GAMessageEx gAMessageEx2 = new GAMessageEx();
					gAMessageEx2.EnumAction = GAAction.RailureRepair;
					gAMessageEx2.Labels = dictionary;
					GA.GetInstance().SendMessageToGA(gAMessageEx2);
				}, null);
			}
		}
		public RelayCommand UpdateCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					MenuCommands.MenuUpgradeCommand.Execute(null);
				}, null);
			}
		}
		public RelayCommand ViewInstructionsCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					// Opens the repair-failure link through the TSCommon instance's JumpLink
					// before any message is recorded.
					TSCommon.__nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(TSCommon.ProductLinkType.RepairFail, "RepairFail");
					GAMessageEx gAMessageEx = new GAMessageEx();
					gAMessageEx.EnumAction = GAAction.ReapirFailedToInstruction;
					// This message uses the short labels Adv and Sta, while the one below uses
					// DeepRe and StandRe for the same flag.
					gAMessageEx.Label = (ParamesMgr.CurParames.IsDeepRepair ? "Adv" : "Sta");
					GA.GetInstance().SendMessageToGA(gAMessageEx);
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					dictionary.Add("Label1", ParamesMgr.CurParames.IsDeepRepair ? "DeepRe" : "StandRe");
					dictionary.Add("Label2", "RepairRailure_FAQ");
					GAMessageEx gAMessageEx2 = new GAMessageEx();
					gAMessageEx2.EnumAction = GAAction.RailureRepair;
					gAMessageEx2.Labels = dictionary;
					GA.GetInstance().SendMessageToGA(gAMessageEx2);
				}, null);
			}
		}
		public RelayCommand ToDFUCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					GAMessageEx gAMessageEx = new GAMessageEx();
					gAMessageEx.EnumAction = GAAction.ReapirFailedToDFUGuide;
					gAMessageEx.Label = string.Empty;
					GA.GetInstance().SendMessageToGA(gAMessageEx);
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					dictionary.Add("Label1", ParamesMgr.CurParames.IsDeepRepair ? "DeepRe" : "StandRe");
					dictionary.Add("Label2", "RepairRailure_DFU");
					GAMessageEx gAMessageEx2 = new GAMessageEx();
					gAMessageEx2.EnumAction = GAAction.RailureRepair;
					gAMessageEx2.Labels = dictionary;
					GA.GetInstance().SendMessageToGA(gAMessageEx2);
					// The dialog opens only after both messages have been sent.
					DialogManager.ShowDialog<DFUDialog>(false);
				}, null);
			}
		}
		public RelayCommand iCloudActivationLockRemovalToolCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					// One message is always sent; a second, per-function message follows only for
					// RepairSystem, PreventDataRecovery or Error1110, and the link opens last.
					GAMessageEx gAMessageEx = new GAMessageEx();
					gAMessageEx.EnumAction = GAAction.RepairSuccessTo4MeKey;
					gAMessageEx.Label = string.Empty;
					GA.GetInstance().SendMessageToGA(gAMessageEx);
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					switch (ProductFunctionHelper.CurFunctionType)
					{
					case ReiBoot.Enum.ProductFunction.RepairSystem:
					{
						dictionary.Add("Label0", "Enter_Repair");
						dictionary.Add("Label1", ParamesMgr.CurParames.IsDeepRepair ? "DeepRe" : "StandRe");
						dictionary.Add("Label2", "iCloudActivate");
						GAMessageEx gAMessageEx2 = new GAMessageEx();
						gAMessageEx2.EnumAction = GAAction.SuccessfulRepair;
						gAMessageEx2.Labels = dictionary;
						GA.GetInstance().SendMessageToGA(gAMessageEx2);
						break;
					}
					case ReiBoot.Enum.ProductFunction.PreventDataRecovery:
					{
						dictionary.Add("Label2", "iCloudTool");
						GAMessageEx gAMessageEx2 = new GAMessageEx();
						gAMessageEx2.EnumAction = GAAction.SuccessfulAnti;
						gAMessageEx2.Labels = dictionary;
						GA.GetInstance().SendMessageToGA(gAMessageEx2);
						break;
					}
					case ReiBoot.Enum.ProductFunction.Error1110:
					{
						dictionary.Add("Label2", "iCloudTool");
						GAMessageEx gAMessageEx2 = new GAMessageEx();
						gAMessageEx2.EnumAction = GAAction.Successful1110;
						gAMessageEx2.Labels = dictionary;
						GA.GetInstance().SendMessageToGA(gAMessageEx2);
						break;
					}
					}
					TSCommon.__nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(TSCommon.ProductLinkType.FourMKey, "4MKey");
				}, null);
			}
		}
		public RelayCommand iCarefoneCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					// The guide opens before any message is recorded. On success a per-function
					// message may be sent; in either case a final message, whose action depends on
					// RepairSuccess, is sent with an empty label.
					GuideHelper.GuideiCarefone();
					GAAction enumAction;
					if (RepairSuccess)
					{
						enumAction = GAAction.RepairSuccessToiCareFone003;
						Dictionary<string, string> dictionary = new Dictionary<string, string>();
						string value = ParamesMgr.CurParames.IsDeepRepair ? "DeepRe" : "StandRe";
						switch (ProductFunctionHelper.CurFunctionType)
						{
						case ReiBoot.Enum.ProductFunction.RepairSystem:
						{
							dictionary.Add("Label0", "Enter_Repair");
							dictionary.Add("Label1", value);
							dictionary.Add("Label2", "ios_Data Manager");
							GAMessageEx gAMessageEx = new GAMessageEx();
							gAMessageEx.EnumAction = GAAction.SuccessfulRepair;
							gAMessageEx.Labels = dictionary;
							GA.GetInstance().SendMessageToGA(gAMessageEx);
							break;
						}
						case ReiBoot.Enum.ProductFunction.PreventDataRecovery:
						{
							dictionary.Add("Label2", "ios_Data Manager");
							GAMessageEx gAMessageEx = new GAMessageEx();
							gAMessageEx.EnumAction = GAAction.SuccessfulAnti;
							gAMessageEx.Labels = dictionary;
							GA.GetInstance().SendMessageToGA(gAMessageEx);
							break;
						}
						case ReiBoot.Enum.ProductFunction.Error1110:
						{
							dictionary.Add("Label2", "ios_Data Manager");
							GAMessageEx gAMessageEx = new GAMessageEx();
							gAMessageEx.EnumAction = GAAction.Successful1110;
							gAMessageEx.Labels = dictionary;
							GA.GetInstance().SendMessageToGA(gAMessageEx);
							break;
						}
						}
					}
					else
					{
						enumAction = GAAction.RepairFailedToiCareFone003;
					}
					GAMessageEx gAMessageEx2 = new GAMessageEx();
					gAMessageEx2.EnumAction = enumAction;
					gAMessageEx2.Label = "";
					GA.GetInstance().SendMessageToGA(gAMessageEx2);
				}, null);
			}
		}
		public RelayCommand FourkeyCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					// Sends a message only for PreventDataRecovery and Error1110; for any other
					// function type the command only opens the guide.
					GuideHelper.GuidUnlocker();
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					switch (ProductFunctionHelper.CurFunctionType)
					{
					case ReiBoot.Enum.ProductFunction.PreventDataRecovery:
					{
						dictionary.Add("Label2", "4ukeyTool");
						GAMessageEx gAMessageEx = new GAMessageEx();
						gAMessageEx.EnumAction = GAAction.SuccessfulAnti;
						gAMessageEx.Labels = dictionary;
						GA.GetInstance().SendMessageToGA(gAMessageEx);
						break;
					}
					case ReiBoot.Enum.ProductFunction.Error1110:
					{
						dictionary.Add("Label2", "4ukeyTool");
						GAMessageEx gAMessageEx = new GAMessageEx();
						gAMessageEx.EnumAction = GAAction.Successful1110;
						gAMessageEx.Labels = dictionary;
						GA.GetInstance().SendMessageToGA(gAMessageEx);
						break;
					}
					}
				}, null);
			}
		}
		public RelayCommand UltdataCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					TSCommon.__nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(TSCommon.ProductLinkType.UltData, "UltData");
					GAAction enumAction;
					if (RepairSuccess)
					{
						// Unlike iCarefoneCommand, the success message here always carries Label0
						// Enter_Repair and the SuccessfulRepair action, whatever the current
						// function type.
						enumAction = GAAction.RepairSuccessToUltData003;
						Dictionary<string, string> dictionary = new Dictionary<string, string>();
						dictionary.Add("Label0", "Enter_Repair");
						dictionary.Add("Label1", ParamesMgr.CurParames.IsDeepRepair ? "DeepRe" : "StandRe");
						dictionary.Add("Label2", "ios Data Recovery");
						GAMessageEx gAMessageEx = new GAMessageEx();
						gAMessageEx.EnumAction = GAAction.SuccessfulRepair;
						gAMessageEx.Labels = dictionary;
						GA.GetInstance().SendMessageToGA(gAMessageEx);
					}
					else
					{
						enumAction = GAAction.RepairFailedToUltData003;
					}
					GAMessageEx gAMessageEx2 = new GAMessageEx();
					gAMessageEx2.EnumAction = enumAction;
					gAMessageEx2.Label = "";
					GA.GetInstance().SendMessageToGA(gAMessageEx2);
				}, null);
			}
		}
		/// <summary>
		/// Copies the outcome from RepairResultMgr and classifies it. Order matters: RepairSuccess
		/// must be set before UpdateResultTitle, which chooses between success and failure keys.
		/// The subscription added here is removed in OnDeactivate, so each activation is expected
		/// to be paired with a deactivation.
		/// </summary>
		public override void OnActivate()
		{
			LogHelper.WriteLog("RepairResultVM OnActivate");
			_lanSer.LanguageChangedEvent += new EventHandler<LanguageChangedEventArgs>(OnLanguageChanged);
			RepairSuccess = RepairResultMgr.Instance.IsSuccessed;
			RepairErrorCode = RepairResultMgr.Instance.ErrorCode;
			// Exact, case-sensitive comparison; any other wording of the message leaves the tip
			// hidden.
			Display1110Tip = string.Equals(RepairResultMgr.Instance.Message, "Error Code 1110");
			// These three properties are computed from shared state and never raise on their own,
			// so they are announced here.
			base.RaisePropertyChanged("IsResetDevice");
			base.RaisePropertyChanged("IsPreventDataRecovery");
			base.RaisePropertyChanged("IsDeepRepair");
			UpdateResultTitle();
			// FailType is chosen in priority order and is set even after a success. An available
			// update wins over everything else. Deep repairs and ResetDevice then split only on
			// 4013 with a non-Normal prior state. Example: a standard repair with code 68 gives
			// Standar68, while code 4013 with a Normal prior state misses the third branch and
			// ends at StandarUnknow.
			if (MenuCommands.HasNewVersion())
			{
				FailType = ReiBoot.Enum.RepairFailType.VersionBelow;
			}
			else if (ParamesMgr.CurParames.IsDeepRepair || ProductFunctionHelper.CurFunctionType == ReiBoot.Enum.ProductFunction.ResetDevice)
			{
				if (RepairErrorCode == 4013 && RepairResultMgr.Instance.DeviceStateBefoneRepair != DeviceState.Normal)
				{
					FailType = ReiBoot.Enum.RepairFailType.Deep4013;
				}
				else
				{
					FailType = ReiBoot.Enum.RepairFailType.DeepUnknow;
				}
			}
			else if ((RepairErrorCode == 4013 || RepairErrorCode == 268439554 || RepairErrorCode == 75 || RepairErrorCode == 14) && RepairResultMgr.Instance.DeviceStateBefoneRepair != DeviceState.Normal)
			{
				FailType = ReiBoot.Enum.RepairFailType.Standar4013;
			}
			else if (RepairErrorCode == 68)
			{
				FailType = ReiBoot.Enum.RepairFailType.Standar68;
			}
			else
			{
				FailType = ReiBoot.Enum.RepairFailType.StandarUnknow;
			}
			if (!RepairSuccess)
			{
				// Failures report the error code through GAHelper; the tool-guide flag is not
				// recomputed on this path.
				GAHelper.UploadRepairFailedGA(RepairErrorCode);
			}
			else
			{
				// A null firmware version object or an empty version string skips the check and
				// leaves the guide flag unchanged.
				string version = ParamesMgr.CurParames.CurrentDeviceFirmwareVersion?.Version;
				if (!string.IsNullOrEmpty(version))
				{
					Version ver = VersionHelper.VersionConvert(version);
					// Example: if VersionConvert yields 14.8, it compares below 15.0 and the guide
					// shows; 15.0 or any higher version hides it.
					ShowiCloudActivationLockRemovalToolGuide = ver < Version.Parse("15.0");
				}
			}
			base.OnActivate();
		}
		public override void OnDeactivate()
		{
			base.OnDeactivate();
			// Removing a new delegate for the same instance method detaches the one added in
			// OnActivate, since delegates compare by target and method.
			_lanSer.LanguageChangedEvent -= new EventHandler<LanguageChangedEventArgs>(OnLanguageChanged);
		}
		/// <summary>
		/// Always allows leaving this page.
		/// </summary>
		public bool CanNavigationBack()
		{
			return true;
		}
		/// <summary>
		/// Only the title is rebuilt on a language change.
		/// </summary>
		protected void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
		{
			UpdateResultTitle();
		}
		/// <summary>
		/// Maps the current function and outcome to a resource key and looks it up through
		/// Components.LanSer. Function types not listed leave the key empty, so ResultTitle keeps
		/// whatever value it held before.
		/// </summary>
		protected void UpdateResultTitle()
		{
			string text = string.Empty;
			switch (ProductFunctionHelper.CurFunctionType)
			{
			case ReiBoot.Enum.ProductFunction.RepairSystem:
			case ReiBoot.Enum.ProductFunction.RepairMac:
				// RepairSystem and RepairMac both split on IsDeepRepair, giving four possible
				// keys.
				if (IsDeepRepair)
				{
					text = (RepairSuccess ? "Deep_Repair_Completed" : "Deep_Repair_Failed");
				}
				else
				{
					text = (RepairSuccess ? "Standard_Repair_Completed" : "Standard_Repair_Failed");
				}
				break;
			case ReiBoot.Enum.ProductFunction.ResetDevice:
			case ReiBoot.Enum.ProductFunction.MacResetDevice:
				text = (RepairSuccess ? "Reset_Completed" : "Reset_System_Failed");
				break;
			case ReiBoot.Enum.ProductFunction.iOSUpgrade:
			case ReiBoot.Enum.ProductFunction.MacUpgrade:
			case ReiBoot.Enum.ProductFunction.iOSToBetaVersion:
				text = (RepairSuccess ? "Upgraded_successfully" : "Upgrade_failed");
				break;
			case ReiBoot.Enum.ProductFunction.iOSDowngrade:
			case ReiBoot.Enum.ProductFunction.MacDowngrade:
				text = (RepairSuccess ? "Downgraded_successfully" : "Downgrade_failed");
				break;
			case ReiBoot.Enum.ProductFunction.PreventDataRecovery:
				// PreventDataRecovery and Error1110 share the same failure key; only their success
				// keys differ.
				text = (RepairSuccess ? "antidata_recovery_repair_completed" : "System_Repair_Failed_");
				break;
			case ReiBoot.Enum.ProductFunction.Error1110:
				text = (RepairSuccess ? "1110_error_repaired_successfully" : "System_Repair_Failed_");
				break;
			}
			if (!string.IsNullOrEmpty(text))
			{
				ResultTitle = Components.LanSer.GetString(text);
			}
		}
	}
}
