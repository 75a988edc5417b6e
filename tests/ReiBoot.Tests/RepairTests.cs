using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Message;
using ReiBoot.Models;
using ReiBoot.RepairSystem.Implementation;
using ReiBoot.ViewModels.FixiOS;
using Xunit;

namespace ReiBoot.Tests
{
    /// <summary>
    /// The standard and deep repair job without WPF: firmware lookup, download, verify and
    /// extract, local firmware match, and the flow's error-code rules.
    /// </summary>
    public class RepairTests
    {
        private const string Ecid = "0x1A2B3C4D5E6F";

        private const string IpswMeDevice = "{\"name\":\"iPhone 11\",\"firmwares\":["
            + "{\"version\":\"14.3\",\"buildid\":\"18C66\",\"url\":\"http://x/iPhone_14.3_18C66_Restore.ipsw\",\"signed\":true},"
            + "{\"version\":\"14.2\",\"buildid\":\"18B92\",\"url\":\"http://x/iPhone_14.2_18B92_Restore.ipsw\",\"signed\":true},"
            + "{\"version\":\"14.1\",\"buildid\":\"18A8395\",\"url\":\"http://x/iPhone_14.1_18A8395_Restore.ipsw\",\"signed\":false}]}";

        public RepairTests()
        {
            TestConfig.Use();
            ProductFunctionHelper.CurFunctionType = ProductFunction.RepairSystem;
        }

        /// <summary>
        /// The repair page's lookup (ConnectDeviceVM.CheckFirmware, the repair's firmware manager)
        /// against an ipsw.me-shaped service: unsigned releases are dropped, a standard repair
        /// offers the first release and selects it for the job, a deep repair offers all.
        /// </summary>
        [Fact]
        public void Lookup_StandardOffersTheFirstSignedFirmware_DeepOffersAll()
        {
            PlugDevice();
            using (var server = new LocalServer(r => r.Url.AbsolutePath == "/v4/device/iPhone12,1" ? LocalServer.Text(IpswMeDevice) : null))
            {
                PointFirmwareServersAt(server);
                ParamesMgr.CurParames.IsDeepRepair = false;
                var page = new ConnectPage();

                page.Check("iPhone12,1", Ecid);

                Assert.True(Wait.Until(() => page.CFState == CheckFirmwareState.CheckSuccessed, 10000), "state " + page.CFState);
                Assert.Equal(new[] { "14.3" }, page.FirmwareInfos.Select(f => f.Version));
                Assert.Equal("18C66", ParamesMgr.CurParames.CurrentDeviceFirmwareVersion.BuildId);

                ParamesMgr.CurParames.IsDeepRepair = true;
                page.Filter();
                Assert.Equal(new[] { "14.3", "14.2" }, page.FirmwareInfos.Select(f => f.Version));
                ParamesMgr.CurParames.IsDeepRepair = false;
            }
        }

        /// <summary>
        /// DownloadManager fetches the firmware into the folder and reports success; an error
        /// status reports failure with the code -1 and leaves no file.
        /// </summary>
        [Fact]
        public void Download_FetchesIntoTheFolder_AndReportsAFailedOneAsMinusOne()
        {
            byte[] firmware = Enumerable.Range(0, 200000).Select(i => (byte)i).ToArray();
            string folder = NewFolder();
            using (var server = new LocalServer(r => r.Url.AbsolutePath == "/fw/iPhone_14.3_Restore.ipsw" ? firmware : null))
            {
                DownloadCompletedEventArgs done = Download(folder, server.BaseAddress + "/fw/iPhone_14.3_Restore.ipsw");
                Assert.True(done.IsSuccess);
                Assert.True(DownloadResultMgr.Instance.Success);
                Assert.Equal(firmware, File.ReadAllBytes(Path.Combine(folder, "iPhone_14.3_Restore.ipsw")));

                done = Download(folder, server.BaseAddress + "/fw/missing.ipsw");
                Assert.False(done.IsSuccess);
                Assert.Equal(-1, done.ErrorCode);
                Assert.False(DownloadResultMgr.Instance.Success);
                Assert.False(File.Exists(Path.Combine(folder, "missing.ipsw")));
            }
        }

