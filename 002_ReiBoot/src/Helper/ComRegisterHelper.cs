/*
 * Wires the shared registration and purchase component into the application. Init sets up logging,
 * the account domain for the site, product info from register.json and language resources. It then
 * attaches handlers for the component's browser, FAQ, buy, support, thank-you and state-change
 * callbacks and sets the logon banner. The handlers turn those callbacks into link jumps, registry
 * status updates, view-model updates and analytics messages. AccountCenter opens the register
 * dialog and, through the shared _isRegister flag, reports success events only when the state
 * changes from unregistered to registered.
 */
using AppService.Component;
using AppService.Core;
using CommonRegister.Helpers;
using CommonRegister.Models;
using CommonRegister.ViewModels;
using DllWrapper.Register;
using ReiBoot.Enum;
using ReiBoot.Manager;
using ReiBoot.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TS.Base;
using TS.Common.Helper;
using TS.MsgSupport;
using TS.UI;
using TS.UI.Controls;
using TSCommon;
using CR = CommonRegister.Helpers;

namespace ReiBoot.Helper
{
    internal class ComRegisterHelper
    {
        /// <summary>
        /// A two-second one-shot timer that throttles the thank-you handler; while it is running,
        /// further thank-you callbacks return without acting.
        /// </summary>
        private static Timer _jumpTimer = new Timer(2000);
        
        /// <summary>
        /// Handlers and the language event are added with +=, so each extra call to Init attaches
        /// another copy of every handler.
        /// </summary>
        public static void Init()
        {
            ResourceDictionaryHelper.InitLogger(new CommonLogerImpl(), false);

            // 初始化购买链接账户域名
            if (SiteHelper.IsCNSite)
            {
                NewRegisterBuyHelper.AccountDomain = NewRegisterBuyHelper.CnDomain;
            }
            else
            {
                NewRegisterBuyHelper.AccountDomain = NewRegisterBuyHelper.OutsideDomain;
            }
            // register.json is read from the application's base directory, not the working
            // directory; a non-empty ProductName startup parameter then overrides the product name
            // from the file.
            ProductInfo info = ObjSerializer.JsonFileToObject<ProductInfo>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "register.json"));
            if (!string.IsNullOrEmpty(StartupParameterHelper.Instance.ProductName))
            {
                info.ProductName = StartupParameterHelper.Instance.ProductName;
            }
             
            ResourceDictionaryHelper.InitProductInfo(info);
            ResourceDictionaryHelper.InitLanguageResource(Components.LanSer.CurrentInfo.Culture);

            Components.LanSer.LanguageChangedEvent += OnLanguageChanged;
            
            CommonUrlAction.InitHttpRequest(IoC.GetOrNewSigton<HttpRequestHelper>(true));
            
            InitReigsterEvent();
            InitBanner();

            LogHelper.WriteLog($"IsToolKitSubprogram======{SiteHelper.IsToolKitSubprogram}");

