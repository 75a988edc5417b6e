// Stand-in for the maker's DllWrapper library: the older registration query. It answers from the
// one registration state of CommonRegister, so the program is not registered.
using System;
using CommonRegister.Helpers;
using CommonRegister.ViewModels;

namespace DllWrapper.Register
{
    public class Register
    {
        private static readonly Register _instance = new Register();

        /// <summary>
        /// Raised after every registration attempt, with its result.
        /// </summary>
        public event EventHandler<RegisterResult> CheckRegisterValidEvent;

        public enum RegisterResult
        {
            Success,
            Failed
        }

        private Register()
        {
            CommonUrlAction.RegisterStateChangedAction += OnRegisterStateChanged;
        }

        public static Register Instance()
        {
            return _instance;
        }

        public bool IsRegsitered()
        {
            return NewRegisterBuyHelper.IsRegisted;
        }

        private void OnRegisterStateChanged(CommonRegister.ViewModels.RegisterResult result, RegisterInfoModel info)
        {
            CheckRegisterValidEvent?.Invoke(this, result == CommonRegister.ViewModels.RegisterResult.RegisterOK ? RegisterResult.Success : RegisterResult.Failed);
        }
    }
}
