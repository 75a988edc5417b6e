using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using CommonRegister.Helpers;
using FeedbackCommon.Helpers;
using reiboot.core.device;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.ViewModels;
using Xunit;

namespace ReiBoot.Tests
{
    /// <summary>
    /// The menu's jobs: register, feedback and discount. Their windows are WPF, so each test drives
    /// the program's helper behind the window. The updater's UpdaterHelper cannot load under Mono
    /// (its Window field).
    /// </summary>
    [Collection("Device")]
    public class MenuJobTests
    {
        public MenuJobTests()
        {
            TestConfig.Use();
        }

        [Fact]
        public void Register_ARefusedKeyLeavesTheGateClosed()
        {
            RegisterHooks.Wire();
            AppVM.Instance.IsRegister = true;

            // What the register window does with the email and key typed in.
            Assert.False(NewRegisterBuyHelper.AotoRegisterAccountSystem("user@example.com", "ABCD-EFGH-1234"));

            Assert.False(NewRegisterBuyHelper.IsRegisted);
            Assert.False(AppVM.Instance.IsRegister);
        }

        /// <summary>
        /// What the menu's feedback command hands to the feedback window (the device and the
        /// program's state), and the folder of the program's logs that the window sends with it.
        /// </summary>
        [Fact]
        public void Feedback_CarriesTheDeviceAndTheProgramsLogs()
        {
            TestDevice.Plug("Recovery");
            Assert.True(Wait.Until(() => DeviceManager.Instance.CurrentDevice.State == DeviceState.Recovery));

            Assert.StartsWith("Device: iPhone 11 iPhone12,1 iOS 14.2;", GAHelper.GetFeedbackInfo());

            RuntimeHelpers.RunClassConstructor(typeof(FeedBackCommonHepler).TypeHandle);
            object logs = typeof(CommonAction).GetMethod("RaiseCompressLog", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs"), logs);
        }

        [Fact]
        public void Discount_IsReadFromTheActivityServer()
        {
            string image = "reiboot-tests-discount-" + Guid.NewGuid().ToString("N") + ".png";
            byte[] picture = { 137, 80, 78, 71 };
            LocalServer server = null;
            server = new LocalServer(request =>
            {
                if (request.Url.AbsolutePath.StartsWith("/api/v1/activity/config/"))
                {
                    return LocalServer.Text("{\"status\":200,\"msg\":\"ok\",\"body\":{\"discount\":\"30%\",\"code\":\"SAVE30\",\"image\":\"" + server.BaseAddress + "/" + image + "\"}}");
                }
                return request.Url.AbsolutePath == "/" + image ? picture : null;
            });
            using (server)
            {
                TestConfig.Set("DiscountServer", server.BaseAddress);
                DiscountHelper discount = DiscountHelper.Instance;
                discount.Init();
                Wait.Until(() => discount.ActivityImage != null, 10000);

                Assert.Equal("30%", discount.Discount);
                Assert.Equal("SAVE30", discount.DiscountCode);
                Assert.Equal(picture, File.ReadAllBytes(discount.ActivityImage));

                // The tip is for an unregistered user who went to buy, once.
                Assert.False(discount.CheckNeedShowTips());
                discount.RecordBuy();
                Assert.True(discount.CheckNeedShowTips());
                discount.RecordShowTips();
                Assert.False(discount.CheckNeedShowTips());
                File.Delete(discount.ActivityImage);
            }
        }

        /// <summary>
        /// Joins the program's handlers to the register library, as ComRegisterHelper.Init does
        /// (the rest of Init builds a WPF banner).
        /// </summary>
        private sealed class RegisterHooks : ComRegisterHelper
        {
            private static readonly Lazy<bool> _wired = new Lazy<bool>(() =>
            {
                InitReigsterEvent();
                return true;
            });

            public static void Wire()
            {
                _ = _wired.Value;
            }
        }
    }
}
