/*
 * Runs a device system repair as a chain of up to four attempts, two RepairSystemImpl instances
 * followed by two RepairSystemA4Impl instances, and re-raises their start, progress and finish as
 * one stream for its own subscribers. StartRepair queues the attempts and starts the first one.
 * Each child's finish goes to OnRepairFinished, which either starts another queued attempt or
 * reports the final result. Between attempts it may raise RepairInterrupEvent to have the device
 * put into Recovery or DFU mode, then block until ContinueRepair is called. Child progress is
 * rescaled into one 0–100 range, and labels for the attempts taken are sent through GA when the
 * flow ends.
 */
using ReiBoot.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using ReiBoot.Message;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Enum;

namespace ReiBoot.RepairSystem.Implementation
{
    internal class RepairFlowImpl : IRepairFlow, IRepairSystem
    {
        /// <summary>
        /// Raised only when the first queued attempt starts; later attempts, including a restarted
        /// one, do not raise it again.
        /// </summary>
        public event RepairStartedEventHandler RepairStaredEvent;
        public event RepairProgressEventHandler RepairProgressEvent;
        public event RepairFinishedEventHandler RepairFinishedEvent;
        /// <summary>
        /// Carries the DeviceState the device should be put into. The raising thread stays blocked
        /// until ContinueRepair is called; with no subscriber, GuideToDeviceState returns at once.
        /// </summary>
        public event RepairInterruptEventHandler RepairInterrupEvent;
        public event RepairingErrorEventHandler RepairingErrorEvent;
        /// <summary>
        /// Raised with null args from a timer thread when a first RepairSystemImpl attempt stays in
        /// step 1 for 150 seconds; see DetectFixDriveTimer.
        /// </summary>
        public event RepairingFixDriveEventHandler RepairingFixDriveEvent;

        /// <summary>
        /// The attempt now running. OnRepairFinished clears it, so while the flow waits between
        /// attempts StopRepair only sets the stop flag.
        /// </summary>
        private IRepairSystem _currentRepairObj;
        /// <summary>
        /// Attempts not yet started, in run order; StartRepair refills it and OnRepairFinished
        /// consumes it.
        /// </summary>
        private Queue<IRepairSystem> _repairLst = new Queue<IRepairSystem>();
        /// <summary>
        /// Set by ContinueRepair; false means the user chose Back, so no further attempt is started
        /// and the failure becomes final.
        /// </summary>
        private bool _isContinueRepair = true;
        /// <summary>
        /// Released by ContinueRepair to unblock a thread waiting in GuideToDeviceState.
        /// </summary>
        private AutoResetEvent _waitContinue = new AutoResetEvent(false);
        /// <summary>
        /// Last accepted raw progress of the running attempt, on the child's own 0–100 scale; used
        /// to move _retryStartPos forward when the next attempt starts.
        /// </summary>
        private double _lastProgress = 0;
        /// <summary>
        /// Overall progress value at which the current attempt's share of the bar begins.
        /// </summary>
        private double _retryStartPos = 0;
        /// <summary>
        /// Width of the overall progress range given to the current attempt; recomputed in
        /// OnRepairBegin.
        /// </summary>
        private double _subTotal = 0;
        /// <summary>
        /// Error code of the most recent failed RepairSystemImpl attempt. RepairSystemA4Impl
        /// failures leave it unchanged, so it still drives guidance decisions and the final error
        /// code after those attempts run.
        /// </summary>
        private int _lastiTunesRepairErrorCode = 0;
        /// <summary>
        /// Ordered labels for the attempts started and the guidance steps taken, joined into the
        /// final report.
        /// </summary>
        private List<string> _gaRepairPath = new List<string>();
        private string _productType = string.Empty;
        private string _startDeviceMode = string.Empty;
        /// <summary>
        /// Set by StopRepair so that a failure caused by stopping is reported directly instead of
        /// starting another attempt.
        /// </summary>
        private bool _stopFlag = false;
        public bool DeepRepair { get; private set; }
        public string DeviceEcid { get; private set; }
        public string FirmwareExtractedPath { get; private set; }
        public string FirmwareFile { get; private set; }

