using System;
using System.Collections.Generic;
using System.Linq;
using ReiBoot.Manager;

namespace ReiBoot.Helper
{
    /// <summary>
    /// Keeps the analytics state of a run (problem chosen, repairs done, launches) and sends the
    /// composed analytics events.
    /// </summary>
    public static class GAHelper
    {
        private static readonly DateTime _startTime = DateTime.Now;

        private static readonly List<GARepairData> _repairRecords = new List<GARepairData>();

        private static readonly HashSet<string> _enteredFunctions = new HashSet<string>();

        private static bool _closeUploaded;

        /// <summary>
        /// The problem picked on the repair page, 1 to 6; 0 when none was picked.
        /// </summary>
        public static int iOSProblemFlag { get; set; }

        public static bool IsDegraded { get; set; }

        public static bool IsFirstRunning { get; set; }

        public static bool iTunesRepaired { get; set; }

        /// <summary>
        /// The current device's mode for analytics labels, "no_device" when none is connected.
        /// </summary>
        public static string State
        {
            get
            {
                return DeviceManager.CheckHasDeviceConnected() ? DeviceManager.Instance.CurrentDevice.State.ToString() : "no_device";
            }
        }

        public static void AccrualLaunchTime()
        {
            ConfigHelper.SaveConfig("LaunchTimes", (LaunchTimes() + 1).ToString());
        }

        public static int LaunchTimes()
        {
            int times;
            int.TryParse(ConfigHelper.GetAppConfig("LaunchTimes"), out times);
            return times;
        }

        /// <summary>
        /// Sent when a free user meets the paid-features dialog.
        /// </summary>
        public static void SendFeaturesGA()
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.LimitRepair, Label = ProductFunctionHelper.CurFunctionType.ToString() });
        }

        /// <summary>
        /// Sent the first time in a run that a function is entered from the home screen.
        /// </summary>
        public static void UploadFirstEnterFunctionAtMain(string function)
        {
            lock (_enteredFunctions)
            {
                if (!_enteredFunctions.Add(function))
                {
                    return;
                }
            }
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.First_GA, Label = function });
        }

        /// <summary>
        /// The seconds from the start of the program to a click on the home screen.
        /// </summary>
        public static void SendHomeTimeGA(string function)
        {
            int seconds = (int)(DateTime.Now - _startTime).TotalSeconds;
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.HomeTime, Labels = new Dictionary<string, string> { { "Label0", function }, { "Label1", seconds.ToString() } } });
        }

        public static void UploadDeviceStateAtEnterExitMode()
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.ConnectDeviceSituation, Label = State });
        }

        public static void UploadRepairFailedGA(int errorCode)
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.FailRepair, Label = errorCode.ToString() });
        }

        public static void AddRepairRecord(GARepairData data)
        {
            lock (_repairRecords)
            {
                _repairRecords.Add(data);
            }
        }

        /// <summary>
        /// Sets the result of the repair recorded last.
        /// </summary>
        public static void UpdateRepairResult(bool isSuccess)
        {
            lock (_repairRecords)
            {
                if (_repairRecords.Count > 0)
                {
                    _repairRecords[_repairRecords.Count - 1].RepairSuccess = isSuccess;
                }
            }
        }

        /// <summary>
        /// The repairs of this run, e.g. "iPhone 11_DFU/Adv/1;iPhone 11_Rec/Sta/0;", "Null" when none.
        /// </summary>
        public static string GetRepairSituation()
        {
            lock (_repairRecords)
            {
                return _repairRecords.Count == 0 ? "Null" : string.Concat(_repairRecords.Select(r => r.ToString()));
            }
        }

        /// <summary>
        /// The state a feedback report describes: device, function and repairs of this run.
        /// </summary>
        public static string GetFeedbackInfo()
        {
            DeviceInfo device = DeviceManager.Instance.CurrentDevice;
            return string.Format("Device: {0} {1} iOS {2}; Mode: {3}; Function: {4}; Repairs: {5}; iTunes repaired: {6}",
                device.DeviceType, device.ProductVersion, device.OSVersion, State, ProductFunctionHelper.CurFunctionType, GetRepairSituation(), iTunesRepaired);
        }

        /// <summary>
        /// Sent once a run, however many ways the program closes.
        /// </summary>
        public static void UploadClose()
        {
            if (_closeUploaded)
            {
                return;
            }
            _closeUploaded = true;
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.ReibootClose, Label = ((int)(DateTime.Now - _startTime).TotalMinutes).ToString() });
        }
    }
}