            // In toolkit sub-program mode, the register state manager is initialised and the
            // component's toolkit flag is set, after all handlers are attached.
            if (SiteHelper.IsToolKitSubprogram)
            {
                RegisterStateMgr.Instance.Init();
                CR.ToolKitSupport.IsToolkitSubProgram = true;
            }
        }

        /// <summary>
        /// Connects each component callback to a local action; most link callbacks call JumpLink
        /// with a link type and an empty argument.
        /// </summary>
        protected static void InitReigsterEvent()
        {
            ResourceDictionaryHelper.SetSuccessImagePath(@"/Reiboot;component/Themes/Images/Success.png");

            CommonUrlAction.OpenBrowserAction += (url) =>
            {
                WebSiteHelper.OpenWebSite(url);
            };
            CommonUrlAction.OrderFAQAction += () =>
            {
                __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.FAQ, string.Empty);
            };
            CommonUrlAction.BuyProductAction += new Action<EnumBuyType>(CommonUrlAction_BuyProductAction);
            CommonUrlAction.CustomerCenterAction += () =>
            {
                __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.CustomerCenter, string.Empty);
            };
            CommonUrlAction.SupportAction += () =>
            {
                __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.Support, string.Empty);
            };
            CommonUrlAction.RegisterQueryAction += () =>
            {
                __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.RegisterQuery, string.Empty);
            };
            CommonUrlAction.ThanksRegisterAction += () =>
            {
                // Status 3 is written when registered and 2 otherwise; this happens before the
                // throttle check, so it runs even for throttled calls.
                UninstallerHelper.UpdateUserRegistryStatus(NewRegisterBuyHelper.IsRegisted ? 3 : 2, "");
                // Locking the timer serialises concurrent callbacks. The first caller within a
                // two-second window jumps to the thank-you page, starts the timer and sends the
                // reports, and any caller that finds Enabled true returns early. With AutoReset
                // false, the timer stops after one elapse, which reopens the window.
                lock(_jumpTimer)
                {
                    if (_jumpTimer.Enabled)
                    {
                        return;
                    }
                    __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.Thank, string.Empty);
                    _jumpTimer.AutoReset = false;
                    _jumpTimer.Start();

                    // 以下为注册成功流程所添加GA上报
                    RegisterStateMgr.Instance.SyncRegisterInfoToToolkit();

                    // 1. 相距安装天数
                    int days = (DateTime.Now - GARecordHelper.Instance.FirstRunDateTime()).Days;
                    // Days are whole days, truncated: a gap of 10 days and 23 hours is sent as
                    // "10".
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Install_to_Login, Label = $"{days}" });

                    // 2. 相距购买天数
                    int days2 = (DateTime.Now - GARecordHelper.Instance.LastGoBuyLinkDateTime()).Days;
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Buy_to_Login, Label = $"{days2}" });

                    // 3. 购买链接点击次数
                    int count = GARecordHelper.Instance.GoBuyLinkCount();
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Buy_Times, Label = $"{count}" });
                }
            };
            CommonUrlAction.UnRegisterSuccessAction += () =>
            {
            };

            // Assigned with = rather than +=, so this replaces any earlier analytics collector
            // instead of adding to it.
            CommonUrlAction.GACollectAction = (cate, act, lb) =>
            {
                GA.GetInstance().SendMessageToGA(new GAMessage
                {
                    Category = cate,
                    Action = act,
                    Label = lb
                });
            };
            // This handler runs for every state change; AccountCenter adds a second,
            // analytics-only handler alongside it.
            CommonUrlAction.RegisterStateChangedAction += OnRegisterStateChanged;
        }

        /// <summary>
        /// On every result, refreshes the renew/buy record and the registry status. For RegisterOK
        /// it sets the view model's IsRegister and sends a pipe report; any other result clears
        /// IsRegister.
        /// </summary>
        private static void OnRegisterStateChanged(RegisterResult result, RegisterInfoModel info)
        {
            // 注册成功后，更新一下注册GA信息
            GARecordHelper.Instance.UpdateRenewBuyInfo();
            // 更新登录状态
            UninstallerHelper.UpdateUserRegistryStatus(NewRegisterBuyHelper.IsRegisted ? 3 : 2, "");

            if (result == RegisterResult.RegisterOK)
            {
                // 更新注册状态
                ReiBoot.ViewModels.AppVM.Instance.IsRegister = true;
                TS.MsgSupport.NamedPipeGA.Instance.GAReport(new GAPipeMsg() { GAType = GAType.EnumRegiste, IsLogin = true });
            }
            else
            {
                ReiBoot.ViewModels.AppVM.Instance.IsRegister = false;
            }
        }

        /// <summary>
        /// Picks the CN purchase page. The test page wins whenever the test-environment flag is
        /// set; otherwise the site flag is compared ignoring case, so "TSCN" matches "tscn". Any
        /// other flag throws.
        /// </summary>
        public static string CNBuyAddress
        {
            get
            {
                if (NewRegisterBuyHelper.IsTestEnv)
                {
                    return "https://shop-cn.example/h5/buy-reiboot-test.html";
                }

                if (SiteHelper.SiteFlag.Equals("tscn", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "https://shop-cn.example/h5/buy-reiboot.html";
                }
                else if (SiteHelper.SiteFlag.Equals("nxz", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "https://partner-shop.example/h5/buy-reiboot.html";
                }               

                throw new Exception("no cn buy address");
            }
        }

        /// <summary>
        /// A launch-tab buy sends one extra report first; every buy type then opens the purchase
        /// link and reports the problem flag as the reason.
        /// </summary>
        private static void CommonUrlAction_BuyProductAction(EnumBuyType type)
        {
            if (type == EnumBuyType.LaunchTabBuy)
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Reigister, Label = string.Empty });
            }

            LinkHelper.JumpBuy();

            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Reason_Buy, Label = $"{GAHelper.iOSProblemFlag}" });
        }

        protected static void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
        {
            ResourceDictionaryHelper.InitLanguageResource(args.NewValue.Culture);
        }

        /// <summary>
        /// The banner image is scaled uniformly inside a border whose background is the
        /// BrandColorBrush resource, or no background if that resource is missing or is not a
        /// SolidColorBrush.
        /// </summary>
        protected static void InitBanner()
        {
            Image img = new Image();
            BitmapImage image = new BitmapImage(new Uri("/Reiboot;component/Themes/Images/banner.png", UriKind.Relative));
            img.Source = image;
            img.Stretch = Stretch.Uniform;
            img.VerticalAlignment = VerticalAlignment.Center;
            ResourceDictionaryHelper.SetLogonBanner(new Border() { Background = Application.Current.TryFindResource("BrandColorBrush") as SolidColorBrush, Child = img });
        }

        /// <summary>
        /// Captures the registration state before the dialog opens, so OnRegisterStateChangedForGA
        /// can tell a new registration from one that already existed.
        /// </summary>
        public static void AccountCenter()
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.RegisterPrompt, Label = string.Empty });
            _isRegister = NewRegisterBuyHelper.IsRegisted;
            // Removing before adding keeps one copy of the handler attached however often this is
            // called; removing a handler that is not attached does nothing.
            CommonUrlAction.RegisterStateChangedAction -= OnRegisterStateChangedForGA;
            CommonUrlAction.RegisterStateChangedAction += OnRegisterStateChangedForGA;
            NewRegisterBuyHelper.ShowRegister();
        }

        protected static bool _isRegister = false;
        /// <summary>
        /// Sends the success reports once per change from unregistered to registered. A RegisterOK
        /// while _isRegister is already true is ignored, and any other result clears the flag so a
        /// later success reports again.
        /// </summary>
        private static void OnRegisterStateChangedForGA(RegisterResult result, RegisterInfoModel info)
        {
            if (result == RegisterResult.RegisterOK)
            {
                if (_isRegister)
                {
                    return;
                }
                _isRegister = true;
                string label = "";
                // The label uses the email from the result first, then the logged-in user's email,
                // and stays empty when both are null.
                if (info?.RegisterEmail != null)
                {
                    label = info.RegisterEmail;
                }
                else if (NewRegisterBuyHelper.UserInfo?.email != null)
                {
                    label = NewRegisterBuyHelper.UserInfo.email;
                }
                GA.GetInstance().SendMessageToGA(new GAMessageEx()
                {
                    EnumAction = GAAction.RegisterSuccess,
                    Label = label
                });
                GA.GetInstance().SendMessageToGA(new GAMessageEx()
                {
                    EnumAction = GAAction.Start_to_Login,
                    Label = $"{GAHelper.LaunchTimes()}"
                });

                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Reason_Register, Label = $"{GAHelper.iOSProblemFlag}" });

                string sourceLabel = string.Empty;
                // Maps the current function screen to a source label. Functions not listed leave
                // the label empty, and Mac upgrade and downgrade share "MacOS_Up_Down".
                switch (ProductFunctionHelper.CurFunctionType)
                {
                    case ProductFunction.MainWindows:
                        sourceLabel = "home";
                        break;
                    case ProductFunction.RepairSystem:
                        sourceLabel = "repair";
                        break;
                    case ProductFunction.EnterExitRecovery:
                        sourceLabel = "recovery";
                        break;
                    case ProductFunction.ResetDevice:
                        sourceLabel = "reset";
                        break;
                    case ProductFunction.MacResetDevice:
                        sourceLabel = "reset_mac";
                        break;
                    case ProductFunction.iOSUpgrade:
                        sourceLabel = "uprade";
                        break;
                    case ProductFunction.iOSDowngrade:
                        sourceLabel = "downgrade";
                        break;
                    case ProductFunction.RepairMac:
                        sourceLabel = "MacOS_Repair";
                        break;
                    case ProductFunction.MacUpgrade:
                    case ProductFunction.MacDowngrade:
                        sourceLabel = "MacOS_Up_Down";
                        break;
                    case ProductFunction.PreventDataRecovery:
                        sourceLabel = "Antidata";
                        break;
                    case ProductFunction.Error1110:
                        sourceLabel = "Error1110";
                        break;
                    default:
                        break;
                }
                GA.GetInstance().SendMessageToGA(new GAMessageEx()
                {
                    EnumAction = GAAction.Source_RegisterSuccess,
                    Label = sourceLabel
                });
                
                GA.GetInstance().SendMessageToGA(new GAMessageEx()
                {
                    EnumAction = GAAction.RegisterTimes,
                    Label = GAHelper.IsFirstRunning ? "1" : "0"
                });

                // The same source label is sent again, as Label0 in a label dictionary.
                Dictionary<string, string> Labels = new Dictionary<string, string>();
                Labels.Add("Label0", sourceLabel);
                GA.GetInstance().SendMessageToGA(new GAMessageEx()
                {
                    EnumAction = GAAction.RegisteredSucceed,
                    Labels = Labels
                });

                // The discount report is sent only when the discount tips were shown earlier in
                // this run, as recorded by DiscountHelper.RecordShowTips.
                if (DiscountHelper.Instance.IsShowed)
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx()
                    {
                        EnumAction = GAAction.RegistrationSuc_DiscountPopup,
                        Label = DiscountHelper.Instance.Discount
                    });
                }
            }
            else
            {
                _isRegister = false;
            }
        }
    }
}