        /// <summary>
        /// Subscribes OnAllRepairFinishedGA to its own finish event here, so that handler runs
        /// before any subscriber added after construction.
        /// </summary>
        public RepairFlowImpl(string ecid, string firmwareExtracted /*解压后的文件目录*/,string firmwareFile, bool deepRepair, string productType)
        {
            this.DeviceEcid = ecid;
            this.FirmwareExtractedPath = firmwareExtracted;
            this.DeepRepair = deepRepair;
            this.FirmwareFile = firmwareFile;

            this.RepairFinishedEvent += OnAllRepairFinishedGA;
            this._productType = productType;
        }

        public bool StartRepair()
        {
            // Resetting this matters: OnRepairFinished passes -8 to RepairingErrorEvent only while
            // no RepairSystemImpl failure has been recorded in the run.
            this._lastiTunesRepairErrorCode = 0;
            //初始化执行列表
            this._repairLst.Clear();
            // Every attempt gets the same 3,600,000 ms (60 minute) limit.
            int timeOut = 3600000; //60分钟超时
            // The enqueue order matters. CheckNeedToDFUWithErrorCode checks whether the next
            // queued item is a RepairSystemImpl, and the restart path in OnRepairFinished drains
            // the queue and runs only the last RepairSystemA4Impl.
            RepairSystemImpl itunesRepairImpl = new RepairSystemImpl(this.DeviceEcid, this.FirmwareExtractedPath, this.DeepRepair, true, timeOut);
            RepairSystemImpl itunesRepairImpl1 = new RepairSystemImpl(this.DeviceEcid, this.FirmwareExtractedPath, this.DeepRepair, true, timeOut);
            RepairSystemA4Impl a4RepairImpl = new RepairSystemA4Impl(this.DeviceEcid, this.FirmwareExtractedPath, FirmwareFile, this.DeepRepair, timeOut);
            RepairSystemA4Impl a4RepairImpl1 = new RepairSystemA4Impl(this.DeviceEcid, this.FirmwareExtractedPath, FirmwareFile, this.DeepRepair, timeOut);
            this._repairLst.Enqueue(itunesRepairImpl);//老方案1
            this._repairLst.Enqueue(itunesRepairImpl1);//老方案2
            this._repairLst.Enqueue(a4RepairImpl);
            this._repairLst.Enqueue(a4RepairImpl1);

            this._gaRepairPath.Clear();

            // Every child gets the same handlers. OnRepairFinishedForGA is added before
            // OnRepairFinished, so per-attempt reporting happens before the flow moves on.
            foreach (IRepairSystem child in this._repairLst)
            {
                child.RepairStaredEvent += OnRepairBegin;
                child.RepairProgressEvent += this.OnRepairProgress;
                child.RepairFinishedEvent += this.OnRepairFinishedForGA;
                child.RepairFinishedEvent += this.OnRepairFinished;
            }
            // Reset before the first Dequeue because OnRepairBegin reads _retryStartPos and the
            // queue count as soon as the first child raises its start event.
            this._stopFlag = false;
            this._isContinueRepair = true;
            this._retryStartPos = 0;
            this._lastProgress = 0;
            this._currentRepairObj = this._repairLst.Dequeue();
            // Only the first attempt gets OnRepairBeginAtFirst, which forwards RepairStaredEvent
            // to outside subscribers.
            this._currentRepairObj.RepairStaredEvent += this.OnRepairBeginAtFirst;
            this._currentRepairObj.StartRepair();
            // Returns without waiting; completion arrives through RepairFinishedEvent.
            return true;
        }

        public void StopRepair()
        {
            // The flag is set before the child is stopped, so OnRepairFinished sees the resulting
            // failure as a stop and does not retry.
            this._stopFlag = true;
            if (this._currentRepairObj != null)
            {
                this._currentRepairObj.StopRepair();
            }
        }

        /// <summary>
        /// Called after RepairInterrupEvent; this is the only call that releases a flow blocked in
        /// GuideToDeviceState.
        /// </summary>
        public void ContinueRepair(bool isContinue)
        {
            // The flag is written before Set, so the thread waking in GuideToDeviceState reads the
            // user's choice.
            this._isContinueRepair = isContinue;
            this._waitContinue.Set();


            // Reports the choice as Continue or Back, under an action chosen by DeepRepair.
            GAAction gaEnumAction;
            if (this.DeepRepair)
            {
                gaEnumAction = GAAction.ProRepairFailedToRecovery;
            }
            else
            {
                gaEnumAction = GAAction.StaRepairFailedToRecovery;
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
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = gaEnumAction, Label = choiceLabel });
        }

