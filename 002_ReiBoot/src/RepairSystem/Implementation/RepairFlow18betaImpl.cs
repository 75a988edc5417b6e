/*
 * Runs a device system repair by trying up to four repair back-ends in order, two
 * RepairSystemA4Impl instances followed by two RepairSystemImpl instances, and presents them to
 * callers as a single IRepairSystem. This object handles every back-end's start, progress and
 * finish events. It rescales their progress into one 0–100 range. When a back-end fails, it
 * decides whether to wait for the device, ask the user to put it into Recovery or DFU mode, or
 * move straight on. That decision blocks the thread that raised the finished event until
 * ContinueRepair signals the shared AutoResetEvent, and only the last outcome is raised as
 * RepairFinishedEvent, with analytics recording the path taken and the result.
 */
using iTunesRepairCommon;
using log4net;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Manager;
using ReiBoot.Message;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Threading;

namespace ReiBoot.RepairSystem.Implementation
{
    /// <summary>
    /// Both the flow interface and IRepairSystem are implemented, so callers start, stop and resume
    /// it like a single repair back-end; the events below describe the combined run rather than
    /// each back-end.
    /// </summary>
    internal class RepairFlow18betaImpl : IRepairFlow, IRepairSystem
    {
        /// <summary>
        /// Raised once per StartRepair, when the first back-end starts, not for the back-ends that
        /// follow it.
        /// </summary>
        public event RepairStartedEventHandler RepairStaredEvent;
        public event RepairProgressEventHandler RepairProgressEvent;
        public event RepairFinishedEventHandler RepairFinishedEvent;
        /// <summary>
        /// Raised when the user must move the device into a given state; the raising thread waits
        /// until ContinueRepair is called. With no subscriber the guidance step is skipped
        /// altogether.
        /// </summary>
        public event RepairInterruptEventHandler RepairInterrupEvent;

        public event RepairingErrorEventHandler RepairingErrorEvent;

        /// <summary>
        /// Raised with null arguments by the timer set up in DetectFixDriveTimer.
        /// </summary>
        public event RepairingFixDriveEventHandler RepairingFixDriveEvent;

        public bool DeepRepair
        {
            get;
            private set;
        }

        public string DeviceEcid
        {
            get;
            private set;
        }

        public string FirmwareExtractedPath
        {
            get;
            private set;
        }

        public string FirmwareFile
        {
            get;
            private set;
        }

        /// <summary>
        /// Back-ends not yet tried, in the order they will run; the head is peeked when choosing
        /// DFU guidance.
        /// </summary>
        Queue<IRepairSystem> _repairLst = new Queue<IRepairSystem>();
        /// <summary>
        /// Back-end currently running, or null once its finished event has been handled and no
        /// other has been started.
        /// </summary>
        IRepairSystem _currentRepairObj = null;
        /// <summary>
        /// Starts unsignaled; GuideToDeviceState resets it and waits on it, and ContinueRepair sets
        /// it.
        /// </summary>
        AutoResetEvent _waitContinue = new AutoResetEvent(false);
        /// <summary>
        /// False after the user declines to continue, which ends the fallback chain at the next
        /// failure.
        /// </summary>
        bool _isContinueRepair = true;
        bool _stopFlag;

        /// <summary>
        /// _lastProgress is the raw percent last reported by the running back-end, _retryStartPos
        /// is where that back-end's share begins on the overall bar, and _subTotal is the width of
        /// that share.
        /// </summary>
        double _lastProgress = 0;
        double _retryStartPos = 0;
        double _subTotal = 0;

        /// <summary>
        /// Labels of each step tried, in order, later joined into the final analytics label.
        /// </summary>
        List<string> _gaRepairPath = new List<string>();

        /// <summary>
        /// Error code from the most recent failing RepairSystemImpl, 0 until one fails; it drives
        /// guidance choices and becomes the error code of the final failure result.
        /// </summary>
        int _lastiTunesRepairErrorCode = 0;