        /// <summary>
        /// RepairVM.CheckFirmwareFun: MD5 when the lookup gave one, else SHA1, else the exact size;
        /// with none of them the file fails.
        /// </summary>
        [Fact]
        public void Verify_UsesMd5ThenSha1ThenSize()
        {
            string file = Path.Combine(NewFolder(), "fw.ipsw");
            File.WriteAllText(file, "firmware");
            string md5 = Hash(MD5.Create(), file), sha1 = Hash(SHA1.Create(), file);
            var vm = new RepairPage();

            Assert.True(vm.Verify(file, new FirmwareInfo { Md5Sum = md5.ToUpperInvariant(), Sha1Sum = "wrong" }));
            Assert.False(vm.Verify(file, new FirmwareInfo { Md5Sum = "wrong", Sha1Sum = sha1, Size = "8" }));
            Assert.True(vm.Verify(file, new FirmwareInfo { Sha1Sum = sha1, Size = "1" }));
            Assert.False(vm.Verify(file, new FirmwareInfo { Sha1Sum = "wrong", Size = "8" }));
            Assert.True(vm.Verify(file, new FirmwareInfo { Size = "8" }));
            Assert.False(vm.Verify(file, new FirmwareInfo { Size = "9" }));
            Assert.False(vm.Verify(file, new FirmwareInfo()));
        }

        /// <summary>
        /// RepairVM.CheckAndExtract on a verified firmware: it extracts it into the folder and the
        /// unpacked folder passes the check.
        /// </summary>
        [Fact]
        public void CheckAndExtract_ExtractsAVerifiedFirmware()
        {
            PlugDevice();
            string folder = NewFolder();
            string ipsw = MakeIpsw(Path.Combine(folder, "fw.ipsw"), "14.2", "iPhone12,1");
            string target = Path.Combine(folder, "unpacked");
            ParamesMgr.CurParames.FirmwareFile = ipsw;
            ParamesMgr.CurParames.IsLocalFile = false;
            ParamesMgr.CurParames.CurrentDeviceFirmwareVersion = new FirmwareInfo { Version = "14.2", Md5Sum = Hash(MD5.Create(), ipsw) };
            var vm = new RepairPage("iPhone12,1");

            var run = Task.Run(() => vm.Extract(ipsw, target));

            Assert.True(run.Wait(60000));
            Assert.Equal(CheckAndExtractResult.Success, run.Result);
            Assert.True(File.Exists(Path.Combine(target, "Firmware", "kernel.bin")));
        }

        /// <summary>
        /// A downloaded firmware that fails the check is deleted so that it is fetched again; a
        /// local one that the user chose is kept. (The mismatch dialog after it is WPF.)
        /// </summary>
        [Fact]
        public void CheckAndExtract_DeletesADownloadThatFailsTheCheck_KeepsALocalFile()
        {
            string folder = NewFolder();
            string file = Path.Combine(folder, "fw.ipsw");
            ParamesMgr.CurParames.CurrentDeviceFirmwareVersion = new FirmwareInfo { Md5Sum = "0123456789abcdef0123456789abcdef" };

            foreach (bool local in new[] { true, false })
            {
                File.WriteAllText(file, "not this firmware");
                ParamesMgr.CurParames.IsLocalFile = local;
                try
                {
                    new RepairPage().Extract(file, Path.Combine(folder, "unpacked"));
                }
                catch (TypeLoadException)
                {
                }
                Assert.Equal(local, File.Exists(file));
            }
            Assert.False(Directory.Exists(Path.Combine(folder, "unpacked")));
        }

