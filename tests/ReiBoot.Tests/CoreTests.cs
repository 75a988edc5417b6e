/*
 * Exercises the program's core services against test doubles. These are a simulated device that
 * tests plug, unplug and switch between modes, a shared local HTTP server standing in for the
 * function config service, the registry value behind a trial counter, and a local server standing
 * in for the firmware service. The config server is built once, lazily, and its address is written
 * into the test configuration before any test creates a FunctionConfigMgr. The static fields
 * _webConfig and _webGets are the state the tests share with that server's request handler, which
 * runs off the test thread. Tests in the "Device" xUnit collection never run in parallel with each
 * other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using reiboot.core.device;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Manager;
using ReiBoot.Manager.Firmware;
using ReiBoot.Manager.FirmwareInfoMgr;
using ReiBoot.Models;
using Xunit;

namespace ReiBoot.Tests
{
    [Collection("Device")]
    public class CoreTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this setup runs before each test body.
        /// </summary>
        public CoreTests()
        {
            TestConfig.Use();
            // Reading Value starts the shared config server on first use; the local variable
            // itself is never read.
            LocalServer configServer = _configServer.Value;
        }

        // ---- DeviceManager over DeviceServiceReiBoot and the simulated device ----

        [Fact]
        public void DeviceManager_FollowsThePluggedDevice_AndRaisesTheModeEventAfterUpdatingCurrentDevice()
        {
            // Starting from no device makes the Normal mode event seen below come from this test's
            // plug.
            TestDevice.Unplug();
            Assert.True(Wait.Until(() => !DeviceManager.CheckHasDeviceConnected()));
            var seen = new List<DeviceState>();
            // Starts true and is ANDed on each event, so a single event whose sender is not yet
            // the current device turns it false for good.
            bool currentWasUpdated = true;
            ModeChangeEventHandler handler = (sender, e) =>
            {
                // The handler and the assertions both lock on seen, so the list and flag are never
                // read while an event is writing them.
                lock (seen)
                {
                    seen.Add(e.State);
                    // Requires CurrentDevice to be updated before the event is raised, so handlers
                    // that read it see the new device.
                    currentWasUpdated &= ReferenceEquals(sender, DeviceManager.Instance.CurrentDevice);
                }
            };
            DeviceManager.Instance.DeviceModePropertyChanged += handler;
            try
            {
                TestDevice.Plug("Normal");
                Assert.True(Wait.Until(DeviceManager.CheckHasDeviceConnected));
                DeviceInfo device = DeviceManager.Instance.CurrentDevice;
                Assert.Equal(DeviceState.Normal, device.State);
                Assert.Equal("0x1A2B3C4D5E6F", device.ECID);
                Assert.Equal("iPhone12,1", device.ProductVersion);
                Assert.Equal("iPhone 11", device.DeviceType);
                Assert.Equal(new Version(14, 2), DeviceManager.Instance.GetDeviceVersion());

                // Switching the mode of the plugged device, without replugging, must raise the
                // mode event a second time.
                SimulatedDevice.Set("Mode", "DFU");
                Assert.True(Wait.Until(() => DeviceManager.Instance.CurrentDevice.State == DeviceState.DFU));
                lock (seen)
                {
                    // Exactly two events in this order: one for the plug, one for the switch, and
                    // no repeats.
                    Assert.Equal(new[] { DeviceState.Normal, DeviceState.DFU }, seen.ToArray());
                    Assert.True(currentWasUpdated);
                }
            }
            finally
            {
                // DeviceManager.Instance outlives the test, so a handler left attached would keep
                // collecting events during later tests.
                DeviceManager.Instance.DeviceModePropertyChanged -= handler;
            }
        }

        [Fact]
        public void DeviceManager_Unplugged_ReportsNoDevice_AndRefusesToEnterRecovery()
        {
            // Plugging first makes the checks below describe the state after a disconnect, not
            // just an empty start.
            TestDevice.Plug("Normal");
            Assert.True(Wait.Until(DeviceManager.CheckHasDeviceConnected));
            TestDevice.Unplug();
            Assert.True(Wait.Until(() => !DeviceManager.CheckHasDeviceConnected()));

            // After the unplug, CurrentDevice is still an object, but its ECID is empty.
            Assert.Equal(string.Empty, DeviceManager.Instance.CurrentDevice.ECID);
            Assert.Equal(new Version(0, 0), DeviceManager.Instance.GetDeviceVersion());
            Assert.False(DeviceManager.Instance.IsTrusted());
            // With no device, the recovery request must complete by passing false to its callback.
            Assert.False(Wait.Callback(done => DeviceManager.Instance.EnterRecoveryMode(done)));
            // The simulated device never left "None", so no mode command reached it.
            Assert.Equal("None", SimulatedDevice.Mode);
        }

        // ---- FunctionConfigMgr (v1): embedded default, the local copy of the remote config, the download ----

        private sealed class FreshFunctionConfig : FunctionConfigMgr
        {
        }

        /// <summary>
        /// FunctionConfigMgr's local copy of the remote config; each test deletes or writes it to
        /// set up its case.
        /// </summary>
        private static readonly string RemoteCopy = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "WinRemoteFunctionConfig.json");

        // What the function config server offers (null: 404); HEAD always reports a file.
        private static string _webConfig;

        /// <summary>
        /// Counts only non-HEAD requests and is incremented on the server thread with Interlocked.
        /// Tests take a snapshot and wait until it grows to know that a new instance has asked.
        /// </summary>
        private static int _webGets;

        private static readonly Lazy<LocalServer> _configServer = new Lazy<LocalServer>(() =>
        {
            var server = new LocalServer(request =>
            {
                // HEAD always gets a body, so the file always appears to exist; only the other
                // requests are counted.
                if (request.HttpMethod == "HEAD")
                {
                    return LocalServer.Text("{}");
                }
                Interlocked.Increment(ref _webGets);
                // A null response means no file, as described above.
                return _webConfig == null ? null : LocalServer.Text(_webConfig);
            });
            // Must be set before the first FunctionConfigMgr exists, since each instance checks
            // this address.
            TestConfig.Set("FunctionConfigServer", server.BaseAddress);
            // The program's own instance checks the server once too: let it do so while nothing is on offer.
            File.Delete(RemoteCopy);
            // Reading Instance creates the program's singleton now, so its one request happens
            // while _webConfig is still null.
            FunctionConfigMgr programs = FunctionConfigMgr.Instance;
            Wait.Until(() => _webGets > 0);
            return server;
        });

        /// <summary>
        /// Builds a minimal config: a version, one Main entry per name with Recommend 0, and an
        /// empty More array. For example, ConfigJson("1.0.0", "Repair4013") yields a single Main
        /// entry.
        /// </summary>
        private static string ConfigJson(string version, params string[] main)
        {
            return new JObject
            {
                ["version"] = version,
                ["Main"] = new JArray(main.Select(f => new JObject { ["Function"] = f, ["Recommend"] = 0 })),
                ["More"] = new JArray(),
            }.ToString();
        }

        /// <summary>
        /// The order matters: the copy and the server's answer are in place before construction,
        /// and the request count is read beforehand, so only this instance's request ends the wait.
        /// </summary>
        private static FreshFunctionConfig LoadConfig(string localCopy, string web)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(RemoteCopy));
            // Deleting first makes a null localCopy mean that no copy exists at all.
            File.Delete(RemoteCopy);
            if (localCopy != null)
            {
                File.WriteAllText(RemoteCopy, localCopy);
            }
            _webConfig = web;
            int gets = _webGets;
            var config = new FreshFunctionConfig();
            // Its background check has asked the server (so it can no longer change the copy).
            Assert.True(Wait.Until(() => _webGets > gets));
            return config;
        }

        /// <summary>
        /// Projecting to names lets whole sequences be compared with Assert.Equal.
        /// </summary>
        private static FunctionModel[] Names(List<FunctionData> functions)
        {
            return functions.Select(f => f.FunctionName).ToArray();
        }

        [Fact]
        public void FunctionConfigMgr_WithoutLocalCopy_UsesTheEmbeddedDefault_TwoLeftRestRightMoreToolLast()
        {
            var config = LoadConfig(null, null);

            // With no copy and a 404, the embedded default puts the first two Main functions on
            // the left and the rest on the right, with MoreTool last.
            Assert.Equal(new[] { FunctionModel.iOS_UP_And_Down, FunctionModel.DeviceReset }, Names(config.MainLeftFunctions));
            Assert.Equal(new[] { FunctionModel.Backup_Restore, FunctionModel.MacOSRepair, FunctionModel.iOS_BetaDetection, FunctionModel.MoreTool }, Names(config.MainRightFunctions));
            // MainFunctions is the left list followed by the right list.
            Assert.Equal(Names(config.MainLeftFunctions).Concat(Names(config.MainRightFunctions)).ToArray(), Names(config.MainFunctions));
            Assert.Equal(7, config.MoreFunctions.Count);
            Assert.Equal("hot.png", config.GetIconFilename("MoreFunc"));
            // A 404 leaves the local copy unwritten.
            Assert.False(File.Exists(RemoteCopy));
        }

        [Fact]
        public void FunctionConfigMgr_LocalCopyWinsOverTheDefault_DroppingUnknownEntries_UnlessItIsBroken()
        {
            // Two of the five names are dropped. Of the three kept, the first two go left and
            // Error1110 goes right, followed by MoreTool.
            string copy = ConfigJson("1.0.0", "Unknown", "Repair4013", "SomeFutureFunction", "iTunesRepair", "Error1110");
            var config = LoadConfig(copy, null);
            Assert.Equal(new[] { FunctionModel.Repair4013, FunctionModel.iTunesRepair }, Names(config.MainLeftFunctions));
            Assert.Equal(new[] { FunctionModel.Error1110, FunctionModel.MoreTool }, Names(config.MainRightFunctions));

            // A copy that does not parse is ignored, and the embedded default is used again.
            config = LoadConfig("{ not json", null);
            Assert.Equal(new[] { FunctionModel.iOS_UP_And_Down, FunctionModel.DeviceReset }, Names(config.MainLeftFunctions));
        }

        [Fact]
        public void FunctionConfigMgr_NewerWebVersion_ReplacesTheLocalCopyAndReloads()
        {
            try
            {
                // The local copy is version 1.0.0 and the server offers 1.0.1. The newer web
                // version replaces the copy.
                var config = LoadConfig(ConfigJson("1.0.0", "Repair4013"), ConfigJson("1.0.1", "Error1110", "iTunesRepair", "Box_FixFunc"));

                // The reload happens after the constructor returns, hence the wait.
                Assert.True(Wait.Until(() => config.MainLeftFunctions[0].FunctionName == FunctionModel.Error1110));
                // Of three entries, two go left; Box_FixFunc goes right, with MoreTool added after
                // it.
                Assert.Equal(new[] { FunctionModel.Box_FixFunc, FunctionModel.MoreTool }, Names(config.MainRightFunctions));
                // The copy on disk now carries the web version.
                Assert.Equal("1.0.1", JsonHelper.GetPathJsonValue(RemoteCopy, "version"));
            }
            finally
            {
                // Stops offering the config, so instances built in later tests see a 404.
                _webConfig = null;
                // Waits until no RemoteCopy.tmp remains, so the download's write is over before
                // the copy is deleted.
                Assert.True(Wait.Until(() => !File.Exists(RemoteCopy + ".tmp")));
                File.Delete(RemoteCopy);
            }
        }

        // ---- limitHelper: the trial counters in the registry ----

        private sealed class FreshLimit : limitHelper
        {
            /// <summary>
            /// Reads the raw string under HKEY_LOCAL_MACHINE at the base class's key path; it is
            /// null when the key or the value is absent.
            /// </summary>
            public string Stored(LimitFunction function)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(_regKeyPath))
                {
                    return key?.GetValue(GetregKeyName(function)) as string;
                }
            }

            /// <summary>
            /// A null value deletes the entry (the false argument means no error if it is missing);
            /// any other value is written as a string.
            /// </summary>
            public void Store(LimitFunction function, string value)
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(_regKeyPath))
                {
                    if (value == null)
                    {
                        key.DeleteValue(GetregKeyName(function), false);
                    }
                    else
                    {
                        key.SetValue(GetregKeyName(function), value);
                    }
                }
            }
        }

        [Fact]
        public void limitHelper_OnTscn_SeedsFiveFirmwareDownloads_CapsAndCountsDownToZero()
        {
            var limit = new FreshLimit();
            limit.Store(LimitFunction.DownloadFirmware, null);
            // A new instance reseeds the deleted counter with "5".
            limit = new FreshLimit();
            Assert.Equal("5", limit.Stored(LimitFunction.DownloadFirmware));

            limit.Store(LimitFunction.DownloadFirmware, "2");
            // An existing value, here "2", survives a new instance and is not reseeded.
            limit = new FreshLimit();
            Assert.Equal(2, limit.SurplusTryCount(LimitFunction.DownloadFirmware));

            limit.Store(LimitFunction.DownloadFirmware, "9");
            // A stored 9 is capped to 5 when read.
            Assert.Equal(5, limit.SurplusTryCount(LimitFunction.DownloadFirmware));
            limit.IncreaseUseCount(LimitFunction.DownloadFirmware);
            // A use writes the capped count minus one: 5 - 1 = 4.
            Assert.Equal("4", limit.Stored(LimitFunction.DownloadFirmware));

            limit.Store(LimitFunction.DownloadFirmware, "1");
            limit.IncreaseUseCount(LimitFunction.DownloadFirmware);
            limit.IncreaseUseCount(LimitFunction.DownloadFirmware);
            // From 1, two uses stop at 0, not at -1, and "0" is what is stored.
            Assert.Equal(0, limit.SurplusTryCount(LimitFunction.DownloadFirmware));
            Assert.Equal("0", limit.Stored(LimitFunction.DownloadFirmware));

            limit.Store(LimitFunction.DownloadFirmware, "garbage");
            // A value that is not a number counts as no tries left.
            Assert.Equal(0, limit.SurplusTryCount(LimitFunction.DownloadFirmware));
            // Restores the seeded value so the machine's registry is not left holding "garbage".
            limit.Store(LimitFunction.DownloadFirmware, "5");
        }

        // ---- Version rules ----

        [Fact]
        public void BuildVersionHelper_CompareVersion_OrdersBuildsByNumberLetterNumberSuffix()
        {
            // 17G25 against 17G68 differ in the last number. 18A against 17G differ in the first.
            Assert.True(BuildVersionHelper.CompareVersion("17G25", "17G68") < 0);
            Assert.True(BuildVersionHelper.CompareVersion("18A373", "17G68") > 0);
            // Letters compare without case, so h after G outweighs 25 < 99.
            Assert.True(BuildVersionHelper.CompareVersion("17h25", "17G99") > 0);
            // A trailing suffix makes an otherwise equal build later.
            Assert.True(BuildVersionHelper.CompareVersion("17G25", "17G25e") < 0);
            Assert.Equal(0, BuildVersionHelper.CompareVersion("17G25", "17g25"));
            // Strings that do not fit the pattern compare as equal (0) instead of throwing.
            Assert.Equal(0, BuildVersionHelper.CompareVersion("", "17G25"));
            Assert.Equal(0, BuildVersionHelper.CompareVersion("n/a", "17G25"));
        }

        [Fact]
        public void BuildVersionHelper_CompareNumberVersion_ComparesNumbersThenBuilds()
        {
            // The number versions decide first: 16.1 > 16.0.5.
            Assert.True(BuildVersionHelper.CompareNumberVersion("16.1", "16.0.5", "20B82", "20A362") > 0);
            // 16.0 and 16.0.0 are equal numbers, so the builds decide: 20A362 < 20A371.
            Assert.True(BuildVersionHelper.CompareNumberVersion("16.0", "16.0.0", "20A362", "20A371") < 0);
            // Text after the number is ignored, so "16.0 beta" reads as 16.0, which is above 15.7.
            Assert.True(BuildVersionHelper.CompareNumberVersion("16.0 beta", "15.7", "20A5283p", "19H12") > 0);
            Assert.True(BuildVersionHelper.CompareNumberVersion("15.5(Release)", "15.4", "19F77", "19E241") > 0);
            Assert.True(BuildVersionHelper.CompareNumberVersion("18.0", "18.0", "22A3354", "22A3370") < 0);
            Assert.True(BuildVersionHelper.IntNumberVersion("17.0.1", "17.0") > 0);
            // Missing parts count as zero, so 17.0 equals 17.
            Assert.Equal(0, BuildVersionHelper.IntNumberVersion("17.0", "17"));
        }

        [Fact]
        public void BuildVersionHelper_SortVersion_GroupsBetaRcRelease_NewestFirst()
        {
            string[] versions = { "16.0 beta 2", "15.7", "16.0 RC", "16.0 beta 10", "16.1" };
            List<FirmwareInfo> infos = versions.Select(v => new FirmwareInfo { Version = v }).ToList();

            // True puts betas first, with beta 10 above beta 2 (compared as numbers, not text),
            // then RC, then releases, newest first.
            BuildVersionHelper.SortVersion(ref infos, true);
            Assert.Equal(new[] { "16.0 beta 10", "16.0 beta 2", "16.0 RC", "16.1", "15.7" }, infos.Select(i => i.Version));

            BuildVersionHelper.SortVersion(ref infos, false);
            // False reverses the grouping: releases, newest first, then RC, then betas.
            Assert.Equal(new[] { "16.1", "15.7", "16.0 RC", "16.0 beta 10", "16.0 beta 2" }, infos.Select(i => i.Version));
        }

        [Fact]
        public void VersionHelper_ReadsTheNumericPrefix_AndTellsBetaAndValidVersions()
        {
            // Only the numeric prefix is read, so "1.2.3beta" gives 1.2.3.
            Assert.Equal(new Version(1, 2, 3), VersionHelper.VersionConvert("1.2.3"));
            Assert.Equal(new Version(1, 2, 3), VersionHelper.VersionConvert("1.2.3beta"));
            // Five parts exceed what System.Version accepts, and the FormatException reaches the
            // caller.
            Assert.Throws<FormatException>(() => VersionHelper.VersionConvert("1.2.3.4.5"));
            Assert.False(VersionHelper.IsBetaVersion("2.1.0"));
            Assert.True(VersionHelper.IsBetaVersion("2.1.0b"));
            Assert.True(VersionHelper.IsValidVersion("1.0.0"));
            // A bare major number and a suffixed version are both rejected as invalid.
            Assert.False(VersionHelper.IsValidVersion("1"));
            Assert.False(VersionHelper.IsValidVersion("1.0.0-rc"));
        }

        [Fact]
        public void ParamesMgr_String2AppleDeviceType_MatchesBySubstringInOrder()
        {
            // Null falls back to iPhone.
            Assert.Equal(AppleDevice.iPhone, ParamesMgr.String2AppleDeviceType(null));
            Assert.Equal(AppleDevice.iPhone, ParamesMgr.String2AppleDeviceType("iPhone12,1"));
            // Matching is by substring, so a marketing name such as "iPad Pro (11-inch)" still
            // maps to iPad.
            Assert.Equal(AppleDevice.iPad, ParamesMgr.String2AppleDeviceType("iPad Pro (11-inch)"));
            Assert.Equal(AppleDevice.iPod, ParamesMgr.String2AppleDeviceType("iPod touch"));
            Assert.Equal(AppleDevice.Mac, ParamesMgr.String2AppleDeviceType("MacBookPro18,1"));
            Assert.Equal(AppleDevice.Watch, ParamesMgr.String2AppleDeviceType("Watch6,1"));
            Assert.Equal(AppleDevice.AppleTV, ParamesMgr.String2AppleDeviceType("AppleTV11,1"));
        }

        // ---- FirmwareInfoMgrImpl over the maker's firmware service (a local server) ----

        [Fact]
        public void FirmwareInfoMgrImpl_TakesTheFirstSourceWithReleases_DropsTheBannedOnes_AndCaches()
        {
            // Every posted body is recorded so the number of requests, and what each carried, can
            // be checked.
            var posted = new List<JObject>();
            string releases = new JObject
            {
                ["code"] = 0,
                ["Message"] = new JArray(
                    new JObject { ["version"] = "14.3", ["buildid"] = "18C66", ["url"] = "http://127.0.0.1/fw/iPhone_14.3_18C66_Restore.ipsw" },
                    new JObject { ["version"] = "11.1", ["buildid"] = "15B93", ["url"] = "http://127.0.0.1/fw/old.ipsw" },
                    new JObject { ["version"] = "14.2", ["buildid"] = "18B92", ["url"] = "http://127.0.0.1/fw/iPhone_14.2_18B92_Restore.ipsw" }),
            }.ToString();
            using (var server = new LocalServer(request =>
            {
                var body = JObject.Parse(new StreamReader(request.InputStream).ReadToEnd());
                lock (posted)
                {
                    posted.Add(body);
                }
                // Only the common path is answered; any other path gets a 404.
                if (request.Url.AbsolutePath != "/get-firmware/common")
                {
                    return null;
                }
                // Only iPhone12,1 gets releases; any other model gets code 1 with an empty list.
                return LocalServer.Text((string)body["model"] == "iPhone12,1" ? releases : "{\"code\":1,\"Message\":[]}");
            }))
            {
                TestConfig.Set("FirmwareServer", server.BaseAddress);
                // Two services are given in list order to the manager.
                var manager = new FirmwareInfoMgrImpl(new List<IFirmwareService> { new TSFirmwareServiceImpl(true), new TSFirmwareServiceImpl(false) });

                manager.PreloadFirmwareInfo("iPhone12,1", "0x1A2B3C4D5E6F");
                manager.ChangeDevice("iPhone12,1");
                // Of the three releases, 11.1 is dropped and the order of the rest is kept.
                Assert.Equal(new[] { "14.3", "14.2" }, manager.CurrentDeviceFirmwareInfos.Select(f => f.Version));
                FirmwareInfo first = manager.CurrentDeviceFirmwareInfos[0];
                Assert.Equal("18C66", first.BuildId);
                // Filename is the last segment of the URL.
                Assert.Equal("iPhone_14.3_18C66_Restore.ipsw", first.Filename);
                // A preload makes two posts.
                Assert.Equal(2, posted.Count);
                // The second post carries the ECID passed to the preload.
                Assert.Equal("0x1A2B3C4D5E6F", (string)posted[1]["ecid"]);

                manager.PreloadFirmwareInfo("iPhone12,1", "0x1A2B3C4D5E6F");
                // A second preload for the same model is answered from the cache, with no new
                // requests.
                Assert.Equal(2, posted.Count);

                manager.PreloadFirmwareInfo("iPad8,1", "0x1");
                manager.ChangeDevice("iPad8,1");
                Assert.False(manager.HasDeviceFirmwareInfo("iPad8,1"));
                // A model without releases leaves the current list null, not empty.
                Assert.Null(manager.CurrentDeviceFirmwareInfos);
            }
        }
    }
}