        string _productType = string.Empty;

        /// <summary>
        /// Subscribing OnAllRepairFinishedGA here puts it ahead of any handler attached later, so
        /// the summary analytics go out before outside listeners see the final result.
        /// </summary>
        public RepairFlow18betaImpl(string ecid,string firmwareExtracted,string firmwareFile,bool deepRepair,string productType)
        {
            this.DeviceEcid = ecid;
            this.FirmwareExtractedPath = firmwareExtracted;
            this.DeepRepair = deepRepair;
            this.FirmwareFile = firmwareFile;
            this._productType = productType;

            this.RepairFinishedEvent += OnAllRepairFinishedGA;
        }

        /// <summary>
        /// Resets per-run state, builds a fresh queue of back-ends, wires their events and starts
        /// the first; it returns true without waiting, because all later work happens in the event
        /// handlers.
        /// </summary>
        public bool StartRepair()
        {
            _lastiTunesRepairErrorCode = 0;
            _repairLst.Clear();
            // One hour in milliseconds, 3,600,000, passed to every back-end.
            int defaultTimeOut = 60 * 60 * 1000;

            RepairSystemImpl itunesImpl1x = new RepairSystemImpl(this.DeviceEcid, this.FirmwareExtractedPath, this.DeepRepair, true, defaultTimeOut);
            RepairSystemImpl itunesImpl18b = new RepairSystemImpl(this.DeviceEcid, this.FirmwareExtractedPath, this.DeepRepair, true, defaultTimeOut);

            RepairSystemA4Impl allinsaiImpl1 = new RepairSystemA4Impl(DeviceEcid, FirmwareExtractedPath, FirmwareFile, DeepRepair, defaultTimeOut);
            RepairSystemA4Impl allinsaiImpl2 = new RepairSystemA4Impl(DeviceEcid, FirmwareExtractedPath, FirmwareFile, DeepRepair, defaultTimeOut);

            _repairLst.Enqueue(allinsaiImpl1);
            _repairLst.Enqueue(allinsaiImpl2);

            _repairLst.Enqueue(itunesImpl1x);
            _repairLst.Enqueue(itunesImpl18b);

            _gaRepairPath.Clear();
            // Every queued back-end gets the same handlers; OnRepairFinishedForGA is attached
            // before OnRepairFinished so per-back-end analytics come before the decision about
            // what runs next.
            foreach (var itm in _repairLst)
            {
                itm.RepairStaredEvent += OnRepairBegin;
                itm.RepairProgressEvent += OnRepairProgress;
                itm.RepairFinishedEvent += OnRepairFinishedForGA;
                itm.RepairFinishedEvent += OnRepairFinished;
            }

            // Flags are cleared before the first start so a stop or a decline from an earlier run
            // cannot end this one.
            _stopFlag = false;
            _isContinueRepair = true;

            _retryStartPos = 0;
            _lastProgress = 0;

            if (_repairLst.Count > 0)
            {
                // Only the first back-end gets OnRepairBeginAtFirst, which is what makes
                // RepairStaredEvent fire once per run.
                _currentRepairObj = _repairLst.Dequeue();
                _currentRepairObj.RepairStaredEvent += OnRepairBeginAtFirst;
                _currentRepairObj.StartRepair();
            }

            return true;
        }

        /// <summary>
        /// Sets the flag before stopping the back-end, so when it reports failure OnRepairFinished
        /// neither raises RepairingErrorEvent nor starts another back-end, and ends the run
        /// instead.
        /// </summary>
        public void StopRepair()
        {
            _stopFlag = true;
            if(_currentRepairObj != null)
            {
                _currentRepairObj.StopRepair();
            }
        }

