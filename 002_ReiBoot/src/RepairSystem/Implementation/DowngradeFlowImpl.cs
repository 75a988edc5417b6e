/*
 * Runs a repair as up to two attempts of the same kind, one after the other, and shows them to
 * callers as a single repair with one progress scale and one finished event. StartRepair queues
 * both attempts, wires their events to private handlers and starts the first. OnRepairFinished
 * then either waits for the device and starts the next attempt or reports the final result. Each
 * attempt's progress is rescaled into the part of 0–100 left by earlier attempts, using
 * _retryStartPos and _subTotal, which the begin, progress and finish handlers share. Path tokens
 * collected during the run are sent as a statistics message when the combined finished event
 * fires.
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

namespace ReiBoot.RepairSystem.Implementation
{
    internal class DowngradeFlowImpl : IRepairFlow, IRepairSystem
    {
        /// <summary>
        /// Attempt now running. It is cleared on each finish and set again only when a retry
        /// starts, so StopRepair does nothing between attempts.
        /// </summary>
        private IRepairSystem _currentRepairObj;
        /// <summary>
        /// Raw 0–100 progress last reported by the running attempt; it is used to work out where
        /// the next attempt's range starts.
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
        /// <summary>
        /// Error code of the last failed attempt that was not stopped; 0 until one fails. It is
        /// reported in the final finished event and in the DFU path token.
        /// </summary>
        private int _lastiTunesRepairErrorCode = 0;
        private Queue<IRepairSystem> _repairLst = new Queue<IRepairSystem>();
        private bool _stopFlag = false;
        /// <summary>
        /// Blocks GuideToDeviceState until ContinueRepair signals it.
        /// </summary>
        private AutoResetEvent _waitContinue = new AutoResetEvent(false);
        /// <summary>
        /// False after ContinueRepair(false); this blocks any retry and makes IsInterrupRepair
        /// true.
        /// </summary>
        private bool _isContinueRepair = true;
        /// <summary>
        /// Tokens added at each attempt start and each guided state, joined into the statistics
        /// label when the whole repair ends.
        /// </summary>
        private List<string> _gaRepairPath = new List<string>();

        /// <summary>
        /// productType is accepted but not stored. The flow subscribes to its own finished event
        /// here, so the statistics handler runs before any handler that callers add later.
        /// </summary>
        public DowngradeFlowImpl(string ecid, string firmwareExtracted, string firmwareFile, bool deepRepair,string productType)
        {
            DeviceEcid = ecid;
            FirmwareExtractedPath = firmwareExtracted;
            DeepRepair = deepRepair;
            FirmwareFile = firmwareFile;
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
        public string FirmwareFile{ get; private set; }

        /// <summary>
        /// Resets all per-run state, so the same object can be started again. Returns true once the
        /// first attempt has been told to start, not when the repair succeeds.
        /// </summary>
        public bool StartRepair()
        {
            _lastiTunesRepairErrorCode = 0;
            _repairLst.Clear();
            // One hour per attempt, in milliseconds.
            int repairTimeout = 3600000;
            // Both attempts are built with identical arguments, so the second is a plain retry of
            // the first.
            var itunesRepairObj_first = new RepairSystemImpl(DeviceEcid, FirmwareExtractedPath, DeepRepair, true, repairTimeout);
            var itunesRepairObj_second = new RepairSystemImpl(DeviceEcid, FirmwareExtractedPath, DeepRepair, true, repairTimeout);
  
            _repairLst.Enqueue(itunesRepairObj_first);
            _repairLst.Enqueue(itunesRepairObj_second);

            _gaRepairPath.Clear();
            // Handlers are attached in this order, so on each finish the statistics handler runs
            // before OnRepairFinished.
            foreach (var repairObj in _repairLst)
            {
                repairObj.RepairStaredEvent += OnRepairBegin;
                repairObj.RepairProgressEvent += OnRepairProgress;
                repairObj.RepairFinishedEvent += OnRepairFinishedForGA;
                repairObj.RepairFinishedEvent += OnRepairFinished;
            }
            _stopFlag = false;
            _isContinueRepair = true;
            _retryStartPos = 0.0;
            _lastProgress = 0.0;
            // Dequeuing leaves one attempt in the queue, which OnRepairBegin uses to give the
            // first attempt half of the range.
            _currentRepairObj = _repairLst.Dequeue();
            // Only the first attempt gets this handler, so callers see one started event for the
            // whole run.
            _currentRepairObj.RepairStaredEvent += OnRepairBeginAtFirst;
            _currentRepairObj.StartRepair();
            return true;
        }

        /// <summary>
        /// The flag is set before the attempt is stopped, so its finished event is treated as final
        /// rather than as a failure to retry.
        /// </summary>
        public void StopRepair()
        {
            _stopFlag = true;
            if(_currentRepairObj != null)
                _currentRepairObj.StopRepair();
        }

        public void ContinueRepair(bool isContinue)
        {
            // The flag is written before Set, so the waiting thread reads the new value.
            _isContinueRepair = isContinue;
            _waitContinue.Set();
        }

        public bool IsInterrupRepair
        {
            get
            {
                return !_isContinueRepair;
            }
        }

        /// <summary>
        /// Forwards the started event, then arms the driver-fix timer, which happens for the first
        /// attempt only.
        /// </summary>
        private void OnRepairBeginAtFirst(object sender, EventArgs args)
        {
            if (RepairStaredEvent != null)
                RepairStaredEvent(this, args);
            var impl = sender as RepairSystemImpl;
            if (impl != null)
            {
                DetectFixDriveTimer(impl);
            }
        }

        /// <summary>
        /// Adds a path token chosen by the sender's type and flag, then sizes the range for this
        /// attempt.
        /// </summary>
        private void OnRepairBegin(object sender, EventArgs args)
        {
            RepairSystemImpl impl = sender as RepairSystemImpl;
            if(impl != null)
            {
                if (impl.OriginalPlan == true)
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
            }
            // Example: the first attempt starts with one attempt queued, so (100 − 0) / 2 = 50. If
            // it fails at 40, the retry starts at 20 with none queued, so (100 − 20) / 1 = 80.
            _subTotal = (100.0 - _retryStartPos) / (1 + _repairLst.Count);
        }

        /// <summary>
        /// Reports under 0.5 are dropped entirely: they neither move _lastProgress nor reach
        /// callers. Other reports are mapped into the attempt's share; for example, 40 with
        /// _subTotal 50 and start 0 gives 20. The rewritten args are then forwarded with this flow
        /// as sender.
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

        private void OnRepairFinished(object sender, RepairFinishedEventArgs args)
        {
            if (args == null)
                return;
            bool sendFinishEvent = true;
            // The attempt is over, so StopRepair has nothing to stop until a retry starts.
            _currentRepairObj = null;
            if (!args.IsSuccess && !_stopFlag)
            {
                // The error event carries -8 only when no earlier attempt failed and this one
                // failed with -8; every other failure is reported as -1.
                if (_lastiTunesRepairErrorCode == 0 && args.ErrorCode == -8)
                {
                    if (RepairingErrorEvent != null)
                        RepairingErrorEvent(this, new RepairingErrorEventArgs(args.ErrorCode));
                }
                else
                {
                    if (RepairingErrorEvent != null)
                        RepairingErrorEvent(this, new RepairingErrorEventArgs(-1));
                }
                    
                if (sender is RepairSystemImpl)
                    _lastiTunesRepairErrorCode = args.ErrorCode;

                // A retry needs an attempt still queued, the device with the same ECID back within
                // 60 seconds, no stop request and no refusal to continue. Otherwise the failure
                // becomes final.
                if (_repairLst.Count != 0)
                {
                    int maxWaitTime = 60 * 1000;
                    bool needRetry = false;
                    // Blocks the thread that raised the finished event for up to about a minute.
                    needRetry = WaitDeviceConnect(DeviceEcid, maxWaitTime);
                    if (!_stopFlag && _isContinueRepair)
                    {
                        if (needRetry)
                        {
                            // The point the failed attempt reached becomes the retry's start; for
                            // example, 40% of a 50-wide range from 0 gives 20.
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
                    // On failure this reports the code of the last failed attempt that was not
                    // stopped, not necessarily this attempt's own code. Success leaves ErrorCode
                    // at its default.
                    eventArgs.ErrorCode = _lastiTunesRepairErrorCode;
                }
                eventArgs.IsSuccess = args.IsSuccess;
                eventArgs.Message = args.Message;
                if (RepairFinishedEvent != null)
                    RepairFinishedEvent(this, eventArgs);
            }
        }

        /// <summary>
        /// Does nothing when there is no interrupt subscriber. Otherwise it records a Recovery or
        /// DFU token (the DFU token carries the last error code), raises the interrupt and blocks
        /// the calling thread until ContinueRepair signals.
        /// </summary>
        private void GuideToDeviceState(DeviceState state)
        {
            if (RepairInterrupEvent == null)
                return;
            // Reset drops any earlier signal, so the wait below ends only on a ContinueRepair made
            // after this interrupt.
            _waitContinue.Reset();
            if (DeviceState.Recovery == state)
            {
                _gaRepairPath.Add("Recovery");
            }
            else if (DeviceState.DFU == state)
            {
                _gaRepairPath.Add(string.Format("DFU{0}",_lastiTunesRepairErrorCode));
            }
            RepairInterrupEvent(this, new RepairInterrupEventArgs(state));
            _waitContinue.WaitOne();
        }

        private void OnRepairFinishedForGA(object sender, RepairFinishedEventArgs args)
        {
        }

        /// <summary>
        /// Sends the combined statistics when the whole flow finishes. Tokens are joined with a
        /// trailing dash; for example, iTunes and iTunes give "iTunes-iTunes-". On success a
        /// separate message labelled with device type and firmware version is sent first. A
        /// standard success then sends the path with the action left at Start.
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
            if (args.IsSuccess)//start->success
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = DeepRepair ? GAAction.depth_downgrade_success_situation : GAAction.standard_downgrade_success_situation,
                    Label = string.Format("{0}_{1}",ParamesMgr.CurParames.DeviceType,ParamesMgr.CurParames.FirmwareVersion)
                });
                if (DeepRepair)
                    action = GAAction.depth_downgrade_success_situation;
            }
            else//start->fail
            {
                if (DeepRepair)
                    action = GAAction.depth_downgrade_failed_situation;
                else
                    action = GAAction.standard_downgrade_failed_situation;
            }
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = action,
                Label = sb.ToString()
            });
        }

        /// <summary>
        /// Polls once a second while elapsed time is at most waitTime, so 60000 gives up to 61
        /// checks and 60 seconds of sleep. Returns true as soon as a connected device reports the
        /// expected ECID.
        /// </summary>
        private bool WaitDeviceConnect(string ecid,int waitTime)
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
        
        private void DetectFixDriveTimer(RepairSystemImpl impl)
        {
            if (null == impl)
            {
                return;
            }
            // The timer is armed only when no normal-mode detection was recorded in this run cycle
            // and the device was in Recovery before the repair.
            if (!DeviceStateRecoderFor4013Helper.Instance.HasNormalDetectInRunCycle
                && RepairResultMgr.Instance.DeviceStateBefoneRepair == DeviceState.Recovery)
            {
                System.Timers.Timer timer = null;
                // One-shot 150-second timer. When it elapses, RepairingFixDriveEvent is raised
                // with null args on a thread-pool thread.
                timer = new System.Timers.Timer(150 * 1000);
                timer.AutoReset = false;
                timer.Elapsed += (p, q) =>
                {
                    if (RepairingFixDriveEvent != null)
                    {
                        RepairingFixDriveEvent(this, null);
                    }
                    
                    return;
                };
                // Step 1 starts the timer if it is not running, any step other than 0 and 1 stops
                // it, and step 0 leaves it as it is. A step-1 report after a stop restarts the
                // full 150 seconds.
                impl.RepairProgressEvent += (p, q) =>
                    {
                        if (q.Step == 1)
                        {
                            if (null != timer && !timer.Enabled)
                            {
                                timer.Start();
                            }
                        }
                        else if (q.Step != 0)
                        {
                            if (null != timer)
                            {
                                timer.Stop();
                            }
                        }

                        return;
                    };
                // All three lambdas share the captured timer variable, so setting it to null here
                // makes later progress reports skip the timer.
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

    }
}