        /// <summary>
        /// True once the user has chosen not to continue; StartRepair sets it back.
        /// </summary>
        public bool IsInterrupRepair { get { return !this._isContinueRepair; } }

        private void OnRepairBeginAtFirst(object sender, EventArgs args)
        {
            // Stores the device state at the start of the first attempt as a label for the
            // per-attempt reports; any state other than Normal, DFU or Recovery becomes UnConnect.
            switch (DeviceManager.Instance.CurrentDevice.State)
            {
                case DeviceState.Normal:
                    this._startDeviceMode = "Normal";
                    break;
                case DeviceState.DFU:
                    this._startDeviceMode = "DFU";
                    break;
                case DeviceState.Recovery:
                    this._startDeviceMode = "Recovery";
                    break;
                default:
                    this._startDeviceMode = "UnConnect";
                    break;
            }

            if (this.RepairStaredEvent != null)
            {
                this.RepairStaredEvent(this, args);
            }

            // The stuck-step timer is armed only when the first attempt is a RepairSystemImpl.
            RepairSystemImpl itunesRepair;
            if ((itunesRepair = sender as RepairSystemImpl) != null)
            {
                //说明第一次就安装的是传统的模式-尝试添加修复失败界面
                DetectFixDriveTimer(itunesRepair);
            }
        }

        private void OnRepairBegin(object sender, EventArgs args)
        {
            // Adds a label for the attempt type. RepairSystemImpl labels depend on OriginalPlan;
            // RepairSystemA4Impl labels depend on whether the Recovery restart path set NeedSpace.
            RepairSystemImpl itunesRepair;
            if ((itunesRepair = sender as RepairSystemImpl) != null)
            {
                if (itunesRepair.OriginalPlan)
                {
                    //兼容两次
                    this._gaRepairPath.Add("iTunes1");
                }
                else
                {
                    this._gaRepairPath.Add("iTunes");
                }
            }
            else
            {
                RepairSystemA4Impl a4Repair;
                if ((a4Repair = sender as RepairSystemA4Impl) != null)
                {
                    if (a4Repair.NeedSpace > 0)
                    {
                        this._gaRepairPath.Add("Aisi1110");
                    }
                    else
                    {
                        this._gaRepairPath.Add("Aisi");
                    }
                }
            }

            // Splits the remaining range evenly between this attempt and those still queued.
            // Example: first attempt, start 0, three queued gives 100/4 = 25. If that attempt
            // reached 80 before failing, the next starts at 20 with two queued, giving (100-20)/3
            // ≈ 26.67. After a restart the queue is empty and the start is 0, so the subtotal is
            // 100.
            this._subTotal = (100 - this._retryStartPos) / (1 + this._repairLst.Count); //[start progress, 100]
        }

        private void OnRepairProgress(object sender, RepairProgressEventArgs args)
        {
            // Values below 0.5 are dropped before _lastProgress is updated, so they neither move
            // the overall bar nor shift the next attempt's start position.
            if (args.Progress < 0.5) return;//添加一个进度限制，过滤掉之前那两个0的状态，保证可以修复失败流程

            this._lastProgress = args.Progress;
            // Rescales in place on the shared args object, so handlers added later to the same
            // child see the rescaled value. Example: raw 50 with subtotal 25 and start 0 gives
            // 12.5.
            args.Progress = args.Progress * this._subTotal / 100 + this._retryStartPos;
            if (this.RepairProgressEvent != null)
            {
                this.RepairProgressEvent(this, args);
            }
        }