        /// <summary>
        /// Answers a RepairInterrupEvent: releases the thread blocked in GuideToDeviceState and
        /// records the choice in analytics as continue or back, under a deep or standard action.
        /// </summary>
        public void ContinueRepair(bool isContinue)
        {
            // _isContinueRepair is assigned before Set, so the waiting thread reads the new value.
            this._isContinueRepair = isContinue;
            // If this runs before the waiting thread reaches WaitOne, the event stays signaled and
            // that WaitOne returns at once.
            this._waitContinue.Set();

            GAAction action = GAAction.Start;
            if(DeepRepair)
            {
                action = GAAction.ProRepairFailedToRecovery;
            }
            else
            {
                action = GAAction.StaRepairFailedToRecovery;
            }

            string lbl = string.Empty;
            if(isContinue)
            {
                lbl = "Continue";
            }
            else
            {
                lbl = "Back";
            }
            GA.GetInstance().SendMessageToGA(new GAMessageEx { 
            EnumAction = action,
            Label = lbl});
        }
        /// <summary>
        /// True after the user answered ContinueRepair(false), until the next StartRepair resets
        /// it.
        /// </summary>
        public bool IsInterrupRepair
        {
            get { return _isContinueRepair == false; }
        }

        /// <summary>
        /// Runs only for the first back-end: stores the device mode at start for the scenario
        /// analytics label, raises this flow's start event and, when that back-end is a
        /// RepairSystemImpl, arms the fix-drive timer.
        /// </summary>
        private void OnRepairBeginAtFirst(object sender,EventArgs args)
        {
            switch (DeviceManager.Instance.CurrentDevice.State)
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

            this.RepairStaredEvent?.Invoke(this, args);

            RepairSystemImpl itunesRepair = sender as RepairSystemImpl;
            if(itunesRepair != null)
            {
                DetectFixDriveTimer(itunesRepair);
            }
        }

        /// <summary>
        /// Mode captured when the first back-end starts; any state outside the three listed is
        /// stored as "UnConnect".
        /// </summary>
        private string _startDeviceMode = string.Empty;

        /// <summary>
        /// Runs for every back-end start: appends a path label for analytics and computes this
        /// back-end's share of the progress bar.
        /// </summary>
        private void OnRepairBegin(object sender, EventArgs args)
        {
            RepairSystemImpl itunesRepair = sender as RepairSystemImpl;
            if (itunesRepair != null)
            {
                if (itunesRepair.OriginalPlan)
                {
                    _gaRepairPath.Add("iTunes1");
                }
                else
                {
                    _gaRepairPath.Add("iTunes");
                }

                
            }

            else
            {
                RepairSystemA4Impl a4Repair = sender as RepairSystemA4Impl;
                if(a4Repair != null)
                {
                    // NeedSpace is set positive by OnRepairFinished from the device's restore
                    // space after Recovery guidance, which gives the "Aisi1110" label.
                    if(a4Repair.NeedSpace > 0)
                    {
                        _gaRepairPath.Add("Aisi1110");
                    }
                    else
                    {
                        _gaRepairPath.Add("Aisi");
                    }
                }
            }



            // The remaining range is split evenly between this back-end and those still queued. At
            // the first start three remain, so the share is 100 / 4 = 25; if that back-end then
            // fails at raw 60, the next one starts at 15 and gets (100 − 15) / 3 ≈ 28.3.
            _subTotal = (100.0 - _retryStartPos) / (1 + _repairLst.Count);
        }

        /// <summary>
        /// Maps a back-end's 0–100 progress onto its share of the overall bar and forwards it; for
        /// example, raw 40 with share 25 and start 0 becomes 10.
        /// </summary>
        private void OnRepairProgress(object sender, RepairProgressEventArgs args)
        {
            // Reports below 0.5 are dropped without updating _lastProgress, so a near-zero tick
            // cannot reset the saved position.
            if (args.Progress < 0.5)
            {
                return;
            }

            _lastProgress = args.Progress;
            // The incoming args object is rewritten in place and forwarded as is.
            args.Progress = args.Progress * _subTotal / 100.0 + _retryStartPos;
            this.RepairProgressEvent?.Invoke(this, args);
        }

