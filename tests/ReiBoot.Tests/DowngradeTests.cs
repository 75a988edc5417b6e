using System;
using System.Collections.Generic;
using System.Linq;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using Xunit;
using FirmwareInfoMgr = ReiBoot.Manager.FirmwareInfoMgr.FirmwareInfoMgr;

namespace ReiBoot.Tests
{
    /// <summary>
    /// The upgrade/downgrade, beta and Mac repair jobs without WPF: their firmware sources, list
    /// rules and routing.
    /// </summary>
    public class DowngradeTests
    {
        public DowngradeTests()
        {
            TestConfig.Use();
        }

        /// <summary>
        /// Upgrade and downgrade read the merged list (MultipleFirmwareServiceImpl): the vendor's
        /// beta list first, then its common list, then ipsw.me; a version already listed (in any
        /// letter case) is not added again, and the official catalogue is not asked once ipsw.me
        /// answered.
        /// </summary>
        [Fact]
        public void UpgradeList_MergesTheSourcesInOrder_EachVersionOnce()
        {
            int officialRequests = 0;
            using (var server = new LocalServer(r =>
            {
                switch (r.Url.AbsolutePath)
                {
                    case "/get-firmware/beta":
                        return Vendor(Fw("15.0 Beta", "beta"), Fw("14.3", "beta"));
                    case "/get-firmware/common":
                        return Vendor(Fw("15.0 beta", "common"), Fw("14.3", "common"), Fw("14.2", "common"));
                    case "/v4/device/iPhone12,1":
                        return LocalServer.Text("{\"name\":\"iPhone 11\",\"firmwares\":[" + Signed("14.2", true) + "," + Signed("14.0.1", true) + "," + Signed("13.7", false) + "]}");
                    case "/official":
                        officialRequests++;
                        return null;
                }
                return null;
            }))
            {
                RepairTests.PointFirmwareServersAt(server);
                ProductFunctionHelper.CurFunctionType = ProductFunction.iOSUpgrade;
                var manager = FirmwareInfoMgr.CurFirmwareMgr;

                manager.UpdateFirmwareInfo("iPhone12,1", "0x1A2B3C4D5E6F");
                manager.ChangeDevice("iPhone12,1");

                List<FirmwareInfo> list = manager.CurrentDeviceFirmwareInfos;
                Assert.Equal(new[] { "15.0 Beta", "14.3", "14.2", "14.0.1" }, list.Select(f => f.Version));
                Assert.Equal(new[] { "beta", "beta", "common", "ipsw" }, list.Select(f => f.Url.Split('/')[2]));
                Assert.Equal(0, officialRequests);
            }
        }

        /// <summary>
        /// The beta job (ConnectDeviceVM with the beta firmware manager) lists only the vendor's beta
        /// list, and of it the firmwares at or above the device's iOS version (14.2).
        /// </summary>
        [Fact]
        public void BetaList_OffersTheVendorBetaFirmwaresFromTheDeviceVersionUp()
        {
            TestDevice.Plug();
            Assert.True(Wait.Until(() => DeviceManager.CheckHasDeviceConnected() && DeviceManager.Instance.CurrentDevice.OSVersion == "14.2", 5000));
            using (var server = new LocalServer(r =>
                r.Url.AbsolutePath == "/get-firmware/beta" ? Vendor(Fw("14.1", "beta"), Fw("14.5 beta", "beta"), Fw("14.2", "beta"))
                : r.Url.AbsolutePath == "/get-firmware/common" ? Vendor(Fw("14.4", "common")) : null))
            {
                RepairTests.PointFirmwareServersAt(server);
                ProductFunctionHelper.CurFunctionType = ProductFunction.iOSToBetaVersion;
                ParamesMgr.CurParames.IsDeepRepair = false;
                var page = new ConnectPage();

                page.Check("iPhone12,1", "0x1A2B3C4D5E6F");

                Assert.True(Wait.Until(() => page.CFState == CheckFirmwareState.CheckSuccessed, 10000), "state " + page.CFState);
                Assert.Equal(new[] { "14.5 beta", "14.2" }, page.FirmwareInfos.Select(f => f.Version));
            }
        }

        /// <summary>
        /// The functions the program sets for a Mac (home cards, repair mode page, device state
        /// dialog) count as Mac functions, which pick the Mac result page and connect page; the iOS
        /// ones do not. Mac jobs read the default firmware list, not the upgrade or beta one.
        /// </summary>
        [Fact]
        public void MacFunctions_AreRoutedAsMac_WithTheDefaultFirmwareList()
        {
            ProductFunctionHelper.CurFunctionType = ProductFunction.RepairSystem;
            var repairList = FirmwareInfoMgr.CurFirmwareMgr;

            foreach (var function in new[] { ProductFunction.RepairMac, ProductFunction.MacUpgrade, ProductFunction.MacDowngrade, ProductFunction.MacResetDevice })
            {
                ProductFunctionHelper.CurFunctionType = function;
                Assert.True(ProductFunctionHelper.IsMacFunction, function.ToString());
                Assert.Same(repairList, FirmwareInfoMgr.CurFirmwareMgr);
            }
            foreach (var function in new[] { ProductFunction.RepairSystem, ProductFunction.ResetDevice, ProductFunction.iOSUpgrade, ProductFunction.iOSDowngrade, ProductFunction.iOSToBetaVersion })
            {
                ProductFunctionHelper.CurFunctionType = function;
                Assert.False(ProductFunctionHelper.IsMacFunction, function.ToString());
            }
        }

        private static string Fw(string version, string source)
        {
            return "{\"version\":\"" + version + "\",\"url\":\"http://" + source + "/iPhone_" + version.Replace(' ', '_') + "_Restore.ipsw\"}";
        }

        private static byte[] Vendor(params string[] firmwares)
        {
            return LocalServer.Text("{\"code\":0,\"Message\":[" + string.Join(",", firmwares) + "]}");
        }

        private static string Signed(string version, bool signed)
        {
            return "{\"identifier\":\"iPhone12,1\",\"version\":\"" + version + "\",\"url\":\"http://ipsw/iPhone_" + version + "_Restore.ipsw\",\"signed\":" + (signed ? "true" : "false") + "}";
        }
    }
}