        /// <summary>
        /// Runs on whatever thread the child raises its finish on. That thread may block in
        /// WaitDeviceConnect and GuideToDeviceState before the next attempt is started from it.
        /// </summary>
        private void OnRepairFinished(object sender, RepairFinishedEventArgs args)
        {
            if (args == null) return;

            bool notifyRepairResult = true;
            this._currentRepairObj = null;
            // A success, or a failure after StopRepair, skips retrying and goes straight to the
            // final report.
            if (!args.IsSuccess && !this._stopFlag)
            {
                // -8 is passed on only when no earlier RepairSystemImpl failure was recorded in
                // this run; every other failure is reported as -1.
                if (this._lastiTunesRepairErrorCode == 0 && args.ErrorCode == -8)
                {
                    if (this.RepairingErrorEvent != null)
                    {
                        this.RepairingErrorEvent(this, new RepairingErrorEventArgs(args.ErrorCode));
                    }
                }
                else
                {
                    if (this.RepairingErrorEvent != null)
                    {
                        this.RepairingErrorEvent(this, new RepairingErrorEventArgs(-1));
                    }
                }

                // Recorded after the error event, so the check above compares against the previous
                // RepairSystemImpl failure and not this one.
                if (sender is RepairSystemImpl)
                {
                    this._lastiTunesRepairErrorCode = args.ErrorCode;
                }

                // With the queue empty, this failure falls through as the final result.
                if (this._repairLst.Count != 0)
                {
                    // Uses the last RepairSystemImpl error code, which may come from an earlier
                    // attempt if this one was a RepairSystemA4Impl.
                    DeviceState recoveryToState = this.CheckNeedGuideToState(this._lastiTunesRepairErrorCode);

                    int restoreSpace = 0;
                    bool restart = false;
                    // No guidance is needed, so it waits about a minute for the same ECID to
                    // reconnect. If the device does not reconnect, it guides the device into
                    // Recovery and restarts; if it does, the next queued attempt runs.
                    if (DeviceState.Unknow == recoveryToState)
                    {
                        int timeOut = 60000;
                        bool isConnect = false;
                        isConnect = this.WaitDeviceConnect(this.DeviceEcid, timeOut);

                        if (!this._stopFlag && !isConnect)
                        {
                            GuideToDeviceState(DeviceState.Recovery);
                            this._retryStartPos = this._lastProgress = 0;
                            restart = true;
                        }
                    }
                    else
                    {
                        // Blocks until ContinueRepair when RepairInterrupEvent has a subscriber.
                        // DFU guidance resets progress but still moves to the next queued attempt.
                        // Only Recovery triggers the restart path and asks DeviceManager for the
                        // needed restore space.
                        GuideToDeviceState(recoveryToState);
                        this._retryStartPos = this._lastProgress = 0;
                        if (recoveryToState == DeviceState.Recovery)
                        {
                            restart = true;
                            restoreSpace = DeviceManager.Instance.GetRestoreNeedSpace(this.DeviceEcid);
                        }
                    }

                    if (!this._stopFlag && this._isContinueRepair)
                    {
                        // The restart discards every queued attempt but the last, a
                        // RepairSystemA4Impl given StartRepair's order. It then hands that attempt
                        // the restore space, which changes its path label and its success message.
                        if (restart)
                        {
                            //继续跑第二套
                            while (this._repairLst.Count > 0)
                            {
                                this._currentRepairObj = this._repairLst.Dequeue();
                            }
                            RepairSystemA4Impl repairA4 = this._currentRepairObj as RepairSystemA4Impl;
                            if (repairA4 != null)
                            {
                                repairA4.NeedSpace = restoreSpace;
                            }

                            this._currentRepairObj.StartRepair();
                        }
                        else
                        {
                            // Moves the start forward by how far the failed attempt got on its
                            // share. Example: start 0, subtotal 25, last raw 80 gives 20.
                            this._retryStartPos = this._lastProgress * this._subTotal / 100 + this._retryStartPos;
                            this._currentRepairObj = this._repairLst.Dequeue();
                            this._currentRepairObj.StartRepair();
                        }
                        // The newly started attempt now owns the outcome, so this failure is not
                        // raised as final.
                        notifyRepairResult = false;
                    }
                }
            }

            // Reached on success, after a stop, when no attempts remain, or when the user declined
            // to continue.
            if (notifyRepairResult)
            {
                RepairFinishedEventArgs repairResult = new RepairFinishedEventArgs();
                if (!args.IsSuccess)
                {
                    // On failure the reported code is the last RepairSystemImpl code, not
                    // necessarily this attempt's; on success it stays at the default.
                    repairResult.ErrorCode = this._lastiTunesRepairErrorCode;
                }
                repairResult.IsSuccess = args.IsSuccess;
                repairResult.Message = args.Message;
                if (this.RepairFinishedEvent != null)
                {
                    this.RepairFinishedEvent(this, repairResult);
                }
            }
        }

