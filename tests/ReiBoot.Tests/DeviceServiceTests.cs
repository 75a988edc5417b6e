using reiboot.core.device;
using Xunit;

namespace ReiBoot.Tests
{
    [Collection("Device")]
    public unsafe class DeviceServiceTests
    {
        [Fact]
        public void DeviceInfoManagerImpl_ReadsThePluggedDevice()
        {
            TestDevice.Plug("Recovery");
            var info = new DeviceInfoManagerImpl(TSDeviceManager.Create(), (void*)TSDeviceManager.DeviceHandle);

            Assert.Equal("0x1A2B3C4D5E6F", info.Ecid);
            Assert.Equal("iPhone12,1", info.ProductType);
            Assert.Equal("14.2", info.OSVersion);
            Assert.Equal("00008030-001A2B3C4D5E6F", info.Uuid);
            Assert.Equal(DeviceState.Recovery, info.ConnectionMode);
            Assert.Equal(64000000000L, info.TotalDataCapacity + info.TotalSystemCapacity);
        }

        [Fact]
        public void DeviceInfoManagerImpl_WithoutManager_KeepsItsDefaults()
        {
            TestDevice.Plug();
            var info = new DeviceInfoManagerImpl(null, (void*)TSDeviceManager.DeviceHandle);

            Assert.Equal(string.Empty, info.Ecid);
            Assert.Equal(DeviceState.ENUM_DEVICE_STATE_NONE, info.ConnectionMode);
        }

        [Fact]
        public void RepairManagerImpl_ReadsTheRestoreLogCodeOfThatDeviceOnly()
        {
            TestDevice.Plug();
            SimulatedDevice.Set("RestoreLogCode", "4013");
            using (var repair = new RepairManagerImpl())
            {
                Assert.Equal(4013, repair.ReadRestoreLogCode("0x1A2B3C4D5E6F", true));
                Assert.NotEqual(4013, repair.ReadRestoreLogCode("0xFFFF", true));
            }
        }
    }
}
