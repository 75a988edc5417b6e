using System.Linq;
using reiboot.core.device;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using Xunit;

namespace ReiBoot.Tests
{
    /// <summary>
    /// The home screen's jobs below MainVM (which needs WPF): the device manager calls its enter and
    /// exit recovery commands make, and the device history store.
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

        /// <summary>
        /// The history store behind the device-state dialogs (CurrentDeviceStateDlgVM, which stores
        /// each check and deletes the last row at 30, needs WPF): newest first, the last row is the
        /// oldest.
        /// </summary>
        [Fact]
        public void DeviceHistory_ListsNewestFirst_DeletesTheOldest_AndClears()
        {
            SQLiteHelper store = SQLiteHelper.Instance;
            store.DeleteAllDeviceInfo();
            for (int i = 1; i <= 3; i++)
            {
                store.AddDeviceInfo(new DeviceStateModel { ECID = "0x" + i, DetectionTime = "2020-01-02 03:04:05", DeviceType = "iPhone12,1", DeviceState = "ENUM_DEVICE_STATE_RECOVERY" });
            }

            store.DeleteLastDeviceInfo();

            var history = store.GetDeviceInfoList();
            Assert.Equal(new[] { "0x3", "0x2" }, history.Select(d => d.ECID));
            Assert.Equal(2, store.CountDeviceInfo());
            Assert.Equal("ENUM_DEVICE_STATE_RECOVERY", history[0].DeviceState);
            Assert.Null(history[0].DeviceName);

            store.DeleteAllDeviceInfo();
            Assert.Empty(store.GetDeviceInfoList());
        }
    }
}