        /// <summary>
        /// Recovery is checked before DFU; Unknow means no guidance is needed.
        /// </summary>
        private DeviceState CheckNeedGuideToState(int errorCode)
        {
            DeviceState state = DeviceState.Unknow;

            if (this.CheckNeedToRecoveryWithErrorCode(errorCode))
            {
                state = DeviceState.Recovery;
            }
            else if (this.CheckNeedToDFUWithErrorCode(errorCode))
            {
                state = DeviceState.DFU;
            }

            return state;
        }

        private bool CheckNeedToRecoveryWithErrorCode(int errorCode)
        {
            bool needRecovery = false;

            // Only standard (non-deep) repairs are guided to Recovery, and only for code 1110.
            if(!this.DeepRepair && 1110 == errorCode)
            {
                needRecovery = true;
            }

            return needRecovery;
        }

        private bool CheckNeedToDFUWithErrorCode(int errorCode)
        {
            bool needDfu = false;
            // DFU guidance needs one of these two codes, a device firmware version of at least
            // 14.6, and a RepairSystemImpl at the head of the queue. With StartRepair's order,
            // that last condition holds only after the first attempt fails. Peek cannot throw here
            // because the caller checks that the queue is non-empty.
            if (errorCode == 14 || errorCode == 268439554)
            {
                Version target = new Version(14, 6);
                if (VersionHelper.VersionConvert(ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.Version) >= target)
                {
                    RepairSystemImpl repairSystemImpl;
                    if ((repairSystemImpl = this._repairLst.Peek() as RepairSystemImpl) != null)
                    {
                        needDfu = true;
                    }
                }
            }

            return needDfu;
        }

        private void GuideToDeviceState(DeviceState state)
        {
            // With no subscriber it returns immediately, records no path label and does not wait.
            if (this.RepairInterrupEvent == null) return;

            // Reset clears any earlier Set, so a leftover signal cannot skip the wait below.
            this._waitContinue.Reset();

            if (DeviceState.Recovery == state)
            {
                this._gaRepairPath.Add("Recovery");
            }
            else if(DeviceState.DFU == state)
            {
                // The DFU label carries the triggering error code, e.g. DFU14.
                this._gaRepairPath.Add(string.Format("DFU{0}",this._lastiTunesRepairErrorCode));
            }

            this.RepairInterrupEvent(this, new RepairInterrupEventArgs(state));
            // Blocks the calling thread, which is the thread that raised the child's finish event,
            // until ContinueRepair sets the event.
            this._waitContinue.WaitOne();
        }