        /// <summary>
        /// Decides, after each back-end ends, whether the run continues with another back-end or
        /// ends. A failure that is not a stop, with back-ends left, may first block this thread
        /// while it waits for the device or for the user's answer. Otherwise, or once the user
        /// declines, one final RepairFinishedEvent is raised.
        /// </summary>
        private void OnRepairFinished(object sender, RepairFinishedEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            bool isFinal = true;

            // Cleared first so a StopRepair arriving during the waits below has no back-end to
            // stop.
            _currentRepairObj = null;

            if (!args.IsSuccess && !_stopFlag)
            {
                // -8 is passed through only while the stored RepairSystemImpl code is still 0;
                // every other failure is reported as -1.
                if (_lastiTunesRepairErrorCode == 0
                    && args.ErrorCode == -8)
                {
                    this.RepairingErrorEvent?.Invoke(this, new RepairingErrorEventArgs(args.ErrorCode));
                }
                else
                {
                    this.RepairingErrorEvent?.Invoke(this, new RepairingErrorEventArgs(-1));
                }
                // RepairSystemImpl restoerr
                if (sender is RepairSystemImpl)
                {
                    // Only RepairSystemImpl failures update the stored code, so a
                    // RepairSystemA4Impl failure leaves the guidance decision on the last
                    // RepairSystemImpl code, or 0 if there is none.
                    _lastiTunesRepairErrorCode = args.ErrorCode;
                }

                if (_repairLst.Count > 0)
                {
                    // Peek inside CheckNeedGuideToState cannot hit an empty queue here, because
                    // Count was just checked.
                    DeviceState guideToState = CheckNeedGuideToState(_lastiTunesRepairErrorCode);
                    int newWantSpace = 0;
                    bool isNeedIPSW = false;
                    bool stoppedWhileWaiting = false;

                    // No guidance code matched: wait about a minute for the same ECID to
                    // reconnect; if it does, the next back-end simply runs, otherwise the user is
                    // sent to Recovery.
                    if (DeviceState.DetectFailed == guideToState)
                    {
                        int toalWaitingTime = 60 * 1000;
                        var conntected = WaitDeviceConnect(DeviceEcid, toalWaitingTime);

                        if (_stopFlag)
                        {
                            stoppedWhileWaiting = true;
                        }
                        else if (!conntected)
                        {
                            GuideToDeviceState(DeviceState.Recovery);
                            // Guidance restarts the overall progress from zero for the next
                            // back-end.
                            _retryStartPos = _lastProgress = 0;
                            isNeedIPSW = true;
                        }
                    }
                    else
                    {
                        GuideToDeviceState(guideToState);
                        _retryStartPos = _lastProgress = 0;

                        if (guideToState == DeviceState.Recovery)
                        {
                            isNeedIPSW = true;
                            // The restore space is read only after the user has been guided into
                            // Recovery and has answered.
                            newWantSpace = DeviceManager.Instance.GetRestoreNeedSpace(DeviceEcid);
                        }
                    }
                    // A stop during either wait, or the user declining, skips the restart and
                    // makes this the final result.
                    if (!stoppedWhileWaiting && !_stopFlag && _isContinueRepair)
                    {

                        if (isNeedIPSW)
                        {
                            // Recovery cases drain the queue so only the last queued back-end
                            // runs, skipping any in between.
                            while (_repairLst.Count > 0)
                            {
                                _currentRepairObj = _repairLst.Dequeue();
                            }
                            RepairSystemA4Impl a4impl = _currentRepairObj as RepairSystemA4Impl;
                            if (a4impl != null)
                            {
                                a4impl.NeedSpace = newWantSpace;
                            }
                            _currentRepairObj.StartRepair();
                        }
                        else
                        {
                            // The next back-end starts where the failed one left off on the
                            // overall bar: the failed one's raw progress scaled by its share, plus
                            // its own start.
                            _retryStartPos = _lastProgress * _subTotal / 100.0 + _retryStartPos;
                            _currentRepairObj = _repairLst.Dequeue();
                            _currentRepairObj.StartRepair();
                        }
                        isFinal = false;
                    }
                }
            }

            if (isFinal)
            {
                // Failures report the stored RepairSystemImpl code rather than the finishing
                // back-end's own code; success leaves ErrorCode at its default.
                RepairFinishedEventArgs finalArgs = new RepairFinishedEventArgs();
                if (!args.IsSuccess)
                {
                    finalArgs.ErrorCode = _lastiTunesRepairErrorCode;
                }
                finalArgs.IsSuccess = args.IsSuccess;
                finalArgs.Message = args.Message;

                this.RepairFinishedEvent?.Invoke(this, finalArgs);
            }
        }

