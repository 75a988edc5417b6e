/*
 * Connects the embedded purchase library to this app. Init hands the library a logger, a GA
 * reporter, a register context, an HTTP helper, a banner image and link callbacks. CommonGAImpl is
 * the reporter it hands over: it turns the library's seven-argument SendGAReport calls into a
 * named-pipe message that carries ten custom dimensions. The reporter reads the purchase-library
 * version and the computer information once, when Init constructs it, and reuses them for every
 * report.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AppService.Core;
using ReiBoot.Manager;
using ReiBoot.ViewModels;
using TSEmbeddedPurchase.Helpers;
using TS.Common.Helper;

namespace ReiBoot.Helper
{
    class CommonGAImpl : TS.Base.IGABase
    {
        /// <summary>
        /// Both fields start as the text "null" and are replaced in the constructor.
        /// SendGAReportBuy sends them as cd1 and cd5.
        /// </summary>
        protected string _isBuyVersion = "null";
        protected string _isComputerInformation = "null";
        internal CommonGAImpl()
        {
            _isBuyVersion = TSChinesePurchaseBaseHelper.GetTSEmbeddedPurchaseVersion();
            _isComputerInformation = TSChinesePurchaseBaseHelper.GetComputerInformation();
        }

        public void SendGAReport(string category, string action, string label, bool isAsync)
        {
        }

        /// <summary>
        /// Passes every argument on to SendGAReportBuy, which builds the pipe message and sends it.
        /// </summary>
        public void SendGAReport(int pid, string ga3id, string ga4id, string category, string action, string label, bool isAsync)
        {
            SendGAReportBuy(pid, ga3id, ga4id, category, action, label);
        }

        void SendGAReportBuy(int pid, string ga3, string ga4, string category, string action, string label = "")
        {
            try
            {
                string cd1 = _isBuyVersion;
                string cd2 = "Reiboot";
                string cd3 = "CN";
                // cd4 is the Release setting. Only the value "tscn", in any case, is refined
                // further, by testing whether the running PID is 9734.
                string cd4 = ConfigHelper.GetAppConfig("Release");
                if (cd4.Equals("tscn", StringComparison.InvariantCultureIgnoreCase))
                {
                    cd4 = TSCommon.TSCommon.Instance().GetPID() == 9734 ? "360_nxz" : "tscn";
                }
                string cd5 = _isComputerInformation;
                string cd6 = "Win";
                string cd7 = AppVM.Instance.IsRegister ? "Registered" : "Unregistered";
                string cd8 = "null";
                string cd10 = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

                // A pid of 0 means the running product's PID is used instead. The chosen value is
                // sent both as Pid and as cd9.
                int forcePid = pid == 0 ? TSCommon.TSCommon.Instance().GetPID() : pid;
                // Example: with pid 0, a running PID of 5 and an unregistered user, the string
                // ends with "&cd7=Unregistered&cd8=null&cd9=5&cd10=" followed by the assembly
                // version.
                string dimension = string.Format("&cd1={0}&cd2={1}&cd3={2}&cd4={3}&cd5={4}&cd6={5}&cd7={6}&cd8={7}&cd9={8}&cd10={9}", 
                    cd1, cd2, cd3, cd4, cd5, cd6, cd7, cd8, forcePid, cd10);
                // Account is the signed-in user's email, or empty when there is no user info.
                string account = CommonRegister.Helpers.NewRegisterBuyHelper.UserInfo?.email ?? "";

                // Every report built here is marked MustGa.
                TS.MsgSupport.GAPipeMsg msg = new TS.MsgSupport.GAPipeMsg
                {
                    GAType = TS.MsgSupport.GAType.MustGa,
                    Info = new TS.MsgSupport.GAInfo
                    {
                        Pid = forcePid,
                        GA4Id = ga4,
                        Category = category,
                        Action = action,
                        Label = label,
                        Dimension = dimension,
                        Account = account
                    }
                };
                
                // Any exception while building or sending ends the method without being rethrown,
                // so a failed report never reaches the caller.
                TS.MsgSupport.NamedPipeGA.Instance.GAReport(msg);
            }
            catch
            {
            }
        }
    }

    class CNBuyHelper
    {
        /// <summary>
        /// Registers this app's implementations and callbacks with the purchase library. The
        /// callbacks are attached with +=, so each extra call to Init adds another copy of every
        /// handler.
        /// </summary>
        public static void Init()
        {
            TSChinesePurchaseInitHelper.InitLogger(new CommonLogerImpl());
            TSChinesePurchaseInitHelper.InitGABase(new CommonGAImpl());
            TSChinesePurchaseInitHelper.InitRegisters(new ReigterContext());

            // The library gets the main PID as its minimum product PID, not the current PID that
            // the GA reports use.
            TSResourceResetHelper.SetProductMinPid(TSCommon.TSCommon.Instance().GetMainPID());

            // The banner is a relative pack URI into this assembly's Themes/Images/CNBuy folder.
            // It fills the order-price window banner, cropped by UniformToFill and centred
            // vertically.
            var leftBanner = new BitmapImage(new Uri("/Reiboot;component/Themes/Images/CNBuy/Left.png", UriKind.Relative));
            if (leftBanner != null)
            {
                TSResourceResetHelper.SetOrderPriceWinBanner(new Image
                {
                    Source = leftBanner,
                    Stretch = Stretch.UniformToFill,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                });
            }

            TSChinesePurchaseInitHelper.InitNetworkRequests(IoC.GetOrNewSigton<HttpRequestHelper>(true));

            TSChinesePurchaseInitHelper.FeedBackFunc += () =>
            {
                TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.Feedback);

            };

            // Opening the web purchase page also records a buy through DiscountHelper, the same
            // step LinkHelper.JumpBuy performs.
            TSChinesePurchaseInitHelper.JumpWebBuyFunc += () =>
            {
                TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.PurchasePage);
                DiscountHelper.Instance.RecordBuy();
            };

            TSChinesePurchaseInitHelper.UserAgreementFunc += () =>
            {
                TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.UserAgreementCH);
            };

            TSChinesePurchaseInitHelper.PrivacyPolicyFunc += () =>
            {
                TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.PrivacyPolicyCH);
            };

            TSChinesePurchaseInitHelper.UserRegisterSuccesFunc += () =>
            {
                TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.BuySuccess);
            };
        }
    }
}