        /// <summary>
        /// An imported IPSW (ConnectDeviceVM.CheckFileMatch over ipswInfoManager) matches only when
        /// its BuildManifest names the selected version and the connected device's type.
        /// </summary>
        [Fact]
        public void ImportedIpsw_MatchesOnlyTheSelectedVersionForTheConnectedDeviceType()
        {
            PlugDevice();
            string folder = NewFolder();
            var page = new ConnectPage { FirmwareVersion = "14.2" };

            Assert.True(page.Matches(MakeIpsw(Path.Combine(folder, "a.ipsw"), "14.2", "iPhone12,3", "iPhone12,1")));
            Assert.False(page.Matches(MakeIpsw(Path.Combine(folder, "b.ipsw"), "14.2", "iPhone13,2")));
            Assert.False(page.Matches(MakeIpsw(Path.Combine(folder, "c.ipsw"), "14.3", "iPhone12,1")));
            File.WriteAllText(Path.Combine(folder, "d.ipsw"), "not an archive");
            Assert.False(page.Matches(Path.Combine(folder, "d.ipsw")));
        }

        /// <summary>
        /// The connect page with no device: a Mac function shows the Mac guide, and an iOS function
        /// after it shows the iOS guide again; a type the user picked in the list stays.
        /// </summary>
        [Fact]
        public void ConnectPage_AfterAMacFunction_ShowsTheIosGuide()
        {
            TestDevice.Unplug();
            Assert.True(Wait.Until(() => !DeviceManager.CheckHasDeviceConnected(), 5000));
            var page = new ConnectPage();

            Assert.Equal("Mac_False", Guide(page, ProductFunction.RepairMac));
            Assert.Equal("iPhone_False", Guide(page, ProductFunction.RepairSystem));
            page.CurrentAppleDeviceType = AppleDevice.iPad;
            Assert.Equal("iPad_False", Guide(page, ProductFunction.RepairSystem));
        }

        private static string Guide(ConnectDeviceVM page, ProductFunction function)
        {
            ProductFunctionHelper.CurFunctionType = function;
            page.OnActivate();
            page.OnDeactivate();
            return page.RecoveryPageTemplate;
        }

        /// <summary>
        /// RepairFlowImpl's rules on the code an engine fails with. Under Mono the engines cannot
        /// run (message-mode pipes), so the test raises the queued engine's own finished event with
        /// the code the engine would report: 1110 guides a standard repair to Recovery (not a deep
        /// one), 14 guides to DFU from firmware 14.6 on, anything else retries with the next engine
        /// while the same device is connected. -8 from the first engine is passed on, others as -1.
        /// </summary>
        [Fact]
        public void Flow_GuidesToRecoveryOrDfuByTheEngineErrorCode()
        {
            PlugDevice();

            Assert.Equal(DeviceState.Recovery, GuideAfterFailure(1110, false, "14.2", out int error));
            Assert.Equal(-1, error);
            Assert.Equal(DeviceState.Unknow, GuideAfterFailure(1110, true, "14.2", out error));
            Assert.Equal(DeviceState.DFU, GuideAfterFailure(14, false, "14.6", out error));
            Assert.Equal(DeviceState.Unknow, GuideAfterFailure(14, false, "14.5.1", out error));
            Assert.Equal(DeviceState.Unknow, GuideAfterFailure(-8, false, "14.6", out error));
            Assert.Equal(-8, error);
        }