        /// <summary>
        /// Maps a code to the state the user should be guided to, checking Recovery before DFU;
        /// DetectFailed means no guidance. For example, code 1110 in a standard repair gives
        /// Recovery.
        /// </summary>
        private DeviceState CheckNeedGuideToState(int errorCode)
        {
            DeviceState guideToState = DeviceState.DetectFailed;
            if (CheckNeedToRecoveryWithErrorCode(errorCode))
            {
                guideToState = DeviceState.Recovery;
            }
            else if (CheckNeedToDFUWithErrorCode(errorCode))
            {
                guideToState = DeviceState.DFU;
            }
            return guideToState;
        }

        private bool CheckNeedToRecoveryWithErrorCode(int errorCode)
        {
            bool needToRecovery = false;
            // Only standard repairs are sent to Recovery, and only for code 1110.
            if (!DeepRepair && 1110 == errorCode)
            {
                needToRecovery = true;
            }
            return needToRecovery;
        }

        /// <summary>
        /// DFU is chosen for the two listed codes only when the device firmware is 14.6 or later
        /// and the next queued back-end is a RepairSystemImpl; for example, 15.0 with a
        /// RepairSystemImpl next gives true, while 14.5 gives false.
        /// </summary>
        private bool CheckNeedToDFUWithErrorCode(int errorCode)
        {
            bool needToDFU = false;
            Version limitVersion = new Version(14, 6);
            if ((errorCode == 14 || errorCode == 268439554))
            {
                Version curVer = VersionHelper.VersionConvert(ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Version);
                if (curVer >= limitVersion && _repairLst.Peek() is RepairSystemImpl)
                {
                    needToDFU = true;
                }
            }
            return needToDFU;
        }

        /// <summary>
        /// Asks listeners to move the device to the given state and blocks until ContinueRepair;
        /// with no listener it returns at once, without adding a path label or waiting.
        /// </summary>
        private void GuideToDeviceState(DeviceState state)
        {
            if (null == this.RepairInterrupEvent)
            {
                return;
            }
            // Reset before raising the event, so a signal left from an earlier ContinueRepair
            // cannot release the wait before the user answers.
            this._waitContinue.Reset();
            // add ga string
            if (DeviceState.Recovery == state)
            {
                _gaRepairPath.Add("Recovery");
            }
            else if (DeviceState.DFU == state)
            {
                // DFU labels carry the error code that caused them, for example "DFU14".
                _gaRepairPath.Add(string.Format("DFU{0}", _lastiTunesRepairErrorCode));
            }

            this.RepairInterrupEvent?.Invoke(this, new RepairInterrupEventArgs(state));

            this._waitContinue.WaitOne();

        }

        /// <summary>
        /// Sends analytics for every back-end that finishes, success or failure: an end event with
        /// its code, a scenario label of code, method and start mode such as "0_StaRepair_Normal",
        /// and a statistics event that depends on the product function.
        /// </summary>
        private void OnRepairFinishedForGA(object sender, RepairFinishedEventArgs args)
        {
            bool isA4Repair = sender is RepairSystemA4Impl;

            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = isA4Repair ? GAAction.iA4End : GAAction.ItunesEnd,
                Label = args.ErrorCode.ToString()
            });


