/*
 * Runs irestore.exe from the application folder to restore a device, and relays its progress over
 * a named pipe. StartRepair raises the started event, builds the command line from the
 * constructor's options and passes it to Repair on a background task. Repair creates the pipe
 * server, starts the process through RunExe and waits for the tool to connect. It then reads
 * binary progress messages until the pipe disconnects, and the exit code sets the finished result.
 * _repairProcess is shared by Repair, RunExe's timeout task, StopRepair and the step timers, and
 * any of them may kill it.
 */
using System;
using System.Diagnostics;
using System.IO;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Message;
using System.IO.Pipes;
using System.Text;
using ReiBoot.Manager;
using System.Timers;

namespace ReiBoot.RepairSystem.Implementation
{
    class RepairSystemImpl : IRepairSystem
    {
        private Process _repairProcess;

        public event RepairStartedEventHandler RepairStaredEvent;

        public event RepairProgressEventHandler RepairProgressEvent;

        public event RepairFinishedEventHandler RepairFinishedEvent;


        public bool DeepRepair { get; private set; }

        public bool OriginalPlan { get; private set; }

        public string DeviceEcid { get; private set; }

        public string FirmwareExtractedPath { get; private set; }

        /// <summary>
        /// RepairTimeOut < 0 timeout is infinite
        /// </summary>
        public int RepairTimeOut { get; set; } = -1;

        /// <summary>
        /// timeout replaces the -1 default; only a positive value makes RunExe enforce it, so 0
        /// also means no limit.
        /// </summary>
        public RepairSystemImpl(string ecid, string firmwareExtracted, bool deepRepair, bool isOriginal, int timeout)
        {
            DeviceEcid = ecid;
            FirmwareExtractedPath = firmwareExtracted;
            DeepRepair = deepRepair;
            OriginalPlan = isOriginal;
            RepairTimeOut = timeout;
        }

        /// <summary>
        /// Always returns true, because Repair runs on a pool task and reports its real outcome
        /// later through RepairFinishedEvent.
        /// </summary>
        public bool StartRepair()
        {
            LogHelper.WriteLog("RepairSystemImpl, StartRepair");
            LogHelper.WriteLog($"RepairSystemImpl IsDeepRepair:{DeepRepair}");

            RepairStaredEvent?.Invoke(this, new EventArgs());

           
            // Example with OriginalPlan and DeepRepair set, ECID 123 and path C:\fw, the arguments
            // are: -o -e -v -i 123 -p \\.\pipe\restorepipe -f "C:\fw".
            StringBuilder sbCmd = new StringBuilder();
            sbCmd.Clear();
            if (OriginalPlan)
            {
                sbCmd.Append(" -o");
            }

           
            sbCmd.Append(DeepRepair ? " -e -v":" -v");
            sbCmd.Append(" -i " + DeviceEcid);
            // This pipe name must match the restorepipe server that Repair creates, or the tool
            // can never connect.
            sbCmd.Append(" -p " + @"\\.\pipe\restorepipe");
            // The path is quoted so a folder name with spaces stays one argument.
            sbCmd.Append(" -f \"" + FirmwareExtractedPath + "\"");

            LogHelper.WriteLog($"Brush command:{sbCmd.ToString()}");
            System.Threading.Tasks.Task.Factory.StartNew(() => Repair(sbCmd.ToString()));
            return true;
        }

        public void StopRepair()
        {
            // Kills only a process that is still running; before RunExe has run, _repairProcess is
            // null and nothing happens.
            if(_repairProcess !=null && !_repairProcess.HasExited)
            {
                _repairProcess.Kill();
            }
        }

        /// <summary>
        /// Disposing only stops the process; the pipe is closed by Repair's own using block.
        /// </summary>
        public void Dispose()
        {
            StopRepair();
        }

