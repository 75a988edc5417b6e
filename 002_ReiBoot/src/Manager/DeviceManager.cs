/*
 * Wraps the device service as one shared instance. The constructor subscribes to the service's
 * mode changes and starts the connection; each change replaces CurrentDevice with a fresh
 * DeviceInfo before DeviceModePropertyChanged is raised. EnterRecoveryMode and ExitRecoveryMode
 * send a command, then poll CurrentDevice on a pool thread until the same device reports the
 * target mode or a minute passes. Most other methods pass their queries straight to the service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DeviceService;
using ReiBoot.Helper;
using TS.Common.iOSUtil;

namespace ReiBoot.Manager
{
    /// <summary>
    /// The program's device hub: it starts the device service, keeps the current device, and
    /// turns the service's mode changes into DeviceModePropertyChanged, updating CurrentDevice
    /// first. Events and callbacks come from worker threads.
    /// </summary>
    public partial class DeviceManager
    {
        /// <summary>
        /// The upper bound of ChangeMode's wait: 60 * 1000 = 60000 ms.
        /// </summary>
        private const int ModeChangeTimeoutMs = 60 * 1000;

        /// <summary>
        /// Built at type load, so the service connection starts no later than the first use of the
        /// class.
        /// </summary>
        private static readonly DeviceManager _instance = new DeviceManager();

        private readonly DeviceServiceReiBoot _service = new DeviceServiceReiBoot();

        public static DeviceManager Instance
        {
            get { return _instance; }
        }

        public DeviceInfo CurrentDevice { get; private set; } = new DeviceInfo();

        public event ModeChangeEventHandler DeviceModePropertyChanged;

        protected DeviceManager()
        {
            IDeviceService service = _service;
            // Subscribing before ConnectDevice lets OnDeviceModeChanged receive any change the
            // connect reports.
            service.DeviceModeChangedEvent += OnDeviceModeChanged;
            service.ConnectDevice();
        }

        /// <summary>
        /// True for every state but Disconnected, Unknown included.
        /// </summary>
        public static bool CheckHasDeviceConnected()
        {
            return _instance.CurrentDevice.State != DeviceState.Disconnected;
        }

        private void OnDeviceModeChanged(object sender, DeviceModeChangedArgs arg)
        {
            // A new object for each change, with no edits in place, so code still holding the
            // previous CurrentDevice keeps a consistent set of fields.
            DeviceInfo device = new DeviceInfo();
            // A disconnect, or a mode that arrives without device data, keeps the defaults: state
            // Disconnected and empty texts.
            if (arg.Mode != DeviceState.Disconnected && arg.Device != null)
            {
                device.State = arg.Mode;
                device.ECID = arg.Device.Ecid;
                // ECID and UniqueChipID hold the same Ecid value.
                device.UniqueChipID = arg.Device.Ecid;
                device.ProductVersion = arg.Device.ProductType;
                device.OSVersion = arg.Device.OSVersion;
                device.BuildVersion = arg.Device.BuildVersion;
                device.DeviceName = arg.Device.DeviceName;
                device.UUID = arg.Device.Uuid;
                device.DeviceType = iOSDeviceNameHelper.GetDeviceName(arg.Device.ProductType);
                // Read from the service here, before subscribers are told, so the size is part of
                // the same record.
                device.ExpectedBackupSize = _service.GetExpectedBackupSize();
            }
            CurrentDevice = device;
            LogHelper.WriteLog(string.Format("Device mode changed: {0} {1} {2}", device.State, device.ProductVersion, device.ECID));
            // The sender is the new DeviceInfo, not the manager, and handlers run on the thread
            // that raised the service event.
            DeviceModePropertyChanged?.Invoke(device, new DeviceModeEventArg(device.State));
        }

        /// <summary>
        /// Puts a device in normal mode into recovery mode; the callback gets true once the device
        /// reports recovery mode.
        /// </summary>
        public void EnterRecoveryMode(Action<bool> callback)
        {
            ChangeMode(DeviceState.Recovery, () => ((IDeviceService)_service).IntoRecovery(), callback);
        }

        /// <summary>
        /// Takes a device in recovery mode back to normal mode; the callback gets true once the
        /// device reports normal mode.
        /// </summary>
        public void ExitRecoveryMode(Action<bool> callback, bool isFactory = false)
        {
            ChangeMode(DeviceState.Normal, () => ((IDeviceService)_service).OutRecovery(), callback);
        }

        private void ChangeMode(DeviceState to, Func<int> command, Action<bool> callback)
        {
            // DenyChildAttach and the default scheduler keep the wait on a pool thread whatever
            // context the caller runs in; the method itself returns at once.
            Task.Factory.StartNew(() =>
            {
                bool result = false;
                try
                {
                    // Only a return of 0 starts the wait; any other value reports false at once.
                    if (command() == 0)
                    {
                        // The ECID is taken once the command returns. Requiring the same ECID
                        // means a different device that connects meanwhile does not count. For
                        // example, going to Recovery with ECID "A": Disconnected with "", then
                        // Recovery with "A", gives true.
                        string ecid = CurrentDevice.ECID;
                        DateTime deadline = DateTime.Now.AddMilliseconds(ModeChangeTimeoutMs);
                        while (DateTime.Now < deadline && !(CurrentDevice.State == to && CurrentDevice.ECID == ecid))
                        {
                            // Polls every 100 ms, so a match shows up within about 100 ms of
                            // OnDeviceModeChanged replacing CurrentDevice.
                            Thread.Sleep(100);
                        }
                        // Checked again because the loop also ends at the deadline; a match that
                        // arrives exactly then still counts.
                        result = CurrentDevice.State == to && CurrentDevice.ECID == ecid;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the command or the wait is logged and reported as false,
                    // so the callback still runs.
                    LogHelper.WriteLog("Change device mode failed", ex);
                }
                // Runs on the pool thread, so a callback that updates the UI must marshal.
                callback?.Invoke(result);
            }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }

        public bool IsTrusted()
        {
            return _service.IsTrusted();
        }

        public bool IsDeviceActived()
        {
            return _service.IsDeviceActived();
        }

        public bool IsDeviceLocked()
        {
            return _service.IsDeviceLocked();
        }

        /// <summary>
        /// The iOS version of the current device; 0.0 when it is unknown.
        /// </summary>
        public Version GetDeviceVersion()
        {
            Version version;
            // Version.TryParse needs at least two parts: "17.2" gives 17.2, while "17", an empty
            // text or a disconnected device gives 0.0.
            if (!Version.TryParse(CurrentDevice.OSVersion, out version))
            {
                version = new Version(0, 0);
            }
            return version;
        }

        public int GetRestoreLogCode(string ecid, bool isFinished)
        {
            return ((IDeviceService)_service).ReadRestoreLogCode(ecid, isFinished);
        }

        public int GetRestoreNeedSpace(string ecid)
        {
            return _service.ReadRestoreNeedSpace(ecid);
        }

        public long GetDeviceStorageSpace()
        {
            return _service.GetDeviceStorageSpace();
        }

        public long GetUsedDeviceSpace()
        {
            return _service.GetUsedDeviceSpace();
        }

        public void UpdateJsonDevInfo()
        {
            _service.UpdateJsonDevInfo();
        }
    }
}