            string repairMethod = DeepRepair ? "ProRepair" : "StaRepair";
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = isA4Repair ? GAAction.iA4HasInvokeWithScenario : GAAction.ItunesHasInvokeWithScenario,
                Label = string.Format(@"{0}_{1}_{2}", args.ErrorCode, repairMethod, _startDeviceMode)
            });


           

            string repairAction = string.Empty;
            string errCodeKey= isA4Repair ? "i4Code" : "iTunesCode";
            Dictionary<string, string> labels = new Dictionary<string, string>();
            // RepairSystem always reports; ResetDevice and iOSToBetaVersion report only for deep
            // repairs; other function types send no statistics event.
            switch (ProductFunctionHelper.CurFunctionType)
            {
                case ProductFunction.RepairSystem:
                    repairAction = DeepRepair ? "DeepRe" : "StandardRe";

                    labels.Add("Label0", errCodeKey);
                    labels.Add("Label1", repairAction);
                    labels.Add("Label5", string.Format(@"{0}", args.ErrorCode));
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.RepairStatistics,
                        Labels = labels
                    });
                    break;
                case ProductFunction.ResetDevice:
                    if (DeepRepair)
                    {
                        repairAction = "Factory_Configuration";

                        labels.Add("Label0", errCodeKey);
                        labels.Add("Label1", repairAction);
                        labels.Add("Label5", string.Format(@"{0}", args.ErrorCode));
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.RepairStatistics,
                            Labels = labels
                        });
                    }
                    break;
                case ProductFunction.iOSToBetaVersion:
                    if (DeepRepair)
                    {
                        repairAction = "Explorebeta";
                        labels.Add("Label0", errCodeKey);
                        labels.Add("Label1", repairAction);
                        labels.Add("Label5", string.Format(@"{0}", args.ErrorCode));
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.RepairStatistics,
                            Labels = labels
                        });
                    }
                    break;

            }


        }

        /// <summary>
        /// Sends the summary analytics once the combined run ends: the path labels joined with a
        /// trailing dash, so ["Aisi", "Recovery", "iTunes"] gives "Aisi-Recovery-iTunes-", under a
        /// success or failure action for deep or standard repair.
        /// </summary>
        private void OnAllRepairFinishedGA(object send, RepairFinishedEventArgs args)
        {
            // path
            StringBuilder sb = new StringBuilder();
            foreach (var itm in this._gaRepairPath)
            {
                sb.Append(itm);
                sb.Append(@"-");
            }

            // On success the label reflects the device state when the final result is handled, not
            // at start.
            var curState = DeviceManager.Instance.CurrentDevice.State;

            GAAction act = GAAction.Start;
            string lbl = string.Empty;

            if (args.IsSuccess)
            {
                if (DeepRepair)
                {
                    act = GAAction.ProRepairSuccess007Situation;
                    switch (curState)
                    {
                        case DeviceState.Normal:
                            lbl = "Deep_Normal";
                            break;
                        case DeviceState.DFU:
                            lbl = "Deep_DFU";
                            break;
                        case DeviceState.Recovery:
                            lbl = "Deep_Recovery";
                            break;
                        default:
                            lbl = "Deep_Unknown";
                            break;
                    }

                }
                else
                {
                    act = GAAction.StaRepairSuccess007Situation;
                    switch (curState)
                    {
                        case DeviceState.Normal:
                            lbl = "Sta_Normal";
                            break;
                        case DeviceState.DFU:
                            lbl = "Sta_DFU";
                            break;
                        case DeviceState.Recovery:
                            lbl = "Sta_Recovery";
                            break;
                        default:
                            lbl = "Sta_Unknown";
                            break;
                    }
                }


                // Only these function types get an extra success event; iOSUpgrade labels it with
                // the device type and firmware version.
                switch (ProductFunctionHelper.CurFunctionType)
                {
                    case ProductFunction.RepairSystem:
                    case ProductFunction.ResetDevice:
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.RepairSuccessStatue,
                            Label = lbl
                        });
                        break;
                    case ProductFunction.iOSUpgrade:
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.Upgrade_success,
                        Label = string.Format(@"{0}_{1}", ParamesMgr.CurParames.DeviceType, ParamesMgr.CurParames.FirmwareVersion)
                    });
                        break;
                }

            }
            else
            {


                if (DeepRepair)
                {
                    act = GAAction.ProRepairFailed007Situation;
                }
                else
                {
                    act = GAAction.StaRepairFailed007Situation;
                }
            }

            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = act,
                Label = sb.ToString()
            });
        }

        #region help functions
        /// <summary>
        /// Polls once a second until a connected device has the given ECID or time runs out.
        /// Because the bound is inclusive, 60,000 ms gives up to 61 checks, with a one-second sleep
        /// after each failed one, and the result is false on timeout. It blocks the calling thread
        /// and does not look at the stop flag.
        /// </summary>
        private bool WaitDeviceConnect(string ecid, int waitTime)
        {
            bool isConnected = false;

            int sliceTime = 1 * 1000;
            int curTotalTime = 0;
            while (curTotalTime <= waitTime)
            {
                if (DeviceManager.CheckHasDeviceConnected())
                {
                    if (DeviceManager.Instance.CurrentDevice.ECID == ecid)
                    {
                        isConnected = true;
                        break;
                    }
                }

                Thread.Sleep(sliceTime);
                curTotalTime += sliceTime;
            }

            return isConnected;
        }

        /// <summary>
        /// Arms a one-shot 150-second timer only when no Normal-mode detection happened in this run
        /// cycle and the device was in Recovery before the repair.
        /// </summary>
        private void DetectFixDriveTimer(RepairSystemImpl impl)
        {
            if (impl == null)
            {
                return;
            }

            if (!DeviceStateRecoderFor4013Helper.Instance.HasNormalDetectInRunCycle
                && RepairResultMgr.Instance.DeviceStateBefoneRepair == DeviceState.Recovery)
            {

                System.Timers.Timer fixDriveTimer = null;
                fixDriveTimer = new System.Timers.Timer(150*1000);
                fixDriveTimer.AutoReset = false;
                // When the timer elapses it raises RepairingFixDriveEvent with null arguments; as
                // a System.Timers.Timer, it does so on a thread-pool thread.
                fixDriveTimer.Elapsed += delegate{
                    this.RepairingFixDriveEvent?.Invoke(this, null);
                };

                // Step 1 starts the timer if it is not running, any step other than 0 or 1 stops
                // it, and step 0 leaves it alone; so step 1 lasting 150 seconds with no later step
                // triggers the event.
                impl.RepairProgressEvent += delegate(object s, RepairProgressEventArgs args)
                {
                    if (args.Step == 1)
                    {
                        if (fixDriveTimer != null && (!fixDriveTimer.Enabled))
                        {
                            fixDriveTimer.Start();
                        }
                    }
                    else if(args.Step!=0)
                    {
                        if (fixDriveTimer != null)
                        {
                            fixDriveTimer.Stop();
                        }
                    }
                };

                // On finish the timer is stopped and disposed; nulling the captured variable makes
                // the progress handler ignore any later reports.
                impl.RepairFinishedEvent += delegate(object s, RepairFinishedEventArgs args)
                {
                    if (fixDriveTimer != null)
                    {
                        fixDriveTimer.Stop();
                        fixDriveTimer.Dispose();
                        fixDriveTimer = null;
                    }

                };


            }

        }

        #endregion
    }
}
