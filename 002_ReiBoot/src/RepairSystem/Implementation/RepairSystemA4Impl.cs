/*
 * Runs one repair attempt by launching an external irestore.exe process and reading its progress
 * over a named pipe. StartRepair raises the start event, builds the command line and passes it to
 * Repair on a background task, so it returns before any work is done. Repair creates the pipe
 * server, starts the process through RunExe and waits for it to connect. It then turns each pipe
 * message into a progress event and ends by raising the finish event, whose result comes from the
 * process exit code. A watchdog task kills the process after RepairTimeOut, and StopRepair or
 * Dispose kill it on demand.
 */
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Message;
using System;
using System.Diagnostics;
using ReiBoot.Interface;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace ReiBoot.RepairSystem.Implementation
{
    internal class RepairSystemA4Impl : IRepairSystem,IDisposable
    {
        public event RepairStartedEventHandler RepairStaredEvent;
        public event RepairProgressEventHandler RepairProgressEvent;
        public event RepairFinishedEventHandler RepairFinishedEvent;
        /// <summary>
        /// Set by RunExe; read by StopRepair, the watchdog and Repair.
        /// </summary>
        private Process _repairProcess;
        public bool DeepRepair { get; private set; }
        public string DeviceEcid { get; private set; }
        public string FirmwareExtractedPath { get; private set; }
        public string FirmwareFile { get; private set; }
        /// <summary>
        /// Set by RepairFlowImpl's Recovery restart path. When positive, a zero exit code ends as
        /// success with error code 0 and the message Error Code 1110.
        /// </summary>
        public int NeedSpace { get; set; }
        /// <summary>
        /// A value of zero or below disables the watchdog kill in RunExe.
        /// </summary>
        public int RepairTimeOut { get; set; } = -1; //Milliseconds
        public RepairSystemA4Impl(string ecid, string firmwareExtracted,string firmwareFile, bool deepRepair,int timeout)
        {
            this.DeviceEcid = ecid;
            this.FirmwareExtractedPath = firmwareExtracted;
            this.FirmwareFile = firmwareFile;
            this.DeepRepair = deepRepair;
            this.RepairTimeOut = timeout;
        }
        /// <summary>
        /// Raises the start event on the caller's thread before launching. The finish event comes
        /// later from a thread-pool thread.
        /// </summary>
        public bool StartRepair()
        {
            LogHelper.WriteLog("RepairSystemA4Impl, StartRepair");
            if (this.RepairStaredEvent != null)
            {
                this.RepairStaredEvent(this, new EventArgs());
            }

            string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            System.Text.StringBuilder sbCmd = new System.Text.StringBuilder();
            sbCmd.Clear();
            // Arguments in order: -e only for deep repair, -i with the ECID, -p with the pipe
            // path, -l with the quoted log folder, then the quoted extracted firmware path.
            sbCmd.Append(DeepRepair ? @" -e" : "");
            sbCmd.Append(@" -i " + DeviceEcid);
            // This pipe name must match the server name created in Repair, or the process can
            // never connect.
            sbCmd.Append(@" -p \\.\pipe\ts_irestore_x");
            sbCmd.Append(@" -l """ + logPath + @"""");
            sbCmd.Append(@" """ + FirmwareExtractedPath + @"""");
            LogHelper.WriteLog(string.Format("Brush command:{0}", sbCmd.ToString()));
            Task.Factory.StartNew(()=> {
                this.Repair(sbCmd.ToString());
            }, System.Threading.CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
            return true;
        }

        /// <summary>
        /// Killing the process ends the pipe session in Repair, which then finishes with a failed
        /// result.
        /// </summary>
        public void StopRepair()
        {
            if (this._repairProcess != null && !this._repairProcess.HasExited)
            {
                this._repairProcess.Kill();
            }
        }

        public void Dispose()
        { 
            this.StopRepair();
        }

        private void Repair(string arg)
        {
            // The server exists before the process starts, so the process can connect right away;
            // up to 5 instances in message mode are allowed.
            using (NamedPipeServerStream pipe = new NamedPipeServerStream(@"ts_irestore_x", PipeDirection.InOut, 5, PipeTransmissionMode.Message, PipeOptions.Asynchronous))
            {
                // Starts as a failure with code 0. That result is reported if the process fails to
                // start, never connects, or the read loop throws.
                RepairFinishedEventArgs repairResult = new RepairFinishedEventArgs();
                repairResult.IsSuccess = false;
                repairResult.ErrorCode = 0;

                if (RunExe(arg))
                {
                    // Waits until the tool connects or exits, whichever comes first.
                    IAsyncResult connectResult = pipe.BeginWaitForConnection(null, null);
                    // Waits in 500 ms slices so a process that exits without connecting does not
                    // leave this thread waiting forever.
                    while (!connectResult.AsyncWaitHandle.WaitOne(500) && !this._repairProcess.HasExited)
                    {
                    }
                    // EndWaitForConnection is called only if the wait finished, so an exit without
                    // a connection falls through to the not-connected branch.
                    if (connectResult.IsCompleted)
                    {
                        pipe.EndWaitForConnection(connectResult);
                    }
                    if (!pipe.IsConnected)
                    {
                        LogHelper.WriteLog("管道Pipe connection failure");
                    }
                    else
                    {
                        try
                        {
                            while (true)
                            {
                                // A disconnect marks the end of the run, and the exit code then
                                // decides the result.
                                if (!pipe.IsConnected)
                                {
                                    this._repairProcess.WaitForExit();
                                    if (this._repairProcess.HasExited)
                                    {
                                        int exitCode = this._repairProcess.ExitCode;
                                        // Exit code 0 means success. With NeedSpace set, the loop
                                        // breaks before the exit code is copied, so ErrorCode
                                        // stays 0 and a message is added.
                                        if (0 == exitCode)
                                        {
                                            repairResult.IsSuccess = true;
                                            if (this.NeedSpace > 0)
                                            {
                                                repairResult.Message = "Error Code 1110";
                                                break;
                                            }
                                        }
                                        else if (-1073741701 == exitCode)
                                        {
                                            // This exit code also resets HotfixConfigMgr to
                                            // defaults before it is reported as the error code.
                                            HotfixConfigMgr.Instance.ResoterToDefault();
                                        }
                                        repairResult.ErrorCode = exitCode;
                                        break;
                                    } //Such as repair has finished or repair was killed manually. 
                                }

                                byte[] buffer = new byte[1024];
                                // Messages of 4 bytes or fewer are ignored. Layout: Int32 step at
                                // offset 0, Int32 status at offset 4, and a Double at offset 8
                                // scaled by 100 into a percentage (0.42 becomes 42).
                                if (pipe.Read(buffer, 0, buffer.Length) > 4)
                                {
                                    int step = BitConverter.ToInt32(buffer, 0);
                                    int status = BitConverter.ToInt32(buffer, 4); //no use
                                    double progress = BitConverter.ToDouble(buffer, 8) * 100;

                                    RepairProgressEventArgs repairProgress = new RepairProgressEventArgs();
                                    repairProgress.Progress = progress;
                                    repairProgress.Sender = this;
                                    repairProgress.Step = step;
                                    if (this.RepairProgressEvent != null)
                                    {
                                        this.RepairProgressEvent(this, repairProgress);
                                    }
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            LogHelper.WriteLog(exp.Message, exp);
                            // On any read error the process is killed, and the finish event then
                            // reports failure with code 0.
                            if (_repairProcess != null && !_repairProcess.HasExited)
                            {
                                _repairProcess.Kill();
                            }
                        }
                        finally
                        {
                            pipe.Close();
                        }
                    }
                }

                // Raised inside the using block, so the pipe object is disposed only after every
                // finish handler returns, including handlers that block waiting for user input.
                if (this.RepairFinishedEvent != null)
                {
                    this.RepairFinishedEvent(this, repairResult);
                }
                LogHelper.WriteLog("RepairSystemA4Impl, RepairFinished");
            }
        }

        /// <summary>
        /// Returns false if Start throws or returns false; in that case no watchdog is started.
        /// </summary>
        private bool RunExe(string arg)
        {
            this._repairProcess = new Process();
            this._repairProcess.StartInfo.Arguments = arg;
            this._repairProcess.StartInfo.CreateNoWindow = true;
            this._repairProcess.StartInfo.FileName = Path.Combine(HotfixConfigMgr.Instance.i4FolderPath, "irestore.exe");
            this._repairProcess.StartInfo.UseShellExecute = false;
            this._repairProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            LogHelper.WriteLog("RepairSystemA4ImplStartInfo:" + HotfixConfigMgr.Instance.i4FolderPath);
            bool started;
            try
            {
                started = this._repairProcess.Start();
            }
            catch (Exception exp)
            {
                LogHelper.WriteLog(exp.Message, exp);
                started = false;
            }
            if (!started)
            {
                LogHelper.WriteLog("RepairSystemA4Impl, Failed to load irestore process");
                return false;
            }

            // The watchdog waits up to RepairTimeOut and kills the process if it is still running;
            // every exception is ignored.
            Task.Factory.StartNew(()=> 
            {
                try
                {
                    if (this.RepairTimeOut > 0)
                    {
                        if (!_repairProcess.WaitForExit(this.RepairTimeOut))
                        {
                            //如果已经退出就不会报异常
                            this._repairProcess.Kill();
                        }
                    }
                }
                catch { }
            }, System.Threading.CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);

            return true;
        }
    }
}
