using System;
using System.Reflection;
using System.Threading;
using CommonRegister.Helpers;
using Microsoft.Win32;
using reiboot.core.device;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using TS.Common.Helper;
using Xunit;

namespace ReiBoot.Tests
{
    /// <summary>
    /// Device reset (issue 7): the one-click reset's tool run, the gate in front of it and the
    /// device type the reset page shows. DeviceResetMainVM itself cannot load under Mono (its
    /// WaittingDialog field is a WPF type), so its gate and its device type are tested through
    /// the parts it calls.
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

        [Fact]
        public void ResetGate_GivesAnUnregisteredUserNoFreeExitFromRecovery()
        {
            // The one-click reset opens the purchase dialog while IsRegisted is false; a device in
            // recovery is taken out of it for free only while the trial count is above 0.
            NewRegisterBuyHelper.SetRegisteredForTests(null);
            Assert.False(NewRegisterBuyHelper.IsRegisted);

            var limits = new TrialLimits();
            // A count written into the registry by hand does not open it either.
            limits.Store(LimitFunction.ExitRecovery, "99");
            try
            {
                Assert.Equal(0, limits.SurplusTryCount(LimitFunction.ExitRecovery));
                Assert.Equal(0, limits.SurplusTryCount(LimitFunction.Reset));
            }
            finally
            {
                limits.Store(LimitFunction.ExitRecovery, "0");
            }
        }

        [Fact]
        public void ResetPage_DeviceTypeComesFromTheConnectedDevicesProductType()
        {
            TestDevice.Plug();
            Wait.Until(() => DeviceManager.Instance.CurrentDevice.ProductVersion == "iPhone12,1");

            Assert.Equal(AppleDevice.iPhone, ParamesMgr.String2AppleDeviceType(DeviceManager.Instance.CurrentDevice.ProductVersion));
        }

        /// <summary>
        /// The program's trial counter, with a way to write a stored count as a user could.
        /// </summary>
        private sealed class TrialLimits : limitHelper
        {
            public void Store(LimitFunction function, string count)
            {
                RegistryHelper.SetRegistryData(Registry.LocalMachine, _regKeyPath, GetregKeyName(function), count);
            }
        }
    }
}
