// Stand-in for the maker's CommonRegister library: the hooks through which the register window
// hands links, purchases and registration results back to the program.
using System;
using CommonRegister.Models;
using CommonRegister.ViewModels;
using TS.Base;

namespace CommonRegister.Helpers
{
    public static class CommonUrlAction
    {
        /// <summary>
        /// Raised after every registration attempt with its result.
        /// </summary>
        public static event Action<RegisterResult, RegisterInfoModel> RegisterStateChangedAction;

        public static event Action<string> OpenBrowserAction;

        public static event Action OrderFAQAction;

        public static event Action<EnumBuyType> BuyProductAction;

        public static event Action CustomerCenterAction;

        public static event Action SupportAction;

        public static event Action RegisterQueryAction;

#pragma warning disable CS0067
        /// <summary>
        /// Raised after a successful registration, which the stand-in never has.
        /// </summary>
        public static event Action ThanksRegisterAction;

        /// <summary>
        /// Raised after the account is logged off, which the stand-in never has.
        /// </summary>
        public static event Action UnRegisterSuccessAction;
#pragma warning restore CS0067

        /// <summary>
        /// Category, action, label.
        /// </summary>
        public static Action<string, string, string> GACollectAction;

        /// <summary>
        /// The program's HTTP client. The stand-in reaches no account server, so it is only kept.
        /// </summary>
        internal static IHttpRequestBase HttpRequest { get; private set; }

        public static void InitHttpRequest(IHttpRequestBase httpRequest)
        {
            HttpRequest = httpRequest;
        }

        internal static void RaiseRegisterStateChanged(RegisterResult result, RegisterInfoModel info)
        {
            RegisterStateChangedAction?.Invoke(result, info);
        }

        internal static void RaiseBuyProduct(EnumBuyType type)
        {
            BuyProductAction?.Invoke(type);
        }

        internal static void RaiseOpenBrowser(string url)
        {
            OpenBrowserAction?.Invoke(url);
        }

        internal static void RaiseOrderFAQ()
        {
            OrderFAQAction?.Invoke();
        }

        internal static void RaiseCustomerCenter()
        {
            CustomerCenterAction?.Invoke();
        }

        internal static void RaiseRegisterQuery()
        {
            RegisterQueryAction?.Invoke();
        }

        internal static void RaiseSupport()
        {
            SupportAction?.Invoke();
        }
    }
}