        /// <summary>
        /// Sends results for each attempt. Two messages go out for every attempt: the result code,
        /// then the code with repair mode and starting device mode. A labelled statistics message
        /// is added only for RepairSystem, for deep ResetDevice and for deep iOSToBetaVersion.
        /// </summary>
        private void OnRepairFinishedForGA(object sender, RepairFinishedEventArgs args)
        {
            bool isA4Repair = (sender is RepairSystemA4Impl);

            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = isA4Repair ? GAAction.AppGuideRepairResult : GAAction.itunesRepairResult, Label = args.ErrorCode.ToString() });
            string repairMethod = this.DeepRepair ? "ProRepair" : "StaRepair";
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = isA4Repair ? GAAction.AppGuideStadardRepairResultOSModel : GAAction.iTunesStadardRepairResultOSModel, Label = string.Format("{0}_{1}_{2}", args.ErrorCode, repairMethod,this._startDeviceMode) });

            string strAction = string.Empty;
            string strCode = isA4Repair ? "i4Code" : "iTunesCode";

            Dictionary<string, string> labels = new Dictionary<string, string>();
            switch (ProductFunctionHelper.CurFunctionType)
            {
                case ProductFunction.RepairSystem:
                    {
                        strAction = DeepRepair ? "DeepRe" : "StandardRe";
                        labels.Add("Label0", strCode);
                        labels.Add("Label1", strAction);
                        labels.Add("Label5", string.Format("{0}", args.ErrorCode));
                        GA.GetInstance().SendMessageToGA(
                            new GAMessageEx
                            {
                                EnumAction = GAAction.RepairStatistics,
                                Labels = labels,
                            });
                        break;
                    }
                case ProductFunction.ResetDevice:
                    {
                        // Standard repairs under ResetDevice send nothing more.
                        if (!this.DeepRepair) { break; }

                        strAction = "Factory_Configuration";
                        labels.Add("Label0", strCode);
                        labels.Add("Label1", strAction);
                        labels.Add("Label5", string.Format("{0}", args.ErrorCode));
                        GA.GetInstance().SendMessageToGA(
                            new GAMessageEx
                            {
                                EnumAction = GAAction.RepairStatistics,
                                Labels = labels,
                            });
                    }
                    break;
                case ProductFunction.iOSToBetaVersion:
                    {
                        if (this.DeepRepair)
                        {
                            strAction = "Explorebeta";
                            labels.Add("Label0", strCode);
                            labels.Add("Label1", strAction);
                            labels.Add("Label5", string.Format("{0}", args.ErrorCode));
                            GA.GetInstance().SendMessageToGA(
                                new GAMessageEx
                                {
                                    EnumAction = GAAction.RepairStatistics,
                                    Labels = labels,
                                });
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs once when the whole flow ends, on the flow's own finish event. It joins the path
        /// labels with a trailing dash (steps A and B give A-B-) and sends them under a success or
        /// failure action chosen by DeepRepair.
        /// </summary>
        private void OnAllRepairFinishedGA(object send,RepairFinishedEventArgs args)
        {
            StringBuilder builder = new StringBuilder();
            // Read at report time, so this is the device state after the last attempt, not at the
            // start.
            DeviceState deviceStateInMatch = DeviceManager.Instance.CurrentDevice.State;
            //score->repair stat
            GAAction action;
            string repairProgressAppendMsg = string.Empty;

            foreach (string step in this._gaRepairPath)
            {
                builder.Append(step);
                builder.Append("-");
            }

            // Overwritten in both branches below.
            action = GAAction.Start;
            if (args.IsSuccess)
            {
                if (this.DeepRepair)
                {
                    action = GAAction.ProRepairSuccess007Situation;

                    switch (deviceStateInMatch)
                    {
                        case DeviceState.Normal:
                            {
                                repairProgressAppendMsg = "Deep_Normal";
                                break;
                            }
                        case DeviceState.DFU:
                            {
                                repairProgressAppendMsg = "Deep_DFU";
                                break;
                            }
                        case DeviceState.Recovery:
                            {
                                repairProgressAppendMsg = "Deep_Recovery";
                                break;
                            }
                        default:
                            repairProgressAppendMsg = "Deep_Unknown";
                            break;
                    }
                }
                else
                {
                    action = GAAction.StaRepairSuccess007Situation;

                    switch (deviceStateInMatch)
                    {
                        case DeviceState.Normal:
                            {
                                repairProgressAppendMsg = "Sta_Normal";
                                break;
                            }
                        case DeviceState.DFU:
                            {
                                repairProgressAppendMsg = "Sta_DFU";
                                break;
                            }
                        case DeviceState.Recovery:
                            {
                                repairProgressAppendMsg = "Sta_Recovery";
                                break;
                            }
                        default:
                            repairProgressAppendMsg = "Sta_Unknown";
                            break;
                    }
                }

                //检查升级或者降级
                switch (ProductFunctionHelper.CurFunctionType)
                {
                    case ProductFunction.iOSToBetaVersion:
                    case ProductFunction.iOSDowngrade:
                        {
                            GA.GetInstance().SendMessageToGA(
                            new GAMessageEx
                            {
                                EnumAction = GAAction.RepairSuccessStatue,
                                Label = repairProgressAppendMsg,
                            });
                            break;
                        }
                    case ProductFunction.iOSUpgrade:
                        {
                            GA.GetInstance().SendMessageToGA(
                            new GAMessageEx
                            {
                                EnumAction = GAAction.Upgrade_success,
                                Label = string.Format("{0}_{1}", ParamesMgr.CurParames.DeviceType, ParamesMgr.CurParames.FirmwareVersion),
                            });
                            break;
                        }
                }
            }
            else
            {
                action = this.DeepRepair ? GAAction.ProRepairFailed007Situation : GAAction.StaRepairFailed007Situation;
            }
            GA.GetInstance().SendMessageToGA(
                new GAMessageEx
                {
                    EnumAction = action,
                    Label = builder.ToString()
                });

            //降级repair
            if (ProductFunction.iOSDowngrade == ProductFunctionHelper.CurFunctionType)
            {
                this.OnAllRepairFinishedWithDowngradeGA(send, args);
            }
        }

        /// <summary>
        /// Repeats the path string under downgrade-specific actions and, on success, also sends
        /// device type and firmware version.
        /// </summary>
        private void OnAllRepairFinishedWithDowngradeGA(object send, RepairFinishedEventArgs args)
        {
            StringBuilder builder = new StringBuilder();
            DeviceState deviceStateInMatch = DeviceManager.Instance.CurrentDevice.State;
            //score->repair stat
            GAAction action;
            foreach (string step in this._gaRepairPath)
            {
                builder.Append(step);
                builder.Append("-");
            }
            action = GAAction.Start;
            if (args.IsSuccess)
            {
                GA.GetInstance().SendMessageToGA(
                new GAMessageEx
                {
                    EnumAction = GAAction.depth_downgrade_success,
                    Label = string.Format("{0}_{1}", ParamesMgr.CurParames.DeviceType, ParamesMgr.CurParames.FirmwareVersion),
                });

                action = GAAction.depth_downgrade_success_situation;
            }
            else
            {
                action = GAAction.depth_downgrade_failed_situation;
            }
            GA.GetInstance().SendMessageToGA(
                new GAMessageEx
                {
                    EnumAction = action,
                    Label = builder.ToString()
                });
        }

        /// <summary>
        /// Polls once a second for the device with this ECID. The bound is inclusive, so 60000 ms
        /// gives 61 checks and about 61 seconds of sleeping before it returns false.
        /// </summary>
        private bool WaitDeviceConnect(string ecid, int waitTime /*Milliseconds*/)
        {
            bool ret = false;

            int sleepStep = 1000;
            int totalSpan = 0;

            while (totalSpan <= waitTime)
            {
                if (DeviceManager.CheckHasDeviceConnected() && DeviceManager.Instance.CurrentDevice.ECID == ecid)
                {
                    ret = true;
                    break;
                }

                Thread.Sleep(sleepStep);
                totalSpan += sleepStep;
            }

            return ret;
        }

        /// <summary>
        /// Arms a one-shot timer only if no Normal state was seen during this run and the device
        /// was in Recovery before the repair. The timer starts when the attempt reports step 1 and
        /// stops on any step other than 0 or 1. It is disposed when the attempt finishes.
        /// </summary>
        private void DetectFixDriveTimer(RepairSystemImpl impl)
        {
            if (impl == null)
            {
                return;
            }

            if (!DeviceStateRecoderFor4013Helper.Instance.HasNormalDetectInRunCycle && RepairResultMgr.Instance.DeviceStateBefoneRepair == DeviceState.Recovery)
            {
                System.Timers.Timer timer = null;
                // 150000 ms is 150 seconds; with AutoReset false it fires at most once per start.
                timer = new System.Timers.Timer(150000);
                timer.AutoReset = false;
                // Elapsed runs on a thread-pool thread, not on the repair thread.
                timer.Elapsed += (p, q) => 
                {
                    if (this.RepairingFixDriveEvent != null)
                    {
                        this.RepairingFixDriveEvent(this, null);
                    }
                };

                impl.RepairProgressEvent += delegate(object p,RepairProgressEventArgs q) 
                {
                    if (q.Step == 1)
                    {
                        // Repeated step-1 reports do not call Start again. After the timer elapses
                        // Enabled is false, so a later step-1 report starts a new countdown.
                        if (timer != null && !timer.Enabled)
                        {
                            timer.Start();
                        }
                    }
                    else if (q.Step == 0)
                    {
                        //瞬间完成-不管
                    }
                    else
                    {
                        if (timer != null)
                        {
                            timer.Stop();
                        }
                    }
                };

                // Setting timer to null makes any later progress callbacks from this attempt do
                // nothing.
                impl.RepairFinishedEvent += delegate(object p, RepairFinishedEventArgs q)
                {
                    if (timer != null)
                    {
                        timer.Stop();
                        timer.Dispose();
                        timer = null;
                    }
                };
            }
        }
    }
}
