using System;
using System.Reflection;
using reiboot.core.device;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using Xunit;

namespace ReiBoot.Tests
{
    /// <summary>
    /// Device reset: the one-click reset's tool run and the Reset Mac card's way in.
    /// DeviceResetMainVM itself cannot load under Mono (its WaittingDialog field is a WPF type), so
    /// the reset is tested through the parts it calls.
    /// </summary>
    public class ResetTests
    {
        private const string Udid = "00008030-001A2B3C4D5E6F";

        public ResetTests()
        {
            TestConfig.Use();
        }

        [Fact]
        public void DeviceReset_RunsTheToolWhichErasesTheDevice()
        {
            TestDevice.Plug();
            SimulatedDevice.Set("BackupEncrypted", "1");
            SimulatedDevice.Set("BackupPassword", "secret");

            Assert.True(IresetHelper.DeviceReset(Udid));

            Assert.Equal("60000000000", SimulatedDevice.Get("TotalDataAvailable"));
            Assert.Equal(string.Empty, SimulatedDevice.Get("BackupPassword"));
        }

        [Fact]
        public void DeviceReset_FailsOnAFailingExitCodeAndRefusesAnUnsafeUuid()
        {
            ProductFunction function = ProductFunctionHelper.CurFunctionType;
            ProductFunctionHelper.CurFunctionType = ProductFunction.ResetDevice;
            try
            {
                TestDevice.Plug();
                // A uuid with spaces could add arguments to the tool's command line (here: another
                // device to erase); it is refused before the tool runs.
                Assert.False(IresetHelper.DeviceReset("nodevice -u " + Udid));
                Assert.Equal("20000000000", SimulatedDevice.Get("TotalDataAvailable"));

                // No device with that UDID: the tool exits with 2.
                TestDevice.Unplug();
                Assert.False(IresetHelper.DeviceReset(Udid));
            }
            finally
            {
                ProductFunctionHelper.CurFunctionType = function;
            }
        }

        /// <summary>
        /// The Reset Mac card of the more-tools list, as the home screen enters it.
        /// </summary>
        [Fact]
        public void MacResetCard_IsEnteredAsMacResetOnTheResetPage()
        {
            Assert.Contains(FunctionConfigMgr.Instance.MoreFunctions, f => f.FunctionName == FunctionModel.Mac_DeviceReset);

            EnterStep("UploadGAWithEnterFunction");
            Assert.Equal(ProductFunction.MacResetDevice, EnterStep("TypeConverter"));
            Assert.Equal(new[] { "/ReiBoot;component/View/DeviceReset/DeviceResetMainView.xaml" }, EnterStep("GetFunctionPages"));
        }

        // FunctionsHelper.EnterFunction runs these steps, then navigates (WPF).
        private static object EnterStep(string step)
        {
            try
            {
                return typeof(FunctionsHelper).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { FunctionModel.Mac_DeviceReset });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
