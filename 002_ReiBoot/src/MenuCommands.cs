/*
 * Static members that the program's WPF menus and buttons bind to, mostly as commands. Each
 * command property builds a new RelayCommand every time it is read, and none of them keeps state
 * in this class. When a command runs, it reads what it needs from singletons, Components or the
 * IoC container. Many commands send a GA analytics event before handing off to a shared helper,
 * such as the dialog manager, the updater, a link jumper, the feedback dialog or explorer. The
 * update paths read the current culture from Components.LanSer, and GetLanguageType turns it into
 * the updater's LanguageType.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using TS.Common;
using TS.UI.Presentations;
using ResourcesStoreOld = ReiBoot.Properties.Resources;
using AppService.Component;
using ReiBoot.Dialog;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.ViewModels;
using Application = System.Windows.Application;
using AppService.Core;
using TS.Framework;
using System.Collections.Generic;
using CommonRegister.Helpers;
using System.Windows.Media;
using TS.Common.RenewBuy;
using UpdateCom.Helpers;
using iTunesRepairCommon.Helpers;
using TSCommon;
using WPFAssets.Helpers;

namespace ReiBoot
{
    public static class MenuCommands
    {
        /// <summary>
        /// Reads through to AppConfig on every access, so it reflects whatever brand AppConfig
        /// holds at that moment.
        /// </summary>
        public static string Brand => Components.AppConfig.Brand;
        /// <summary>
        /// Sends an About event with an empty label set, then opens AboutDialog through
        /// DialogManager; the command parameter is ignored.
        /// </summary>
        public static RelayCommand MenuAboutCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    Dictionary<string, string> labels = new Dictionary<string, string>();
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.About,
                        Labels = labels
                    });
                    DialogManager.ShowDialog<AboutDialog>();
                });
            }
        }

        /// <summary>
        /// Automatic check, as opposed to the user-triggered menu check below. It passes the
        /// current UI culture's language and product id, with the main window as owner.
        /// </summary>
        public static void AutoCheckUpdate()
        {
            // The product id and the UI culture are looked up at call time. MenuUpgradeCommand
            // passes the same pair to the menu-triggered check.
            int pid = TSCommonHelper.Instance().GetPID();
            UpdaterHelper.CheckUpdateWithAutoCheck(GetLanguageType(Components.LanSer.CurrentInfo.Culture), pid, Application.Current.MainWindow);
        }

        /// <summary>
        /// The updater's language for the program's culture: Chinese by its region, the updater's
        /// other languages by their two-letter name, English for any language the updater lacks.
        /// </summary>
        public static LanguageType GetLanguageType(CultureInfo culture)
        {
            switch (culture.TwoLetterISOLanguageName)
            {
                case "zh":
                    // Only the exact name zh-TW, in any letter case, gives CNTaiWan. zh-CN, zh-HK
                    // and the neutral zh culture all give Chinese.
                    return culture.Name.Equals("zh-TW", StringComparison.OrdinalIgnoreCase) ? LanguageType.CNTaiWan : LanguageType.Chinese;
                case "it":
                    return LanguageType.Italian;
                case "pt":
                    return LanguageType.Portuguese;
                case "ja":
                    return LanguageType.Japanese;
                case "ru":
                    return LanguageType.Russian;
                case "fr":
                    return LanguageType.French;
                case "de":
                    return LanguageType.German;
                case "es":
                    return LanguageType.Spanish;
                case "ar":
                    return LanguageType.Arabic;
                // For example, Korean ("ko") or the invariant culture ("iv") matches none of the
                // cases above, so it gets English.
                default:
                    return LanguageType.English;
            }
        }
        /// <summary>
        /// Forwards to TSCommonHelper.IsCanUpdate; this class does no version comparison of its
        /// own.
        /// </summary>
        public static bool HasNewVersion()
        {
            return TSCommonHelper.Instance().IsCanUpdate();
        }

        /// <summary>
        /// Sends a CheckForUpdates event first, then starts the user-triggered check.
        /// </summary>
        public static RelayCommand MenuUpgradeCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    Dictionary<string, string> labels = new Dictionary<string, string>();
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.CheckForUpdates,
                        Labels = labels
                    });
                    int pid = TSCommonHelper.Instance().GetPID();
                    // Passes the same language, pid and owner window as AutoCheckUpdate, but goes
                    // through CheckUpdateWithMenu instead of the automatic entry point.
                    UpdaterHelper.CheckUpdateWithMenu(GetLanguageType(Components.LanSer.CurrentInfo.Culture), pid, Application.Current.MainWindow);
                });
            }
        }

        public static List<LanguageItemInfo> Languages
        {
            get
            {
                // In the designer the IoC container is not touched, so bindings there receive null
                // instead of a list.
                if (!Execute.InDesignMode)
                {
                    return IoC.Get<ILanguageService>().Languages;
                }
                return null;
            }
        }

        public static RelayCommand MenuChangeLanguageCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // A parameter that is not a LanguageItemInfo, null included, makes the whole
                    // command do nothing: no culture change and no event.
                    LanguageItemInfo lang = p as LanguageItemInfo;
                    if (lang != null)
                    {
                        ILanguageService lanSer = IoC.Get<ILanguageService>();
                        // Sets the UI culture on the calling thread only, before the language
                        // service and TSCommonHelper are told of the new language.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = lang.Culture;
                        lanSer.ChangeLanguage(lang.Name);
                        TSCommonHelper.Instance().ChangedLanguage(lang.Culture);
                        // The display name is read back from Components.LanSer after the calls
                        // above have run, and is stored on AppVM for the menu label.
                        AppVM.Instance.CurrentlangueName = Components.LanSer.CurrentInfo.DisplayName;
                        Dictionary<string, string> labels = new Dictionary<string, string>();
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.language,
                            Labels = labels
                        });
                        // Comes after the GA event: the renew-buy info is refreshed, then RenewBuy
                        // is given the new language name.
                        GARecordHelper.Instance.UpdateRenewBuyInfo();
                        RenewBuy.Instance.ChangeLanguage(lang.Name);

                    }
                });
            }
        }
        public static RelayCommand BuyCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    // The null-conditional call turns a null parameter into null, which falls to
                    // the default case and sends no extra events.
                    switch (p?.ToString())
                    {
                        // The top-menu path sends three events in order: Menu, BuySkip tagged
                        // TopBuySkip, then BuyNow.
                        case "MenuBuy":
                            {
                                GA.GetInstance().SendMessageToGA(new GAMessageEx
                                {
                                    EnumAction = GAAction.Menu,
                                    Label = string.Empty
                                });
                                // The dictionary is created fresh on each run, so this Add cannot
                                // hit a duplicate key.
                                dic.Add("Label0", "TopBuySkip");
                                GA.GetInstance().SendMessageToGA(new GAMessageEx
                                {
                                    EnumAction = GAAction.BuySkip,
                                    Labels = dic
                                });

                                GA.GetInstance().SendMessageToGA(new GAMessageEx
                                {
                                    EnumAction = GAAction.BuyNow,
                                    Label = string.Empty
                                });
                            }
                            break;
                        // The window-button path sends Home, then BuySkip tagged WindowBuySkip,
                        // but no BuyNow.
                        case "ButtonBuy":
                            {
                                GA.GetInstance().SendMessageToGA(new GAMessageEx
                                {
                                    EnumAction = GAAction.Home,
                                    Label = string.Empty
                                });
                                dic.Add("Label0", "WindowBuySkip");
                                GA.GetInstance().SendMessageToGA(new GAMessageEx
                                {
                                    EnumAction = GAAction.BuySkip,
                                    Labels = dic
                                });
                            }
                            break;
                        default:
                            break;
                    }
                    //跳转购买
                    //GA统计
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.Reason_Buy,
                        Label = string.Format("{0}", GAHelper.iOSProblemFlag)

                    });
                    // Every parameter value, matched or not, reaches this point. Each run
                    // therefore sends Reason_Buy with the current iOSProblemFlag before the jump.
                    LinkHelper.JumpBuy();
                });
            }
        }
        /// <summary>
        /// Unlike BuyCommand, this jumps to the buy page before sending its events, and it sends
        /// only Home and Reason_Buy, without BuySkip.
        /// </summary>
        public static RelayCommand ButtonBuyCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    //跳转购买
                    LinkHelper.JumpBuy();
                    //GA统计
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.Home,
                        Label = string.Empty

                    });
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.Reason_Buy,
                        Label = string.Format("{0}", GAHelper.iOSProblemFlag)

                    });

                });
            }
        }

        /// <summary>
        /// 基于Reg控件库实现注册功能
        /// </summary>
        public static RelayCommand MenuRegisterCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // Takes no parameter and sends no event; the whole action is left to
                    // ComRegisterHelper.
                    ComRegisterHelper.AccountCenter();
                });
            }
        }

        /// <summary>
        /// 修复itunes
        /// </summary>
        public static RelayCommand iTunesRepairCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.click_repair_iTunes,
                        Label = "frontpage"

                    });

                    // The window is owned by the main window and receives the current culture and
                    // the app name. The event label is always frontpage.
                    iTunesFixHelper.ShowiTunesFixWindow(Application.Current.MainWindow, Components.LanSer.CurrentInfo.Culture, Components.AppConfig.Name);
                });
            }
        }
        /// <summary>
        /// 反馈
        /// </summary>
        public static RelayCommand MenuFeedbackCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    //FB反馈跳转
                    if (SiteHelper.IsCNSite)
                    {

                        // On the CN site, the community home link replaces the feedback dialog,
                        // and the command returns here without sending an event.
                        TSCommonHelper.Instance().JumpLink(ProductLinkType.CommunityHomeLink, string.Empty);
                        return;
                    }

                    int pid = TSCommonHelper.Instance().GetPID();
                    string feedbackInfo = GAHelper.GetFeedbackInfo(); //反馈带状态信息
                    //统一反馈checkBox颜色
                    ResourceDictionaryHelper.SetCheckBoxAndAddImageColor(Application.Current.Resources["BrandColorBrush"] as Brush);
                    // The status text from GAHelper is handed to the dialog so that the feedback
                    // carries the program's state.
                    FeedBackCommonHepler.ShowFeedBackDialog(feedbackInfo);
                });
            }
        }


        /// <summary>
        /// 支持
        /// </summary>
        public static RelayCommand MenuSupportCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.Support,
                        Labels = dic
                    });
                    // Support and MenuGuideCommand share one shape and differ only in their event
                    // and link type; both pass an empty second argument.
                    TSCommonHelper.Instance().JumpLink(ProductLinkType.MyselfSupportLink, string.Empty);
                });
            }
        }

        /// <summary>
        /// 用户向导
        /// </summary>
        public static RelayCommand MenuGuideCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.UserGuide,
                        Labels = dic
                    });
                    // Opens the user manual link after the UserGuide event.
                    TSCommonHelper.Instance().JumpLink(ProductLinkType.UserManualLink, string.Empty);
                });
            }
        }

        /// <summary>
        /// 修复失败
        /// </summary>
        public static RelayCommand MenuRepairFAQCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // This and MenuRegisterFAQCommand use the same FeedbackLink type and are told
                    // apart only by the second argument. Neither sends an event.
                    TSCommonHelper.Instance().JumpLink(ProductLinkType.FeedbackLink, "RepairFail");
                });
            }
        }

        /// <summary>
        /// 注册问题
        /// </summary>
        public static RelayCommand MenuRegisterFAQCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    TSCommonHelper.Instance().JumpLink(ProductLinkType.FeedbackLink, "MenuRegisterFAQ");
                });
            }
        }

        /// <summary>
        /// 注册查询
        /// </summary>
        public static RelayCommand MenuRegisterQueryCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // Sends no event; it only jumps to the register query link with an empty
                    // second argument.
                    TSCommonHelper.Instance().JumpLink(ProductLinkType.RegisterQueryLink, string.Empty);
                });
            }
        }

        /// <summary>
        /// 打开日志文件夹
        /// </summary>
        public static RelayCommand MenuOpenlogCommand
        {
            get
            {
                return new RelayCommand(p =>
                {

                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.OpenLog,
                        Labels = dic
                    });
                    // The Logs folder sits under the application's base directory, so the current
                    // working directory has no effect on the path.
                    string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                    // The path is wrapped in quotes so that a base directory containing spaces
                    // reaches explorer as a single argument.
                    Process.Start("explorer", "\"" + logPath + "\"");
                });
            }
        }

    }
}
