/*
 * Defines one enumeration whose members name tracked actions and events, such as clicks, page
 * entries, download and repair outcomes, and purchase steps. Each member carries a
 * System.ComponentModel DescriptionAttribute holding a category string. Start and some members of
 * the "Path" category also carry MacAndiOSGAData(true). The type holds no logic of its own: code
 * that uses it reads a member's name, its numeric value or its attributes. Categories are not laid
 * out in one block each, and many members share a category, so a member's category has to be read
 * from its attribute and cannot be inferred from where its value falls.
 */
using System.ComponentModel;
using ReiBoot.Attributes;
namespace ReiBoot.Helper
{
	/// <summary>
	/// No member has an explicit value, so the compiler numbers them from 0 in declaration order:
	/// Start is 0, Close is 1, Apple_service_pop_up is 2, and each later member is one more than
	/// the member before it. Inserting, removing or reordering a member shifts the number of every
	/// member after it. This matters wherever a value is stored, sent or cast to an integer. Adding
	/// new members after the last one leaves every existing number unchanged. Renaming a member
	/// changes the text that Enum.ToString returns for it.
	/// </summary>
	public enum GAAction
	{
		/// <summary>
		/// Outside the "Path" category, Start is the only member that carries
		/// MacAndiOSGAData(true). A member's Description is read by reflection on its field, for
		/// example GetField("Start").GetCustomAttribute&lt;DescriptionAttribute&gt;().Description,
		/// which gives "CrashRate" here.
		/// </summary>
		[MacAndiOSGAData(true)]
		[Description("CrashRate")]
		Start,
		/// <summary>
		/// Attributes apply to one member only, so Close has the Description and nothing else.
		/// Asking its field for MacAndiOSGAData through GetCustomAttribute returns null.
		/// </summary>
		[Description("CrashRate")]
		Close,
		[Description("CrashRate")]
		Apple_service_pop_up,
		[Description("PC")]
		SysOS1,
		[Description("PC")]
		SysCountry,
		[Description("PC")]
		SysLanguage,
		[Description("PC")]
		iTunes,
		[Description("PC")]
		iTunesDriverVersion,
		[Description("PC")]
		iTunesDownloadStart,
		[Description("PC")]
		iTunesDSuccess,
		[Description("PC")]
		iTunes_download_stop,
		[Description("PC")]
		iTunes_download_failed,
		[Description("PC")]
		BeginInstall,
		[Description("PC")]
		iTunesInstallSuccess,
		[Description("PC")]
		iTunesVersion,
		[Description("PC")]
		iTunesDriver,
		[Description("PC")]
		USB_connect_success,
		[Description("PC")]
		AMD_service_start,
		[Description("PC")]
		iTunesDownloadStart_test,
		[Description("PC")]
		iTunesDownloadSuccess_test,
		[Description("Device")]
		SystemVersion,
		[Description("Device")]
		State,
		[Description("Device")]
		Type1,
		[Description("Device")]
		Model,
		[Description("Device")]
		start_connect,
		[Description("Device")]
		global_connect,
		[Description("FunctionSelect")]
		ClickiOSSystemRepair,
		[Description("FunctionSelect")]
		ClickEnterRcoveryMode,
		[Description("FunctionSelect")]
		ClickExitRecoveryMode,
		[Description("FunctionSelect")]
		ClickResetDevice,
		[Description("FunctionSelect")]
		ClickiOSSystemGuideline,
		[Description("FunctionSelect")]
		Click_Tools_Up,
		[Description("FunctionSelect")]
		Click_Tools_Down,
		[Description("FunctionSelect")]
		ClickMacOSSystemRepair,
		[Description("FunctionSelect")]
		click_downgrade,
		[Description("FunctionSelect")]
		Device_Chick,
		[Description("FunctionSelect")]
		HomeTime,
		[Description("EnterorExitRecovery")]
		ClickEnterAndExitMode,
		[Description("EnterorExitRecovery")]
		ConnectDeviceSituation,
		[Description("EnterorExitRecovery")]
		ClickEnterRecovery2,
		[Description("EnterorExitRecovery")]
		ClickExitRecovery2,
		[Description("EnterorExitRecovery")]
		EnterRecovery001,
		[Description("EnterorExitRecovery")]
		BeginEnterRecoveryMode,
		[Description("EnterorExitRecovery")]
		EnterRecoverySuccess001,
		[Description("EnterorExitRecovery")]
		ExitRecovery001,
		[Description("EnterorExitRecovery")]
		BeginExitRecovery,
		[Description("EnterorExitRecovery")]
		ExitRecoveryModeRegisterPrompt,
		[Description("EnterorExitRecovery")]
		ExitRecoverySuccess002,
		[Description("EnterorExitRecovery")]
		EnterConnectDeviceTips,
		[Description("EnterorExitRecovery")]
		EnterTrustTip,
		[Description("EnterorExitRecovery")]
		ExitConnectDeviceTips,
		/// <summary>
		/// The "Path" category starts here with ClickEnterFix at 51. A member with two stacked
		/// attributes has both found by reflection, whatever their order. Not every "Path" member
		/// has MacAndiOSGAData. ClickDeviceModel, click_fix_now, Device_is_connect and
		/// start_drive_install, which come next, carry only the Description.
		/// </summary>
		[MacAndiOSGAData(true)]
		[Description("Path")]
		ClickEnterFix,
		[Description("Path")]
		ClickDeviceModel,
		[Description("Path")]
		click_fix_now,
		[Description("Path")]
		Device_is_connect,
		[Description("Path")]
		start_drive_install,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		ClickFixType,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		EnterModePage_Type_Suc,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		EnterModePage,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_EnterFirmwarePage,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_EnterFirmwarePage_Type,
		/// <summary>
		/// R_FixNow_NoBuy through R_DownloadFirmwarePage carry only "Path". The attribute is set
		/// member by member and is never taken from neighbouring members.
		/// </summary>
		[Description("Path")]
		R_FixNow_NoBuy,
		[Description("Path")]
		R_FixNow10orBwlow,
		[Description("Path")]
		R_FixNow11,
		[Description("Path")]
		R_DownloadFirmwarePage,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_GetFirmwareVersionOK002,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		FirmwareVersion,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_DownloadPathBrowseButton,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_DownloadPathChange,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_SelectTheFirmware002,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_SelectTheFirmware007,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_ClickDownload,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_CopyTheFirmware002,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		ClickDownloadError,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_DownloadFirmware002,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_DownloadComplete002,
		/// <summary>
		/// DownloadFailednumber007 has no MacAndiOSGAData, while DownloadFailed007 further down in
		/// the same category does. These are two separate members with different values.
		/// </summary>
		[Description("Path")]
		DownloadFailednumber007,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_DownloadStop,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		NoEnoughDiskSpace,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		ConnectDeviceTips,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		NoPreDevice,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		FirmwareUnpakage,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		FirmwareUnpakageSuccess,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_FirmwareCheckSuccess003,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_FirmwareCheckTimeSha1,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_FirmwareCheckTimeMd5,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_FirmwareSituation,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		LimitRepair,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		LimitRepair_Buy_Type,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		EraseDeviceData,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		ifElseReset,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		IfElseDowngrade,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		DowngradeYesOrNo,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_StartRepairing003,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		StartRepairingSta007,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		StartRepairingPro007,
		/// <summary>
		/// RepairPackageVersion and StaRepairSuccess007 carry only "Path", while
		/// ProRepairSuccess007, StaRepairFailed007 and ProRepairFailed007 around them carry both
		/// attributes. A new "Path" member gets MacAndiOSGAData only if it is written on that
		/// member.
		/// </summary>
		[Description("Path")]
		RepairPackageVersion,
		[Description("Path")]
		StaRepairSuccess007,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		ProRepairSuccess007,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		StaRepairFailed007,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		ProRepairFailed007,
		/// <summary>
		/// R_RepairFailedTryagainButton has only the Description, between two groups of members
		/// that have both attributes.
		/// </summary>
		[Description("Path")]
		R_RepairFailedTryagainButton,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		HasExitFirmware,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_GetingFirmwareVersion002,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_GetFirmwareVersionOK002_Type,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_RepairNowButton002,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_RepairNowButton002_Type,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_FirmwareCheck002003,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		DownloadFailed007,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		ClickQuestion1,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		Stop_DownloadDuration,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		DownloadFailedMessage,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_DownloadDuration,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		DownloadTryAgain,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		FlashCode,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		FlashCodeEx,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		RepairSuccessStatue,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		RepairSituation,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		StaRepairSuccess007Situation,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		StaRepairFailed007Situation,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		ProRepairSuccess007Situation,
		/// <summary>
		/// RepairFailedToUltData003 through ReapirFailedToDFUGuide carry only "Path".
		/// MacAndiOSGAData resumes at ReapirFailedToInstruction. The misspelled names are the real
		/// identifiers, and Enum.ToString returns them unchanged.
		/// </summary>
		[Description("Path")]
		RepairFailedToUltData003,
		[Description("Path")]
		RepairSuccessToUltData003,
		[Description("Path")]
		RepairFailedToiCareFone003,
		[Description("Path")]
		RepairSuccessToiCareFone003,
		[Description("Path")]
		ReapirFailedToDFUGuide,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		ReapirFailedToInstruction,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		RepairSuccessTo4MeKey,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_RepairFailedContactsUS003,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		ProRepairFailed007Situation,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		StaRepairFailedToRecovery,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		ProRepairFailedToRecovery,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		RepairFailedTotryagain,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		RepairFailedToPro007,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		AisiFlashCode,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		AisiFlashCodeEx,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_TrustUnlock,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		R_RepairDuration,
		/// <summary>
		/// click_repair_iTunes is another "Path" member without MacAndiOSGAData. The members after
		/// it, up to click_return, have it again.
		/// </summary>
		[Description("Path")]
		click_repair_iTunes,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		connect_timeout_prompt,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		verify_unpakage,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		unpakage_failed,
		[MacAndiOSGAData(true)]
		[Description("Path")]
		click_return,
		/// <summary>
		/// From here to the end, no member carries MacAndiOSGAData. The "ResetDevice" category
		/// covers the next 13 members.
		/// </summary>
		[Description("ResetDevice")]
		ClickRepairSystem,
		[Description("ResetDevice")]
		ClickEnterResetMode,
		[Description("ResetDevice")]
		SelectHardReset,
		[Description("ResetDevice")]
		SelectQuickReset,
		[Description("ResetDevice")]
		DeviceNoConnect,
		[Description("ResetDevice")]
		DeviceNoConnectSituation,
		[Description("ResetDevice")]
		EnterResetGuide,
		[Description("ResetDevice")]
		SelectOneClickReset,
		[Description("ResetDevice")]
		OneClickReset_End_Code,
		[Description("ResetDevice")]
		OneClickReset_End_TimeOut,
		[Description("ResetDevice")]
		OneClickReset_State,
		[Description("ResetDevice")]
		Click6Introduction,
		[Description("ResetDevice")]
		click_backup_data,
		/// <summary>
		/// The "iOSGuideness" category covers the next 13 members. Click_4013 and
		/// Guideness_Click_1110 are plain identifiers, and their values come only from their
		/// position.
		/// </summary>
		[Description("iOSGuideness")]
		ClickEnterGuideness,
		[Description("iOSGuideness")]
		ClickEnterRecovery,
		[Description("iOSGuideness")]
		ClickEnterDFU,
		[Description("iOSGuideness")]
		ClickExitDFU,
		[Description("iOSGuideness")]
		MacOS_UP_DOWN,
		[Description("iOSGuideness")]
		MoreIssue,
		[Description("iOSGuideness")]
		Click_BackUp,
		[Description("iOSGuideness")]
		Click_4013,
		[Description("iOSGuideness")]
		Guideness_Click_1110,
		[Description("iOSGuideness")]
		iOS_Beta_UP,
		[Description("iOSGuideness")]
		Click_iTunes,
		[Description("iOSGuideness")]
		Click_Repair_OS,
		[Description("iOSGuideness")]
		Click_Rest_OS,
		/// <summary>
		/// "CrashInfoGet" is a different string from "CrashRate", which Start, Close and
		/// Apple_service_pop_up use. Grouping by Description keeps these as two categories.
		/// </summary>
		[Description("CrashInfoGet")]
		R_DeviceConnectBug,
		[Description("CrashInfoGet")]
		R_InitErrorCode,
		[Description("CrashInfoGet")]
		R_StoreiTunes_CopyFile_Error,
		[Description("CrashInfoGet")]
		R_InRecoveryModePointIsZero,
		[Description("CrashInfoGet")]
		R_OutRecoveryModePointIsZero,
		[Description("CrashInfoGet")]
		R_InRecoveryModeBug,
		[Description("CrashInfoGet")]
		R_OutRecoveryModeBug,
		/// <summary>
		/// The "UpgradeToProFrom" category uses short names such as Home, Menu, Repair and Reset.
		/// Each is its own member, separate from longer names elsewhere such as Homeclick,
		/// Click_Repair or ClickReset.
		/// </summary>
		[Description("UpgradeToProFrom")]
		Reigister,
		[Description("UpgradeToProFrom")]
		Home,
		[Description("UpgradeToProFrom")]
		Menu,
		[Description("UpgradeToProFrom")]
		Repair,
		[Description("UpgradeToProFrom")]
		Recovery,
		[Description("UpgradeToProFrom")]
		Reset,
		[Description("UpgradeToProFrom")]
		Reason_Buy,
		[Description("UpgradeToProFrom")]
		downgrade,
		[Description("UpgradeToProFrom")]
		MacOS_Repair,
		/// <summary>
		/// The "Register" category covers five members, from RegisterPrompt to Reason_Register.
		/// </summary>
		[Description("Register")]
		RegisterPrompt,
		[Description("Register")]
		RegisterSuccess,
		[Description("Register")]
		Source_RegisterSuccess,
		[Description("Register")]
		RegisterTimes,
		[Description("Register")]
		Reason_Register,
		/// <summary>
		/// "Develop" appears here and again at CreateDBFail, SqlError and DownStart. Code that
		/// collects the members of this category has to scan every member's attribute, because it
		/// cannot rely on a single range.
		/// </summary>
		[Description("Develop")]
		ReadyFirmwareVM_CheckRepairConditions,
		[Description("Develop")]
		ReadyFirmwareVM_ClosePage,
		[Description("Develop")]
		App_OnStartup,
		[Description("Develop")]
		App_OnStartup2,
		[Description("Develop")]
		DownloadErrorResult,
		[Description("Develop")]
		TestGAReport,
		/// <summary>
		/// The "ClickVideoGuide" category covers six members, from FixGuide to
		/// AisiGuideRecoveryVideo.
		/// </summary>
		[Description("ClickVideoGuide")]
		FixGuide,
		[Description("ClickVideoGuide")]
		FixingGuide,
		[Description("ClickVideoGuide")]
		Guide4013,
		[Description("ClickVideoGuide")]
		GuideRecoveryVideo,
		[Description("ClickVideoGuide")]
		GuideDFUVideo,
		[Description("ClickVideoGuide")]
		AisiGuideRecoveryVideo,
		[Description("ModeGuide")]
		open_recovery_guide_page,
		[Description("ModeGuide")]
		guide_enter_recovery_success,
		[Description("ModeGuide")]
		open_DFU_guide_page,
		[Description("ModeGuide")]
		guide_enter_DFU_success,
		[Description("ModeGuide")]
		click_untill_connect,
		[Description("ModeGuide")]
		click_start_countdown,
		/// <summary>
		/// The "Downgrade" category continues later with carriage_prompt_2 through
		/// depth_final_result_situation. "Mac_Downgrade" and "UpgradeDowngrade" are different
		/// strings and form their own categories.
		/// </summary>
		[Description("Downgrade")]
		open_downgrade,
		[Description("Downgrade")]
		click_Upgrade,
		[Description("Downgrade")]
		click_depth_downgrade,
		[Description("Downgrade")]
		Ud_firmware_Type,
		[Description("Downgrade")]
		num_firmware_Type,
		[Description("Downgrade")]
		Ud_firmware_Suc_Type,
		[Description("Downgrade")]
		num_firmware_Suc_Type,
		[Description("Downgrade")]
		standard_firmware_page_loaded,
		[Description("Downgrade")]
		depth_firmware_page_loaded,
		[Description("Downgrade")]
		start_Upgrade,
		[Description("Downgrade")]
		start_depth_downgrade,
		[Description("Downgrade")]
		standard_downgrade_success,
		[Description("Downgrade")]
		Upgrade_success,
		[Description("Downgrade")]
		standard_downgrade_failed,
		[Description("Downgrade")]
		standard_downgrade_failed_situation,
		[Description("Downgrade")]
		depth_downgrade_success,
		[Description("Downgrade")]
		depth_downgrade_success_situation,
		[Description("Downgrade")]
		depth_downgrade_failed,
		[Description("Downgrade")]
		depth_downgrade_failed_situation,
		[Description("Downgrade")]
		major_versions_prompt,
		[Description("Downgrade")]
		clear_data_prompt,
		[Description("Downgrade")]
		start_UD_Type,
		[Description("Downgrade")]
		Popup_UD_Type,
		/// <summary>
		/// The "Marketing_popup" category covers six members, from open_marketing_popup to
		/// RegistrationSuc_DiscountPopup.
		/// </summary>
		[Description("Marketing_popup")]
		open_marketing_popup,
		[Description("Marketing_popup")]
		click_marketing_popup,
		[Description("Marketing_popup")]
		DiscountStatus,
		[Description("Marketing_popup")]
		DiscountShop_Close,
		[Description("Marketing_popup")]
		BuyNow_DiscountPopup,
		[Description("Marketing_popup")]
		RegistrationSuc_DiscountPopup,
		/// <summary>
		/// ADB_ReiBoot is the only member with the "J_Production" Description.
		/// </summary>
		[Description("J_Production")]
		ADB_ReiBoot,
		/// <summary>
		/// The "Users_Action" category covers nine members, from Install_to_Buy to
		/// Start_Close_Time.
		/// </summary>
		[Description("Users_Action")]
		Install_to_Buy,
		[Description("Users_Action")]
		Buy_to_Login,
		[Description("Users_Action")]
		Install_to_Login,
		[Description("Users_Action")]
		Buy_Times,
		[Description("Users_Action")]
		Why_to_Buy,
		[Description("Users_Action")]
		Start_to_Login,
		[Description("Users_Action")]
		Start_to_Buy,
		[Description("Users_Action")]
		First_GA,
		[Description("Users_Action")]
		Start_Close_Time,
		[Description("Mac_Downgrade")]
		Up_Down,
		[Description("Mac_Downgrade")]
		Limit_Grade_Mac,
		[Description("Mac_Downgrade")]
		Start_Grade_Mac,
		[Description("Mac_Downgrade")]
		Success__Grade_Mac,
		[Description("Mac_Downgrade")]
		Fail_Grade_Mac,
		/// <summary>
		/// The "DeviceldentifiedRate" string and the names ldentiifyDeviceGaps_1 and
		/// Deviceldentified_App are spelled exactly as shown, and lookups by name or by category
		/// must match that spelling.
		/// </summary>
		[Description("DeviceldentifiedRate")]
		ldentiifyDeviceGaps_1,
		[Description("DeviceldentifiedRate")]
		DeviceManager_AppleDevice,
		[Description("DeviceldentifiedRate")]
		Deviceldentified_App,
		[Description("DriveDetection")]
		Device_Messager,
		[Description("DriveDetection")]
		Check_Action,
		[Description("Develop")]
		CreateDBFail,
		[Description("Develop")]
		SqlError,
		[Description("Develop")]
		DownStart,
		/// <summary>
		/// The "ShoppingCart" category covers five members, the last being ShoppingCartPage.
		/// </summary>
		[Description("ShoppingCart")]
		Buy_Month_Cart,
		[Description("ShoppingCart")]
		Buy_Year_Cart,
		[Description("ShoppingCart")]
		Buy_Lifetime_Cart,
		[Description("ShoppingCart")]
		Buy_Mpre_Cart,
		[Description("ShoppingCart")]
		ShoppingCartPage,
		/// <summary>
		/// "Trial Pack" is the only Description here that contains a space. Any key or label built
		/// from the category text will contain that space.
		/// </summary>
		[Description("Trial Pack")]
		TryOut_Window,
		[Description("Trial Pack")]
		Buy_Month_Try,
		[Description("Trial Pack")]
		Buy_Year_Try,
		[Description("Trial Pack")]
		Buy_Try,
		[Description("Exit_Activity")]
		Exit_Activity_Window,
		[Description("Exit_Activity")]
		Buy_Exit,
		[Description("Exit_Activity")]
		Close_Exit,
		/// <summary>
		/// "SysRepair" is split across several blocks: these three members, BeginRepair through
		/// FailRepair after the "DownloadRom" block, Enter_Repair through RailureRepair, and the
		/// final block from StartRepairingPro008 to ItunesEnd. Pairs such as EnterRepair and
		/// Enter_Repair share the category but are distinct members with distinct values.
		/// </summary>
		[Description("SysRepair")]
		EnterRepair,
		[Description("SysRepair")]
		EnterDownload,
		[Description("SysRepair")]
		ClickRepair,
		/// <summary>
		/// "DownloadRom" and the later "RomDownload" are different strings, so they group as two
		/// separate categories even though their members have similar names.
		/// </summary>
		[Description("DownloadRom")]
		BeginDownload,
		[Description("DownloadRom")]
		SuccDownload,
		[Description("DownloadRom")]
		FailDownload,
		[Description("SysRepair")]
		BeginRepair,
		[Description("SysRepair")]
		SuccRepair,
		[Description("SysRepair")]
		FailRepair,
		/// <summary>
		/// The "AbnormalClose" category holds ReibootStart, ReibootClose and Trustpopup. These are
		/// separate from Start and Close, which use "CrashRate".
		/// </summary>
		[Description("AbnormalClose")]
		ReibootStart,
		[Description("AbnormalClose")]
		ReibootClose,
		[Description("AbnormalClose")]
		Trustpopup,
		/// <summary>
		/// The "FunctionClick" category covers Homeclick and Moreclick here, and continues later
		/// with HomeBlankBtn1 and HomeBlankBtn2.
		/// </summary>
		[Description("FunctionClick")]
		Homeclick,
		[Description("FunctionClick")]
		Moreclick,
		[Description("SysRepair")]
		Enter_Repair,
		[Description("SysRepair")]
		Click_Repair,
		[Description("SysRepair")]
		Begin_Repair,
		[Description("SysRepair")]
		Succ_Repair,
		[Description("SysRepair")]
		Fail_Repair,
		[Description("SysRepair")]
		SuccessfulRepair,
		[Description("SysRepair")]
		RailureRepair,
		/// <summary>
		/// The "RecoveryMode" category pairs a click member with its succeed and fail members, once
		/// for the begin action and once for the exit action.
		/// </summary>
		[Description("RecoveryMode")]
		ClickRecoverBegin,
		[Description("RecoveryMode")]
		RecoverBeginSucceed,
		[Description("RecoveryMode")]
		RecoverBeginFail,
		[Description("RecoveryMode")]
		ClickRecoverExit,
		[Description("RecoveryMode")]
		RecoverExitSucceed,
		[Description("RecoveryMode")]
		RecoverExitFail,
		/// <summary>
		/// The "OneClickReset" category covers four members, from ClickReset to ResetFail. Its
		/// string differs from the "ResetDevice" category used earlier.
		/// </summary>
		[Description("OneClickReset")]
		ClickReset,
		[Description("OneClickReset")]
		BeginReset,
		[Description("OneClickReset")]
		ResetSucceed,
		[Description("OneClickReset")]
		ResetFail,
		/// <summary>
		/// The "UpgradeDowngrade" category has these four members and continues later with
		/// iOS_Upgrade and iOS_Downgrade.
		/// </summary>
		[Description("UpgradeDowngrade")]
		ClickUpgrade_Downgrade,
		[Description("UpgradeDowngrade")]
		BeginUpgrade_Downgrade,
		[Description("UpgradeDowngrade")]
		SucceedUpgrade_Downgrade,
		[Description("UpgradeDowngrade")]
		FailUpgrade_Downgrade,
		[Description("ClickModePage")]
		ModePage,
		[Description("ClickModePage")]
		ModePageClick,
		[Description("ClickModePage")]
		ModeSucceed,
		[Description("ClickModePage")]
		ModeConnect,
		[Description("ClickiTunesRepair")]
		iTunesClick,
		[Description("ClickiTunesRepair")]
		RepairConnect,
		[Description("RomDownload")]
		Begin_Download,
		[Description("RomDownload")]
		Succ_Download,
		[Description("RomDownload")]
		Fail_Download,
		[Description("RomDownload")]
		Suspend_Download,
		/// <summary>
		/// The "RomDetection" category continues later with VerifyTimeBySha1 and VerifyTimeByMd5.
		/// </summary>
		[Description("RomDetection")]
		Rom_Detection,
		[Description("RomDetection")]
		BeginDetection,
		[Description("RomDetection")]
		DetectionSucceed,
		[Description("RomDetection")]
		DetectionDefeated,
		[Description("RomDetection")]
		DecompressionSucceed,
		[Description("RomDetection")]
		DecompressionDefeated,
		[Description("BuySubscription")]
		TryWindow,
		[Description("BuySubscription")]
		TryWindowClick,
		[Description("BuySubscription")]
		BuySkip,
		[Description("BuySubscription")]
		RegisteredSucceed,
		/// <summary>
		/// RepairStatistics is the only member with the "AnomalyStatistics" Description.
		/// </summary>
		[Description("AnomalyStatistics")]
		RepairStatistics,
		[Description("Moremodules")]
		language,
		[Description("Moremodules")]
		BuyNow,
		[Description("Moremodules")]
		Support,
		[Description("Moremodules")]
		OpenLog,
		[Description("Moremodules")]
		UserGuide,
		[Description("Moremodules")]
		CheckForUpdates,
		[Description("Moremodules")]
		About,
		/// <summary>
		/// The "AntiRepair" category covers seven members, from Enter_AntiRepair to
		/// Fail_AntiRepair.
		/// </summary>
		[Description("AntiRepair")]
		Enter_AntiRepair,
		[Description("AntiRepair")]
		Click_AntiRepair,
		[Description("AntiRepair")]
		Click_Antidata,
		[Description("AntiRepair")]
		Begin_AntiRepair,
		[Description("AntiRepair")]
		Succ_AntiRepair,
		[Description("AntiRepair")]
		SuccessfulAnti,
		[Description("AntiRepair")]
		Fail_AntiRepair,
		/// <summary>
		/// In the "Error1110" category, 1110 is part of the identifiers and has no effect on the
		/// members' values.
		/// </summary>
		[Description("Error1110")]
		Enter_1110,
		[Description("Error1110")]
		Click_1110,
		[Description("Error1110")]
		Begin_1110,
		[Description("Error1110")]
		Succ_1110,
		[Description("Error1110")]
		Successful1110,
		[Description("Error1110")]
		Fail_1110,
		/// <summary>
		/// The "Hotfix" category covers nine members, from GetJsonFileStart to VersionCheck.
		/// </summary>
		[Description("Hotfix")]
		GetJsonFileStart,
		[Description("Hotfix")]
		GetJsonFileFinish,
		[Description("Hotfix")]
		DownHotfixZip,
		[Description("Hotfix")]
		DownHotfixZipFinish,
		[Description("Hotfix")]
		CheckZipIntegrity,
		[Description("Hotfix")]
		CheckUnzipResult,
		[Description("Hotfix")]
		CheckReplaceResult,
		[Description("Hotfix")]
		HotFixCheck,
		[Description("Hotfix")]
		VersionCheck,
		[Description("Renewal_Update_Popup")]
		Trigger_Renewal_Update_Popup,
		[Description("Renewal_Update_Popup")]
		Click_Claim_Now,
		[Description("Renewal_Update_Popup")]
		Close_Renewal_Update_Popup,
		/// <summary>
		/// TapBkupRestore_m belongs to "FunctionSelect", while TapBkupRestore, declared right after
		/// it, belongs to "BkupFlow". The two names are close, but they are separate members in
		/// separate categories.
		/// </summary>
		[Description("FunctionSelect")]
		TapBkupRestore_m,
		[Description("BkupFlow")]
		TapBkupRestore,
		[Description("BkupFlow")]
		TapBkup,
		[Description("BkupFlow")]
		UserReged_B,
		[Description("BkupFlow")]
		UserUnreg_B,
		[Description("BkupFlow")]
		DevConnErr_B,
		[Description("BkupFlow")]
		DevReady_B,
		[Description("BkupFlow")]
		EnterDataPage,
		[Description("BkupFlow")]
		TapStartBkup,
		[Description("BkupFlow")]
		PwdReady,
		[Description("BkupFlow")]
		BkupPwdSet,
		[Description("BkupFlow")]
		StartBkup,
		[Description("BkupFlow")]
		LockPwdPrompt,
		[Description("BkupFlow")]
		BkupDone,
		/// <summary>
		/// UserUnreg_R and DevConnErr_R start "RestoreFlow", but CheckiOS13 and BkupFail after them
		/// return to "BkupFlow". The two flows interleave by value.
		/// </summary>
		[Description("RestoreFlow")]
		UserUnreg_R,
		[Description("RestoreFlow")]
		DevConnErr_R,
		[Description("BkupFlow")]
		CheckiOS13,
		[Description("BkupFlow")]
		BkupFail,
		[Description("RestoreFlow")]
		TapRestore,
		[Description("RestoreFlow")]
		UserReged_R,
		[Description("RestoreFlow")]
		DevReady_R,
		[Description("RestoreFlow")]
		BkupValid,
		[Description("RestoreFlow")]
		VersionMismatch,
		[Description("RestoreFlow")]
		FMiPhoneOff,
		[Description("RestoreFlow")]
		BkupUnlocked,
		[Description("RestoreFlow")]
		DataRestore,
		[Description("RestoreFlow")]
		RestoreDone,
		[Description("RestoreFlow")]
		RestoreFail,
		/// <summary>
		/// The "BkupImport" category covers three members: StartImport, ImportDone and ImportFail.
		/// </summary>
		[Description("BkupImport")]
		StartImport,
		[Description("BkupImport")]
		ImportDone,
		[Description("BkupImport")]
		ImportFail,
		[Description("FunctionClick")]
		HomeBlankBtn1,
		[Description("FunctionClick")]
		HomeBlankBtn2,
		/// <summary>
		/// These two members extend the "UpgradeDowngrade" category begun at
		/// ClickUpgrade_Downgrade.
		/// </summary>
		[Description("UpgradeDowngrade")]
		iOS_Upgrade,
		[Description("UpgradeDowngrade")]
		iOS_Downgrade,
		[Description("Downgrade")]
		carriage_prompt_2,
		[Description("Downgrade")]
		UpdatePageDownloadStatus,
		[Description("Downgrade")]
		ContinueDowngradePageDownloadStatus,
		[Description("Downgrade")]
		standard_downgrade_success_situation,
		[Description("Downgrade")]
		standard_end_situation,
		[Description("Downgrade")]
		standard_final_result_situation,
		[Description("Downgrade")]
		depth_end_situation,
		[Description("Downgrade")]
		depth_final_result_situation,
		[Description("RomDetection")]
		VerifyTimeBySha1,
		[Description("RomDetection")]
		VerifyTimeByMd5,
		/// <summary>
		/// This is the last "SysRepair" block. Its members have the highest values in the
		/// enumeration, and that value order stays fixed only as long as nothing is inserted before
		/// them.
		/// </summary>
		[Description("SysRepair")]
		StartRepairingPro008,
		[Description("SysRepair")]
		R_RepairSuccess004,
		[Description("SysRepair")]
		R_DeepSuccess008,
		[Description("SysRepair")]
		AppGuideRepairResult,
		[Description("SysRepair")]
		itunesRepairResult,
		[Description("SysRepair")]
		AppGuideStadardRepairResultOSModel,
		[Description("SysRepair")]
		iTunesStadardRepairResultOSModel,
		[Description("SysRepair")]
		iA4HasInvokeWithScenario,
		[Description("SysRepair")]
		ItunesHasInvokeWithScenario,
		[Description("SysRepair")]
		iA4End,
		/// <summary>
		/// ItunesEnd is the final member, and the comma after it is permitted. New members added
		/// after it receive the next values without changing any existing member's number.
		/// </summary>
		[Description("SysRepair")]
		ItunesEnd,
	}
}
