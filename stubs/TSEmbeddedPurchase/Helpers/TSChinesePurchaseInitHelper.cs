// Stand-in for the maker's TSEmbeddedPurchase library: what the program hands the embedded
// purchase (logger, analytics, registration context, HTTP client) and the links it asks back for.
using System;
using CommonRegister.Core.Outside;
using TS.Base;

namespace TSEmbeddedPurchase.Helpers
{
    public static class TSChinesePurchaseInitHelper
    {
        public static event Action FeedBackFunc;

        public static event Action JumpWebBuyFunc;

        public static event Action UserAgreementFunc;

        public static event Action PrivacyPolicyFunc;

#pragma warning disable CS0067
        /// <summary>
        /// Raised after a paid purchase registers the user, which the stand-in never has.
        /// </summary>
        public static event Action UserRegisterSuccesFunc;
#pragma warning restore CS0067

        /// <summary>
        /// The program's logger; the stand-in writes to the log through log4net ("loginfo").
        /// </summary>
        internal static ILogBase Logger { get; private set; }

        /// <summary>
        /// The program's analytics; the stand-in reports nothing.
        /// </summary>
        internal static IGABase GABase { get; private set; }

        internal static IRegisters Registers { get; private set; }

        /// <summary>
        /// The program's HTTP client; the stand-in reaches no pay server.
        /// </summary>
        internal static IHttpRequestBase NetworkRequests { get; private set; }

        public static void InitLogger(ILogBase logger)
        {
            Logger = logger;
        }

        public static void InitGABase(IGABase gaBase)
        {
            GABase = gaBase;
        }

        public static void InitRegisters(IRegisters registers)
        {
            Registers = registers;
        }

        public static void InitNetworkRequests(IHttpRequestBase networkRequests)
        {
            NetworkRequests = networkRequests;
        }

        internal static void RaiseFeedBack()
        {
            FeedBackFunc?.Invoke();
        }

        internal static void RaiseJumpWebBuy()
        {
            JumpWebBuyFunc?.Invoke();
        }

        internal static void RaiseUserAgreement()
        {
            UserAgreementFunc?.Invoke();
        }

        internal static void RaisePrivacyPolicy()
        {
            PrivacyPolicyFunc?.Invoke();
        }
    }
}
