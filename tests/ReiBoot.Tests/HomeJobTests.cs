using System.Linq;
using CommonRegister.Helpers;
using CommonRegister.Models.HttpJsons;
using reiboot.core.device;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using Xunit;

namespace ReiBoot.Tests
{
    /// <summary>
    /// The home screen's jobs below MainVM (which needs WPF): the device manager calls its enter and
    /// exit recovery commands make, the exit command's trial gate, and the device history store.
    /// </summary>
    [Collection("Device")]
    public class HomeJobTests
    {
        public HomeJobTests()
        {
            TestConfig.Use();
        }

        [Fact]
        public void EnterThenExitRecovery_AsTheHomeCommandsCallThem_MoveTheDeviceAndCallBackTrue()
        {
            TestDevice.Plug("Normal");
            Assert.True(Wait.Until(() => DeviceManager.Instance.CurrentDevice.State == DeviceState.Normal));

            Assert.True(Wait.Callback(done => DeviceManager.Instance.EnterRecoveryMode(done)));
            Assert.Equal(DeviceState.Recovery, DeviceManager.Instance.CurrentDevice.State);
            Assert.Equal("Recovery", SimulatedDevice.Mode);

            Assert.True(Wait.Callback(done => DeviceManager.Instance.ExitRecoveryMode(done, true)));
            Assert.Equal(DeviceState.Normal, DeviceManager.Instance.CurrentDevice.State);
            Assert.Equal("Normal", SimulatedDevice.Mode);
        }

        // MainVM.ExitRecoveryCommand shows the features dialog instead of exiting when this is true.
        private static bool ExitRecoveryGateCloses()
        {
            return !NewRegisterBuyHelper.IsRegisted && limitHelper.Instance.SurplusTryCount(LimitFunction.ExitRecovery) <= 0;
        }

        [Fact]
        public void ExitRecoveryGate_ClosesForUnregisteredUsers_WhoHaveNoFreeExitOnTscn_AndOpensOnceRegistered()
        {
            try
            {
                NewRegisterBuyHelper.SetRegisteredForTests(null);
                Assert.True(ExitRecoveryGateCloses());

                NewRegisterBuyHelper.SetRegisteredForTests(new LogonResponseData { email = "user@example.com" });
                Assert.False(ExitRecoveryGateCloses());
            }
            finally
            {
                NewRegisterBuyHelper.SetRegisteredForTests(null);
            }
        }

        [Fact]
        public void DeviceHistory_KeepsThirtyChecks_NewestFirst_AndClears()
        {
            SQLiteHelper store = SQLiteHelper.Instance;
            store.DeleteAllDeviceInfo();
            for (int i = 1; i <= 31; i++)
            {
                // CurrentDeviceStateDlgVM's step for each check.
                if (store.CountDeviceInfo() >= 30)
                {
                    store.DeleteLastDeviceInfo();
                }
                store.AddDeviceInfo(new DeviceStateModel { ECID = "0x" + i, DetectionTime = "2020-01-02 03:04:05", DeviceType = "iPhone 11", DeviceState = "Recovery" });
            }

            var history = store.GetDeviceInfoList();
            Assert.Equal(30, store.CountDeviceInfo());
            Assert.Equal("0x31", history.First().ECID);
            Assert.Equal("0x2", history.Last().ECID);
            Assert.Equal("Recovery", history[0].DeviceState);
            Assert.Null(history[0].DeviceName);

            store.DeleteAllDeviceInfo();
            Assert.Empty(store.GetDeviceInfoList());
        }
    }
}