        /// <summary>
        /// Starts a flow, lets its first engine fail with the code, and returns the state the flow
        /// guided to (Unknow: none); a guide is answered with "back", which ends the flow.
        /// </summary>
        private static DeviceState GuideAfterFailure(int code, bool deep, string firmwareVersion, out int reportedError)
        {
            ParamesMgr.CurParames.CurrentDeviceFirmwareVersion = new FirmwareInfo { Version = firmwareVersion };
            var flow = new RepairFlowImpl(Ecid, NewFolder(), "fw.ipsw", deep, "iPhone12,1");
            DeviceState guided = DeviceState.Unknow;
            int error = 0;
            bool finished = false;
            flow.RepairInterrupEvent += (s, e) =>
            {
                guided = e.NeedDeviceState;
                flow.ContinueRepair(false);
            };
            flow.RepairingErrorEvent += (s, e) => error = e.ErrorCode;
            flow.RepairFinishedEvent += (s, e) => finished = true;
            flow.StartRepair();

            object engine = typeof(RepairFlowImpl).GetField("_currentRepairObj", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(flow);
            Assert.IsType<RepairSystemImpl>(engine);
            var finishedEvent = (Delegate)engine.GetType().GetField("RepairFinishedEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(engine);
            finishedEvent.DynamicInvoke(engine, new RepairFinishedEventArgs { IsSuccess = false, ErrorCode = code });

            Assert.Equal(guided != DeviceState.Unknow, finished);
            reportedError = error;
            return guided;
        }

        private static DownloadCompletedEventArgs Download(string folder, string url)
        {
            DownloadCompletedEventArgs result = null;
            var downloader = new DownloadManager();
            downloader.DownloadCompletedEvent += (s, e) => result = e;
            downloader.StartDownload(folder, url);
            Assert.True(Wait.Until(() => result != null, 20000));
            return result;
        }

        private static void PlugDevice()
        {
            TestDevice.Plug();
            Assert.True(Wait.Until(() => DeviceManager.CheckHasDeviceConnected() && DeviceManager.Instance.CurrentDevice.ECID == Ecid, 5000));
        }

        internal static void PointFirmwareServersAt(LocalServer server)
        {
            TestConfig.Set("IpswMeServer", server.BaseAddress);
            TestConfig.Set("FirmwareServer", server.BaseAddress);
            TestConfig.Set("OfficialFirmwareServer", server.BaseAddress + "/official");
        }

        /// <summary>
        /// An IPSW as the program reads it: a zip with BuildManifest.plist and a firmware file.
        /// </summary>
        private static string MakeIpsw(string path, string version, params string[] productTypes)
        {
            string types = string.Concat(productTypes.Select(t => "<string>" + t + "</string>"));
            string content = NewFolder();
            File.WriteAllText(Path.Combine(content, "BuildManifest.plist"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict><key>ProductVersion</key><string>"
                + version + "</string><key>SupportedProductTypes</key><array>" + types + "</array></dict></plist>");
            Directory.CreateDirectory(Path.Combine(content, "Firmware"));
            File.WriteAllText(Path.Combine(content, "Firmware", "kernel.bin"), "kernel");
            ZipFile.CreateFromDirectory(content, path);
            return path;
        }

        private static string Hash(HashAlgorithm algorithm, string file)
        {
            using (algorithm)
            using (var stream = File.OpenRead(file))
            {
                return BitConverter.ToString(algorithm.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "reiboot-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    /// <summary>
    /// The repair page's view model, its protected steps opened to the tests.
    /// </summary>
    internal class RepairPage : RepairVM
    {
        public RepairPage(string connectedProductType = null)
        {
            if (connectedProductType != null)
            {
                // OnActivate (WPF) records the connected device; GuideConnectDevice compares with it.
                typeof(RepairVM).GetField("_deviceRecord", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, connectedProductType);
            }
        }

        public bool Verify(string file, FirmwareInfo expected)
        {
            ParamesMgr.CurParames.CurrentDeviceFirmwareVersion = expected;
            return CheckFirmwareFun(file);
        }

        public CheckAndExtractResult Extract(string file, string folder)
        {
            return CheckAndExtract(file, folder);
        }
    }

    /// <summary>
    /// The repair's connect-device page, its protected steps opened to the tests.
    /// </summary>
    internal class ConnectPage : ConnectDeviceVM
    {
        /// <summary>
        /// What UpdateDeviceInfo does for a device whose firmware list is not loaded yet.
        /// </summary>
        public void Check(string productType, string ecid)
        {
            ReiBoot.Manager.FirmwareInfoMgr.FirmwareInfoMgr.CurFirmwareMgr.ChangeDevice(productType);
            CheckFirmware(productType, ecid);
        }

        public void Filter()
        {
            UpdateFirmwareInfosAndCDFSate();
        }

        public bool Matches(string ipsw)
        {
            return CheckFileMatch(ipsw);
        }
    }
}