        private void Repair(string arg)
        {
            // The pipe server is created before the process starts, so it already exists when the
            // tool connects; asynchronous mode goes with the BeginWaitForConnection wait below.
            using (NamedPipeServerStream pipeStream = new NamedPipeServerStream("restorepipe", PipeDirection.InOut, 5,
                   PipeTransmissionMode.Message, PipeOptions.Asynchronous))
            {
                var repairFinishedArgs = new RepairFinishedEventArgs();
                // Starts as a failure, so every path that does not reach exit code 0 reports
                // IsSuccess false.
                repairFinishedArgs.IsSuccess = false;

                if (RunExe(arg))
                {
                    // Waits until the tool connects, or stops waiting once the tool has exited.
                    var connectResult = pipeStream.BeginWaitForConnection(null, null);
                    // Polls every 500 ms, so a tool that dies before connecting cannot hold this
                    // thread forever.
                    while (!connectResult.AsyncWaitHandle.WaitOne(500) && !_repairProcess.HasExited)
                    {
                    }
                    // EndWaitForConnection is called only when the wait finished; if the process
                    // exited first, IsConnected stays false and only a failure is logged.
                    if (connectResult.IsCompleted)
                    {
                        pipeStream.EndWaitForConnection(connectResult);
                    }
                    
                    if (!pipeStream.IsConnected)
                    {
                        LogHelper.WriteLog("管道Pipe connection failure");
                    }
                    else
                    {
                        using (StreamReader sr = new StreamReader(pipeStream, Encoding.ASCII))
                        {
                            try
                            {
                                while (true)
                                {
                                    // A disconnected pipe means the tool closed its end, so the
                                    // exit code becomes the final result.
                                    if (!pipeStream.IsConnected)
                                    {
                                        _repairProcess.WaitForExit();
                                        if (!_repairProcess.HasExited)
                                        {
                                            break;
                                        }

                                        int exitCode = _repairProcess.ExitCode;
                                        
                                        // Exit code 0 is success and -8 is kept as the error code
                                        // itself; any other non-zero code is replaced by the code
                                        // DeviceManager reads from the restore log for this ECID.
                                        if (exitCode == 0)
                                        {
                                            repairFinishedArgs.IsSuccess = true;
                                        }
                                        else
                                        {
                                            // 针对restmode等待重置关系中出现的问题，做特殊处理
                                            if (exitCode == -8)
                                            {
                                                repairFinishedArgs.ErrorCode = -8;
                                            }
                                            else
                                            {
                                                repairFinishedArgs.ErrorCode = DeviceManager.Instance.GetRestoreLogCode(DeviceEcid, true);
                                            }
                                        }

                                        LogHelper.WriteLog($"Itres:{exitCode}");
                                        break;
                                    }

                                    // A fresh 1024-byte buffer per read; in message mode one Read
                                    // returns data from at most one message, and a 0-byte read
                                    // just loops back to the IsConnected check.
                                    var bytes = new byte[1024];
                                    var bytesRead = pipeStream.Read(bytes, 0, bytes.Length);

                                    // Messages of 4 bytes or fewer are ignored. Bytes 0 to 3 hold
                                    // the step and bytes 4 to 7 the progress, in machine byte
                                    // order. For example, 03 00 00 00 32 00 00 00 gives step 3 and
                                    // progress 50.
                                    if (bytesRead > 4)
                                   
                                    {
                                        var step = BitConverter.ToInt32(bytes, 0);
                                        var progress = BitConverter.ToInt32(bytes, 4);
                                      
                                        // Steps 12 and 13 raise no progress event. Instead, a
                                        // one-shot 10-second timer kills the tool if it is still
                                        // running, and each such message starts another timer.
                                        if (step == 12 || step == 13)
                                        {
                                            var timer = new Timer(10000) { AutoReset = false };
                                            timer.Elapsed += (e, a) =>
                                            {
                                                StopRepair();
                                            };
                                            timer.Start();
                                        }
                                        else
                                        {
                                            LogHelper.WriteLog($"Repair progress step:{step} progress :{progress}");
                                            RepairProgressEventArgs args = new RepairProgressEventArgs();
                                            // The int progress is widened into the double
                                            // Progress.
                                            args.Progress = progress;
                                            args.Sender = this;
                                            args.Step = step;
                                            RepairProgressEvent?.Invoke(this, args);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any read or handler failure ends the loop and kills the tool;
                                // the result keeps whatever was set before the failure.
                                LogHelper.WriteLog(ex.Message, ex);
                                StopRepair();
                            }
                            finally
                            {
                                sr.Close();
                                pipeStream.Close();
                            }   
                        }
                    }
                }

                // Raised on the repair task's thread, so UI handlers must marshal back to their
                // own thread.
                RepairFinishedEvent?.Invoke(this, repairFinishedArgs);
                LogHelper.WriteLog($"RepairSystemImpl, RepairFinished");
            }
            
        }

        
        /// <summary>
        /// Creates a new Process on each call and stores it in _repairProcess, then starts
        /// irestore.exe hidden and without a shell. Returns false only when Start throws or returns
        /// false.
        /// </summary>
        private bool RunExe(string arg)
        {
            _repairProcess = new Process();
            _repairProcess.StartInfo.Arguments = arg;
            _repairProcess.StartInfo.CreateNoWindow = true;
            _repairProcess.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "irestore.exe");
            _repairProcess.StartInfo.UseShellExecute = false;
            _repairProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            bool started;
            try
            {
                started = _repairProcess.Start();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
                started = false;
            }
            if (!started)
            {
                LogHelper.WriteLog("RepairSystemImpl, Failed to load irestore process");
                return false;
            }

            // Watchdog task: with a positive RepairTimeOut it waits that many milliseconds and
            // kills a still-running tool, so 600000 kills after ten minutes. With zero or a
            // negative value it ends at once and no limit applies.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    if (RepairTimeOut > 0)
                    {
                        if (!_repairProcess.WaitForExit(RepairTimeOut))
                        {
                            _repairProcess.Kill();
                        }
                    }
                }
                catch (Exception)
                {
                    //irecovery, irecovery.exe causes an exception if it ends itself
                }
            });
            // True means only that the process started; the outcome is read later from the pipe
            // and the exit code.
            return true;
        }

    }
}
