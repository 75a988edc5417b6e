/*
 * Sends the user into a product function chosen by a FunctionModel value. EnterFunction first
 * reports the entry through UploadGAWithEnterFunction. It then either hands one of three functions
 * to iTunesFixHelper or GuideHelper and returns, or it records the matching ProductFunction in
 * ProductFunctionHelper.CurFunctionType via TypeConverter and navigates to the pages from
 * GetFunctionPages. TypeConverter and IsMainFunction both read
 * FunctionConfigMgr.Instance.MainFunctions to tell functions listed on the main view from the
 * rest. UploadGAWithEnterFunction, TypeConverter and GetFunctionPages each throw for any value
 * they do not list, so a new FunctionModel needs a case in all three.
 */
using System;
using System.Collections.Generic;

using AppService.Component;
using AppService.VVM;

using iTunesRepairCommon.Helpers;

using System.Windows;
using ReiBoot.Enum;
using ReiBoot.Manager;
using ReiBoot.Models;

using ReiBoot.ViewModel;

namespace ReiBoot.Helper
{
    static class FunctionsHelper
    {
        public static FunctionModel CurFunctionModel = FunctionModel.None;

        public static void EnterFunction(FunctionModel fm)
        {
            // Reporting runs before any navigation, and its default case throws, so an unlisted
            // value stops here before anything else happens.
            UploadGAWithEnterFunction(fm);
            switch (fm)
            {
                // These three return before TypeConverter runs, so
                // ProductFunctionHelper.CurFunctionType keeps its earlier value for them.
                case FunctionModel.iTunesRepair:    // 修复Itunes
                    iTunesFixHelper.ShowiTunesFixWindow(Application.Current.MainWindow, Components.LanSer.CurrentInfo.Culture, Components.AppConfig.Name);
                    return;
                case FunctionModel.BackupAndRestore:
                    GuideHelper.GuideBackup();
                    return;
                case FunctionModel.RemoveScreenLock:
                    GuideHelper.GuidUnlocker();
                    return;
                default:
                    {
                        // Extra work for a few functions before the shared path: two send a click
                        // message, and Repair4013 turns on deep repair in ParamesMgr.CurParames
                        // before any page is opened.
                        switch (fm)
                        {
                            case FunctionModel.MacOSRepair:
                                GA.GetInstance().SendMessageToGA(
                                    new GAMessageEx() { EnumAction = GAAction.Click_Repair_OS, Label= string.Empty });
                                break;
                            case FunctionModel.Mac_DeviceReset:
                                GA.GetInstance().SendMessageToGA(
                                    new GAMessageEx() { EnumAction = GAAction.Click_Rest_OS, Label= string.Empty });
                                break;
                            case FunctionModel.Repair4013:
                                // 开启深度修复
                                ParamesMgr.CurParames.IsDeepRepair = true;
                                break;
                        }

                        // Set before navigating, so CurFunctionType is already updated when
                        // NavigationHelper.GoToPage is called.
                        ProductFunctionHelper.CurFunctionType = TypeConverter(fm); // 记录当前功能类型

                        // 获得对应的page地址
                        List<string> pages = GetFunctionPages(fm);
                        // Some functions navigate inside GetFunctionPages and get back an empty
                        // list, so this loop does nothing for them; every other case returns
                        // exactly one page.
                        foreach (var page in pages)
                        {
                            NavigationHelper.GoToPage(page);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps a ProductFunction to its FunctionModel and reports whether that model is set up as
        /// a main function. A ProductFunction outside the six mapped groups counts as main without
        /// a lookup. Example: iOSDowngrade maps to iOS_UP_And_Down and is true only if
        /// MainFunctions has an entry with that FunctionName.
        /// </summary>
        public static bool IsMainFunction(ProductFunction pf)
        {
            FunctionModel fm = FunctionModel.None;
            switch (pf)
            {
                case ProductFunction.RepairMac:
                    fm = FunctionModel.MacOSRepair;
                    break;
                case ProductFunction.ResetDevice:
                    fm = FunctionModel.DeviceReset;
                    break;
                case ProductFunction.iOSUpgrade:
                case ProductFunction.iOSDowngrade:
                    fm = FunctionModel.iOS_UP_And_Down;
                    break;
                case ProductFunction.MacUpgrade:
                case ProductFunction.MacDowngrade:
                    fm = FunctionModel.Mac_UP_And_Down;
                    break;
                case ProductFunction.iOSToBetaVersion:
                    fm = FunctionModel.iOS_BetaDetection;
                    break;
                case ProductFunction.MacResetDevice:
                    fm = FunctionModel.Mac_DeviceReset;
                    break;
            }
            if (fm == FunctionModel.None)
            {
                // 不在这两种情况下，不需要判断，直接返回
                return true;
            }
            // This is the same linear scan as CheckIsInMainView; if MainFunctions is empty, every
            // mapped function gives false.
            foreach (var item in FunctionConfigMgr.Instance.MainFunctions)
            {
                if (item.FunctionName == fm)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a FunctionModel to the ProductFunction recorded for it. The tool-style models
        /// (iTunesRepair, Box_FixFunc, BackupAndRestore, RemoveScreenLock, MoreTool) map to
        /// MainWindows when they appear in MainFunctions and to MoreTool otherwise. Every other
        /// listed model has a fixed target, and an unlisted one such as None throws.
        /// </summary>
        private static ProductFunction TypeConverter(FunctionModel fm)
        {
            ProductFunction ret = ProductFunction.MainWindows;
            bool isInMainView = CheckIsInMainView(fm);
            switch (fm)
            {
                case FunctionModel.iTunesRepair:
                case FunctionModel.Box_FixFunc: // 盒子修复
                case FunctionModel.BackupAndRestore:
                case FunctionModel.RemoveScreenLock:
                case FunctionModel.MoreTool:
                    ret = isInMainView ? ProductFunction.MainWindows : ProductFunction.MoreTool;
                    break;
                case FunctionModel.DeviceReset:
                    ret = ProductFunction.ResetDevice;
                    break;
                case FunctionModel.iOS_BetaDetection:
                    ret = ProductFunction.iOSToBetaVersion;
                    break;
                case FunctionModel.iOS_UP_And_Down:
                    ret = ProductFunction.iOSUpgrade;
                    break;
                case FunctionModel.MacOSRepair:
                    ret = ProductFunction.RepairMac;
                    break;
                case FunctionModel.Mac_UP_And_Down:
                    ret = ProductFunction.MacUpgrade;
                    break;
                case FunctionModel.Mac_DeviceReset:
                    ret = ProductFunction.MacResetDevice;
                    break;
                case FunctionModel.Repair4013:
                    ret = ProductFunction.RepairSystem;
                    break;
                case FunctionModel.PreventDataRecovery:
                    ret = ProductFunction.PreventDataRecovery;
                    break;
                case FunctionModel.Error1110:
                    ret = ProductFunction.Error1110;
                    break;
                case FunctionModel.Backup_Restore:
                    ret = ProductFunction.Backup;
                    break;
                default:
                    throw new Exception(string.Format("未处理的枚举类型{0}", fm));
            }
            return ret;
        }

        /// <summary>
        /// 获得对应的页面列表
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        private static List<string> GetFunctionPages(FunctionModel fm)
        {
            List<string> pages = new List<string>();
            switch (fm)
            {
                // Each case that returns a page adds exactly one path, and views are shared:
                // DeviceResetMainView serves DeviceReset and Mac_DeviceReset, and
                // ConnectDeviceView serves iOS_BetaDetection and Repair4013.
                case FunctionModel.iOS_UP_And_Down:
                case FunctionModel.Mac_UP_And_Down:
                case FunctionModel.MacOSRepair:
                    pages.Add("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml");
                    break;
                case FunctionModel.DeviceReset:
                    pages.Add("/ReiBoot;component/View/DeviceReset/DeviceResetMainView.xaml");
                    break;
                case FunctionModel.iOS_BetaDetection:
                    pages.Add("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml");
                    break;
                case FunctionModel.Box_FixFunc:
                    pages.Add("/ReiBoot;component/View/ProblemGuide/AllGuideView.xaml");
                    break;
                case FunctionModel.Mac_DeviceReset:
                    pages.Add("/ReiBoot;component/View/DeviceReset/DeviceResetMainView.xaml");
                    break;
                case FunctionModel.Repair4013:
                    pages.Add("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml");
                    break;
                // EnterFunction returns before calling this for these three, so the throw fires
                // only if the method is called for them some other way.
                case FunctionModel.iTunesRepair:
                case FunctionModel.BackupAndRestore:
                case FunctionModel.RemoveScreenLock:
                    throw new Exception("iTunesRepair 不用界面跳转，弹窗形式");
                // From here on each case navigates by itself and returns an empty list, so
                // EnterFunction's loop opens no further page.
                case FunctionModel.MoreTool:
                    NavigationHelper.GoToPage("/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml");
                    break;
                case FunctionModel.PreventDataRecovery:
                    NavigationHelper.GoToPage("/ReiBoot;component/View/PreventDataRecovery/PreventDataMainView.xaml");
                    break;
                case FunctionModel.Error1110:
                    // Deep repair is switched on before the connect page is opened, as
                    // EnterFunction does for Repair4013.
                    ParamesMgr.CurParames.IsDeepRepair = true;
                    NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml");
                    break;
                case FunctionModel.Backup_Restore:   // 备份和还原
                    NavigationHelper.GoToPage("/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml");
                    break;
                default:
                    throw new Exception(string.Format("未处理的枚举类型{0}", fm));
            }
            return pages;
        }

        /// <summary>
        /// 进入功能时上传GA
        /// </summary>
        /// <param name="fm"></param>
        private static void UploadGAWithEnterFunction(FunctionModel fm)
        {
            Dictionary<string, string> labels = new Dictionary<string, string>();
            string deviceState = string.Empty;
            switch (fm)
            {
                case FunctionModel.iOS_UP_And_Down:
                    //GA11
                    GAHelper.UploadFirstEnterFunctionAtMain("iOSUp_Down");

                    labels.Add("Label1", "Upgrade_Downgrade");
                    labels.Add("Label6", GAHelper.State);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Homeclick, Labels = labels }); //GA01

                    deviceState = string.Empty;
                    // States other than the four listed leave deviceState empty, and that empty
                    // string is sent as the label.
                    switch (DeviceManager.Instance.CurrentDevice.State)
                    {
                        case DeviceState.NoDevice:
                            deviceState = "no_device";
                            break;
                        case DeviceState.Normal:
                            deviceState = "normal";
                            break;
                        case DeviceState.DFU:
                            deviceState = "DFU";
                            break;
                        case DeviceState.Recovery:
                            deviceState = "recovery";
                            break;
                    }
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.click_downgrade, Label = deviceState }); //GA41?
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.open_downgrade, Label = string.Empty }); //GA41?

                    // labels still holds Label1 and Label6, so this message carries all three
                    // keys.
                    labels.Add("Label0", "Home_ClickUpgrade_downgrade");
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickUpgrade_Downgrade, Labels = labels }); // GA42
                    break;
                case FunctionModel.DeviceReset:
                    //GA
                    labels.Add("Label1", "Reset_Click");
                    labels.Add("Label6", GAHelper.State);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Homeclick, Labels = labels }); //GA01
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickResetDevice, Label = string.Empty }); //GA23
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickEnterResetMode, Label = string.Empty }); // GA24
                                                                                                                                            // 第一次首页进入烧录功能上传
                    GAHelper.UploadFirstEnterFunctionAtMain("Reset");

                    // These keys go into the same dictionary, so ClickReset carries Label1,
                    // Label6, Label7 and Label5. The ?. operators turn a null CurrentDevice into
                    // null values.
                    labels.Add("Label7", DeviceManager.Instance.CurrentDevice?.DeviceType);
                    labels.Add("Label5", DeviceManager.Instance.CurrentDevice?.OSVersion);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickReset, Labels = labels }); //GA25
                    break;
                case FunctionModel.iOS_BetaDetection:
                    // GA
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.iOS_Beta_UP, Label = string.Empty }); //GA41
                    labels.Add("Label0", "Moreclick_Explorebeta");
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickUpgrade_Downgrade, Labels = labels }); //GA42
                    break;
                case FunctionModel.Mac_UP_And_Down:
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.MacOS_UP_DOWN, Label = string.Empty }); //GA53
                    break;
                case FunctionModel.iTunesRepair:
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Click_iTunes, Label = string.Empty });
                    break;
                case FunctionModel.MacOSRepair:
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickMacOSSystemRepair, Label = string.Empty }); //GA03
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickEnterFix, Label = string.Empty }); //GA04
                    // 第一次首页进入烧录功能上传
                    GAHelper.UploadFirstEnterFunctionAtMain("FixMac");
                    break;
                // Mac_DeviceReset's click message is sent from EnterFunction instead; the other
                // two send nothing at all.
                case FunctionModel.BackupAndRestore:
                case FunctionModel.RemoveScreenLock:
                case FunctionModel.Mac_DeviceReset:
                    break;
                case FunctionModel.Repair4013:
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Click_4013, Label = string.Empty });
                    break;
                case FunctionModel.MoreTool:
                    //GA IssueBox
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.MoreIssue, Label = string.Empty }); //GA41
                    break;
                case FunctionModel.Box_FixFunc:
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Click_BackUp, Label = string.Empty }); //GA41
                    break;
                case FunctionModel.PreventDataRecovery:
                    //GA
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickiOSSystemGuideline, Label = string.Empty }); //GA11
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickEnterGuideness, Label = string.Empty }); //GA12

                    // 第一次首页进入烧录功能上传
                    GAHelper.UploadFirstEnterFunctionAtMain("ToolBox");
                    //第一次进入的时候记录触发时间
                    GAHelper.SendHomeTimeGA("MoreTools");

                    labels.Add("Label1", "More_Buttons");
                    labels.Add("Label6", GAHelper.State);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Homeclick, Labels = labels }); //GA01

                    break;
                case FunctionModel.Error1110:
                    //GA
                    labels.Add("Label1", "AntidataRecovery");
                    labels.Add("Label6", GAHelper.State);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Homeclick, Labels = labels }); //GA01

                    // A fresh dictionary, so Enter_AntiRepair goes out with no labels instead of
                    // the Homeclick ones.
                    labels = new Dictionary<string, string>();
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Enter_AntiRepair, Labels = labels }); // GA431
                    break;
                case FunctionModel.iOS_1110_Repair:
                    // GA
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Guideness_Click_1110, Label = string.Empty });
                    labels.Add("Label1", "RepairError1110");
                    labels.Add("Label6", GAHelper.State);
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Homeclick, Labels = labels }); //GA01

                    // Enter_1110 goes out with Labels set to null, not to an empty dictionary.
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Enter_1110, Labels = null });
                    break;
                case FunctionModel.Backup_Restore:    // 进入备份还原
                    labels.Add("Label1", "TapBkupRestore");
                    labels.Add("Label6", GAHelper.State);
                    // TapBkupRestore gets its own dictionary holding only Label0, separate from
                    // the Homeclick labels.
                    var dicLabels = new Dictionary<string, string>();
                    dicLabels.Add("Label0", "HomePage");
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Homeclick, Labels = labels }); //GA01

                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.TapBkupRestore_m, Label = string.Empty });
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.TapBkupRestore, Labels = dicLabels });
                    break;
                default:
                    throw new Exception(string.Format("未处理的枚举类型{0}", fm));
            }
        }

        /// <summary>
        /// 检查是否为主页面底部功能模块
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        private static bool CheckIsInMainView(FunctionModel fm)
        {
            // Linear scan for an entry whose FunctionName equals fm; false when MainFunctions has
            // none.
            bool isInMainView = false;
            foreach (FunctionData item in FunctionConfigMgr.Instance.MainFunctions)
            {
                if (fm == item.FunctionName)
                {
                    isInMainView = true;
                    break;
                }
            }
            return isInMainView;
        }
    }
}
