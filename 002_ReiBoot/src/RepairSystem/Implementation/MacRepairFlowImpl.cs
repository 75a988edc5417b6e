/*
 * Runs a repair as up to two RepairSystemA4Impl attempts shown to callers as one repair, after
 * first running a bundled driver installer if it is present. StartRepair queues both attempts,
 * attaches the progress, fix-drive, statistics and finish handlers, installs the driver and starts
 * the first attempt. OnRepairFinished either waits for the device and starts the retry or raises
 * one final finished event. Progress is rescaled into each attempt's share of 0–100 through
 * _retryStartPos and _subTotal, which the begin, progress and finish handlers share. Statistics
 * are sent for each attempt and once for the whole run, using the device mode captured at the
 * first start and the collected path tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ReiBoot.Interface;
using ReiBoot.Message;
using System.Threading;
using System.Timers;
using ReiBoot.Helper;
using ReiBoot.Manager;
using System.Diagnostics;
using System.IO;

namespace ReiBoot.RepairSystem.Implementation
{
    internal class MacRepairFlowImpl : IRepairFlow, IRepairSystem
    {
        /// <summary>
        /// Attempt now running. It is null between an attempt's finish and the retry's start, when
        /// StopRepair only sets the flag.
        /// </summary>
        private IRepairSystem _currentRepairObj;
        /// <summary>
        /// Raw progress last reported by the running attempt; it fixes where the retry's range
        /// starts.
        /// </summary>
        private double _lastProgress = 0.0;
        /// <summary>
        /// Overall progress at which the running attempt's range begins; 0 for the first attempt.
        /// </summary>
        private double _retryStartPos = 0.0;
        /// <summary>
        /// Width of the overall range given to the running attempt, set when it begins.
        /// </summary>
        private double _subTotal = 0.0;
        private Queue<IRepairSystem> _repairLst = new Queue<IRepairSystem>();
        private bool _stopFlag = false;
        private AutoResetEvent _waitContinue = new AutoResetEvent(false);
        /// <summary>
        /// Last choice passed to ContinueRepair; it only drives IsInterrupRepair here.
        /// </summary>
        private bool _isContinueRepair = true;
        /// <summary>
        /// Tokens added at each attempt start, joined into the whole-run statistics label.
        /// </summary>
        private List<string> _gaRepairPath = new List<string>();
        private string _productType = string.Empty;
        /// <summary>
        /// Name of the device mode captured when the first attempt starts; empty until then. It
        /// goes into the per-attempt statistics label.
        /// </summary>
        private string _startDeviceMode = string.Empty;

        /// <summary>
        /// Subscribing to its own finished event first makes the whole-run statistics handler run
        /// before handlers that callers add later.
        /// </summary>
        public MacRepairFlowImpl(string ecid, string firmwareExtracted, string firmwareFile, bool deepRepair, string productType)
        {
            DeviceEcid = ecid;
            FirmwareExtractedPath = firmwareExtracted;
            DeepRepair = deepRepair;
            FirmwareFile = firmwareFile;
            _productType = productType;
            RepairFinishedEvent += OnAllRepairFinishedGA;
        }

        public event RepairStartedEventHandler RepairStaredEvent;
        public event RepairProgressEventHandler RepairProgressEvent;
        public event RepairFinishedEventHandler RepairFinishedEvent;
        public event RepairInterruptEventHandler RepairInterrupEvent;
        public event RepairingErrorEventHandler RepairingErrorEvent;
        public event RepairingFixDriveEventHandler RepairingFixDriveEvent;

        public bool DeepRepair { get; private set; }
        public string DeviceEcid { get; private set; }
        public string FirmwareExtractedPath { get; private set; }
        public string FirmwareFile { get; private set; }

        /// <summary>
        /// Resets per-run state, so the object can be started again. Returns true once the first
        /// attempt is started, not when the repair succeeds, and only after the driver installer
        /// has exited.
        /// </summary>
        public bool StartRepair()
        {
            _repairLst.Clear();
            // Two hours per attempt, in milliseconds.
            int repairTimeout = 7200000;
            var a4RepairObj_first = new RepairSystemA4Impl(DeviceEcid, FirmwareExtractedPath, FirmwareFile, DeepRepair, repairTimeout);
            var a4RepairObj_second = new RepairSystemA4Impl(DeviceEcid, FirmwareExtractedPath, FirmwareFile, DeepRepair, repairTimeout);

            _repairLst.Enqueue(a4RepairObj_first);
            _repairLst.Enqueue(a4RepairObj_second);

            _gaRepairPath.Clear();
            // Handlers run in the order they are attached. On progress, rescaling runs before the
            // fix-drive check; on finish, per-attempt statistics are sent before OnRepairFinished
            // may start the retry.
            foreach (var repairObj in _repairLst)
            {
                repairObj.RepairStaredEvent += OnRepairBegin;
                repairObj.RepairProgressEvent += OnRepairProgress;
                repairObj.RepairProgressEvent += OnRepairProgressForFixDrive;
                repairObj.RepairFinishedEvent += OnRepairFinishedForGA;
                repairObj.RepairFinishedEvent += OnRepairFinished;
            }

            // Runs synchronously, so StartRepair blocks for as long as the installer runs.
            InstallMacDrive();

            _stopFlag = false;
            _isContinueRepair = true;
            _retryStartPos = 0.0;
            _lastProgress = 0.0;
            // Dequeuing leaves one attempt queued, which makes the first attempt's share half the
            // range.
            _currentRepairObj = _repairLst.Dequeue();
            // Only the first attempt gets this handler, so callers see one started event and the
            // start mode is captured once.
            _currentRepairObj.RepairStaredEvent += OnRepairBeginAtFirst;
            _currentRepairObj.StartRepair();
            return true;
        }

        public void StopRepair()
        {
            // Setting the flag before stopping makes the stopped attempt's finish final instead of
            // retried.
            _stopFlag = true;
            if (_currentRepairObj != null)
                _currentRepairObj.StopRepair();
        }

        public void ContinueRepair(bool isContinue)
        {
            // The flag is written before Set, so the waiting thread reads the new value. Each call
            // also sends one statistics event with "Continue" or "Back".
            _isContinueRepair = isContinue;
            _waitContinue.Set();
            // The action depends only on repair depth; the label depends only on the choice.
            GAAction action;
            if (DeepRepair)
            {
                action = GAAction.ProRepairFailedToRecovery;
            }
            else
            {
                action = GAAction.StaRepairFailedToRecovery;
            }
            string choiceLabel = string.Empty;
            if (isContinue)
            {
                choiceLabel = "Continue";
            }
            else
            {
                choiceLabel = "Back";
            }
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = action,
                Label = choiceLabel
            });
        }

        public bool IsInterrupRepair
        {
            get
            {
                return !_isContinueRepair;
            }
        }

        /// <summary>
        /// 安装Mac驱动
        /// </summary>
        public static void InstallMacDrive()
        {
            // Returns quietly if the installer is not under the application's base directory.
            // Otherwise it is started hidden, without the shell, from its own folder, and the call
            // waits for it to exit; its exit code is not checked.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LAInstSpdri", "LAInstSpdri.exe");
            if (!File.Exists(path))
            {
                return;
            }
            Process process = new Process();
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.FileName = path;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.WorkingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LAInstSpdri");
            if (process.Start())
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Records the device's state at the first start as a name, with any state other than the
        /// three listed becoming UnConnect, then forwards the started event.
        /// </summary>
        private void OnRepairBeginAtFirst(object sender, EventArgs args)
        {
            var state = DeviceManager.Instance.CurrentDevice.State;
            switch (state)
            {
                case DeviceState.Normal:
                    _startDeviceMode = "Normal";
                    break;
                case DeviceState.DFU:
                    _startDeviceMode = "DFU";
                    break;
                case DeviceState.Recovery:
                    _startDeviceMode = "Recovery";
                    break;
                default:
                    _startDeviceMode = "UnConnect";
                    break;
            }
            if (RepairStaredEvent != null)
                RepairStaredEvent(this, args);
        }

        /// <summary>
        /// Adds a path token chosen by the sender's NeedSpace, then sizes this attempt's range.
        /// </summary>
        private void OnRepairBegin(object sender, EventArgs args)
        {
            RepairSystemA4Impl repairA4Impl = sender as RepairSystemA4Impl;
            if (repairA4Impl != null)
            {
                if (repairA4Impl.NeedSpace > 0)
                {
                    _gaRepairPath.Add("Aisi1110");
                }
                else
                {
                    _gaRepairPath.Add("Aisi");
                }
            }
            // With one attempt still queued, the first attempt gets (100 − 0) / 2 = 50. If it
            // fails at 60, the retry starts at 30 and gets (100 − 30) / 1 = 70.
            _subTotal = (100.0 - _retryStartPos) / (1 + _repairLst.Count);
        }

        /// <summary>
        /// Reports below 0.5 are dropped and do not update _lastProgress. Others are mapped as
        /// Progress × _subTotal / 100 + _retryStartPos; for example, 80 in the retry above gives 80
        /// × 70 / 100 + 30 = 86. The rewritten args are forwarded with this flow as sender.
        /// </summary>
        private void OnRepairProgress(object sender, RepairProgressEventArgs args)
        {
            if (args.Progress < 0.5)
                return;
            _lastProgress = args.Progress;
            args.Progress = args.Progress * _subTotal / 100.0 + _retryStartPos;
            if (RepairProgressEvent != null)
                RepairProgressEvent(this, args);
        }

        /// <summary>
        /// While step 3 reports progress between 9.5 and 11.5 inclusive, arms a one-shot 10-second
        /// timer. The timer raises RepairingFixDriveEvent with null args on a thread-pool thread
        /// unless progress passes 11.5 or the attempt finishes first. Each qualifying report
        /// creates its own timer and its own pair of handlers.
        /// </summary>
        private void OnRepairProgressForFixDrive(object sender, RepairProgressEventArgs args)
        {
            if (args.Step == 3 && (args.Progress >= 9.5 && args.Progress <= 11.5))
            {
                var impl = sender as RepairSystemA4Impl;
                if (null == impl)
                {
                    return;
                }
                System.Timers.Timer timer = null;
                timer = new System.Timers.Timer(10 * 1000);
                timer.AutoReset = false;
                timer.Elapsed += (p, q) =>
                {
                    if (RepairingFixDriveEvent != null)
                    {
                        RepairingFixDriveEvent(this, null);
                    }

                    return;
                };
                timer.Start();

                // Declared before it is assigned so the lambda can remove itself from the event
                // once progress passes 11.5. It only stops the timer and leaves disposal to the
                // finish handler.
                RepairProgressEventHandler progressEventHandler = null;
                progressEventHandler = (p, q) =>
                {
                    if (q.Progress > 11.5)
                    {
                        impl.RepairProgressEvent -= progressEventHandler;
                        if (null != timer)
                        {
                            timer.Stop();
                        }
                    }
                    return;
                };
                impl.RepairProgressEvent += progressEventHandler;

                // Stops and disposes this report's timer when the attempt ends. Nulling the
                // captured variable makes the progress handler skip it afterwards.
                impl.RepairFinishedEvent += (p, q) =>
                    {
                        if (null != timer)
                        {
                            timer.Stop();
                            timer.Dispose();
                            timer = null;
                        }
                        return;
                    };               
            }
        }

        /// <summary>
        /// A failure that is not a stop is retried when an attempt is still queued and the device
        /// with the same ECID reconnects within 60 seconds. Otherwise, and on success, one finished
        /// event is raised.
        /// </summary>
        private void OnRepairFinished(object sender, RepairFinishedEventArgs args)
        {
            if (args == null)
                return;
            bool sendFinishEvent = true;
            // Cleared first, so a StopRepair during the wait below only sets the flag.
            _currentRepairObj = null;
            if (!args.IsSuccess && !_stopFlag)
            {
                if (_repairLst.Count != 0)
                {
                    int maxWaitTime = 60 * 1000;
                    bool needRetry = false;
                    // Blocks the thread that raised the finished event for up to about a minute.
                    needRetry = WaitDeviceConnect(DeviceEcid, maxWaitTime);
                    // Only a stop request blocks the retry here; the ContinueRepair choice is not
                    // checked.
                    if (!_stopFlag)
                    {
                        if (needRetry)
                        {
                            // The point the failed attempt reached becomes the retry's start; for
                            // example, 60 in a 50-wide range from 0 gives 30.
                            _retryStartPos = _lastProgress * _subTotal / 100.0 + _retryStartPos;
                            _currentRepairObj = _repairLst.Dequeue();
                            _currentRepairObj.StartRepair();
                            // The retry's own finish will report the result, so nothing is raised
                            // now.
                            sendFinishEvent = false;
                        }
                    }
                }
            }
            if (sendFinishEvent)
            {
                var eventArgs = new RepairFinishedEventArgs();
                if (!args.IsSuccess)
                {
                    // Every final failure reports -999, whatever the attempt's own code was;
                    // success leaves the default.
                    eventArgs.ErrorCode = -999;
                }
                eventArgs.IsSuccess = args.IsSuccess;
                eventArgs.Message = args.Message;
                if (RepairFinishedEvent != null)
                    RepairFinishedEvent(this, eventArgs);
            }
        }

        /// <summary>
        /// Runs for every attempt, before OnRepairFinished. isDepth is true for any
        /// RepairSystemA4Impl sender, so with the queue StartRepair builds, both messages use the
        /// depth actions. The second label joins the attempt's error code, the repair mode and the
        /// starting device mode, for example 5_StaRepair_DFU.
        /// </summary>
        private void OnRepairFinishedForGA(object sender, RepairFinishedEventArgs args)
        {
            bool isDepth = sender is RepairSystemA4Impl;
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = isDepth ? GAAction.depth_final_result_situation : GAAction.standard_final_result_situation,
                Label = args.ErrorCode.ToString()
            });
            string strRepair = DeepRepair ? "ProRepair" : "StaRepair";
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = isDepth ? GAAction.depth_end_situation : GAAction.standard_end_situation,
                Label = string.Format("{0}_{1}_{2}", args.ErrorCode, strRepair, _startDeviceMode)
            });
        }

        /// <summary>
        /// Sends the whole-run statistics. On success, a state message labelled by repair depth and
        /// the device's current state (for example Deep_Recovery) is sent first. Then the action
        /// chosen by success and depth is sent with the path tokens joined by dashes, trailing dash
        /// included, for example "Aisi-Aisi-".
        /// </summary>
        private void OnAllRepairFinishedGA(object send, RepairFinishedEventArgs args)
        {
            StringBuilder sb = new StringBuilder();
            var deviceState = DeviceManager.Instance.CurrentDevice.State;
            foreach (var item in _gaRepairPath)
            {
                sb.Append(item);
                sb.Append("-");
            }
            GAAction action = GAAction.Start;
            string label = string.Empty;
            if (args.IsSuccess)
            {
                if (DeepRepair)
                {
                    action = GAAction.ProRepairSuccess007Situation;
                    switch (deviceState)
                    {
                        case DeviceState.Normal:
                            label = "Deep_Normal";
                            break;
                        case DeviceState.DFU:
                            label = "Deep_DFU";
                            break;
                        case DeviceState.Recovery:
                            label = "Deep_Recovery";
                            break;
                        default:
                            label = "Deep_Unknown";
                            break;
                    }
                }
                else
                {
                    action = GAAction.StaRepairSuccess007Situation;
                    switch (deviceState)
                    {
                        case DeviceState.Normal:
                            label = "Sta_Normal";
                            break;
                        case DeviceState.DFU:
                            label = "Sta_DFU";
                            break;
                        case DeviceState.Recovery:
                            label = "Sta_Recovery";
                            break;
                        default:
                            label = "Sta_Unknown";
                            break;
                    }
                }
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.RepairSuccessStatue,
                    Label = label
                });
            }
            else
            {
                if (DeepRepair)
                {
                    action = GAAction.ProRepairFailed007Situation;
                }
                else
                {
                    action = GAAction.StaRepairFailed007Situation;
                }
            }
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = action,
                Label = sb.ToString()
            });
        }
        /// <summary>
        /// Polls every second while elapsed time is at most waitTime, so 60000 allows up to 61
        /// checks. Returns true as soon as a connected device reports the expected ECID.
        /// </summary>
        private bool WaitDeviceConnect(string ecid, int waitTime)
        {
            const int ELAPSE = 1000;
            bool ret = false;
            int runTime = 0;
            while (runTime <= waitTime)
            {
                if (DeviceManager.CheckHasDeviceConnected() && DeviceManager.Instance.CurrentDevice.ECID == ecid)
                {
                    ret = true;
                    break;
                }
                Thread.Sleep(ELAPSE);
                runTime += ELAPSE;
            }
            return ret;
        }
    }
}
