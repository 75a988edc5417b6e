// Stand-in for the maker's CommonRegister library (licence and registration service): the program
// is never registered. Every registration code is refused; no key, date, setting or file changes
// that. Only a test's own call (SetRegisteredForTests, visible to ReiBoot.Tests alone) sets an
// account.
using System;
using System.Collections.Generic;
using CommonRegister.Models.HttpJsons;
using CommonRegister.ViewModels;
using CommonRegister.Views;
using log4net;
using RegisterAndLog;

namespace CommonRegister.Helpers
{
    public static class NewRegisterBuyHelper
    {
        /// <summary>
        /// Account server addresses (placeholders: the stand-in sends nothing to them).
        /// </summary>
        public const string CnDomain = "https://account-cn.example";

        public const string OutsideDomain = "https://account.example";

        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        private static readonly object _lock = new object();

        /// <summary>
        /// Devices counted on the account's licence.
        /// </summary>
        private static readonly HashSet<string> _deviceIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private static LogonResponseData _userInfo;

        public static string AccountDomain { get; set; } = OutsideDomain;

        /// <summary>
        /// The stand-in talks to no account server, test or live.
        /// </summary>
        public static bool IsTestEnv
        {
            get { return false; }
        }

        public static bool IsRegisted
        {
            get
            {
                lock (_lock)
                {
                    return _userInfo != null;
                }
            }
        }

        /// <summary>
        /// The logged-on account; null while not registered.
        /// </summary>
        public static LogonResponseData UserInfo
        {
            get
            {
                lock (_lock)
                {
                    return _userInfo;
                }
            }
        }

        public static void ShowRegister()
        {
            ShowRegister(string.Empty, string.Empty);
        }

        /// <summary>
        /// Shows the register window (modal) with the email and code filled in.
        /// </summary>
        public static void ShowRegister(string email, string code)
        {
            RegisterWindow.ShowRegister(email, code);
        }

        /// <summary>
        /// Registers with an email and a code without the window; always refused.
        /// </summary>
        public static bool AotoRegisterAccountSystem(string email, string code)
        {
            string message;
            return TryRegister(email, code, out message);
        }

        /// <summary>
        /// Logs on again with the account stored on this computer: the stand-in stores none.
        /// </summary>
        public static void AutoLogon()
        {
            _logger.Info("CommonRegister: no stored account to log on with; the program stays unregistered.");
        }

        /// <summary>
        /// True when the device is already counted on the account's licence.
        /// </summary>
        public static bool ExistDeviceID(string deviceId)
        {
            lock (_lock)
            {
                return _userInfo != null && !string.IsNullOrEmpty(deviceId) && _deviceIds.Contains(deviceId);
            }
        }

        /// <summary>
        /// Counts the devices on the account's licence while it has room for them. True when one
        /// did not fit, or when there is no account.
        /// </summary>
        public static bool IsExceedDeviceLimit(string[] deviceIds)
        {
            lock (_lock)
            {
                LogonAuthData auth = _userInfo?.auth;
                if (auth == null)
                {
                    return true;
                }
                bool exceeded = false;
                foreach (string deviceId in deviceIds ?? new string[0])
                {
                    if (string.IsNullOrEmpty(deviceId) || _deviceIds.Contains(deviceId))
                    {
                        continue;
                    }
                    if (auth.total_devices != -1 && auth.used_devices >= auth.total_devices)
                    {
                        exceeded = true;
                        continue;
                    }
                    _deviceIds.Add(deviceId);
                    auth.used_devices++;
                }
                return exceeded;
            }
        }

        /// <summary>
        /// Tells the user that the licence has no room for the connected device.
        /// </summary>
        public static void ShowDeviceLimitDialog()
        {
            RegisterWindow.ShowDeviceLimit();
        }

        /// <summary>
        /// Checks the input and refuses the code. A real attempt (email and code given) is
        /// reported through CommonUrlAction.RegisterStateChangedAction as RegisterFailed.
        /// </summary>
        internal static bool TryRegister(string email, string code, out string message)
        {
            if (!Verify.IsEmail(email))
            {
                message = "Please enter a valid email address.";
                return false;
            }
            if (string.IsNullOrWhiteSpace(code))
            {
                message = "Please enter the registration code.";
                return false;
            }
            message = "This registration code is not valid for " + email + ".";
            _logger.Info("CommonRegister: registration refused for " + email + ".");
            CommonUrlAction.RaiseRegisterStateChanged(RegisterResult.RegisterFailed, new RegisterInfoModel { RegisterEmail = email });
            return false;
        }

        /// <summary>
        /// Test-only: sets the logged-on account (null: none) and reports the change as a
        /// registration result would be.
        /// </summary>
        internal static void SetRegisteredForTests(LogonResponseData userInfo)
        {
            lock (_lock)
            {
                _userInfo = userInfo;
                _deviceIds.Clear();
            }
            RegisterResult result = userInfo != null ? RegisterResult.RegisterOK : RegisterResult.RegisterFailed;
            CommonUrlAction.RaiseRegisterStateChanged(result, new RegisterInfoModel { RegisterEmail = userInfo?.email });
        }
    }
}
