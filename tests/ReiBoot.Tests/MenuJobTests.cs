using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using CommonRegister.Helpers;
using log4net;
using log4net.Appender;
using ReiBoot.Helper;
using ReiBoot.ViewModels;
using WPFAssets.Helpers;
using Xunit;

namespace ReiBoot.Tests
{
    /// <summary>
    /// The menu's jobs (issue 9): register, feedback, discount and the updater's language. Their
    /// windows are WPF, so each test drives the program's helper behind the window; the updater's
    /// own UpdaterHelper cannot load under Mono (its Window field), so its language comes from
    /// MenuCommands.GetLanguageType, which the menu hands to it.
    /// </summary>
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

        [Fact]
        public void Feedback_HandsTheCompressedLogsToTheSender()
        {
            RuntimeHelpers.RunClassConstructor(typeof(FeedBackCommonHepler).TypeHandle);
            string logs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            Directory.CreateDirectory(logs);
            string log = Path.Combine(logs, "feedback-test.log");
            File.WriteAllText(log, "a line of the program's log");
            var sent = new MemoryAppender();
            var logger = (log4net.Repository.Hierarchy.Logger)LogManager.GetLogger("loginfo").Logger;
            logger.Hierarchy.Configured = true;
            logger.AddAppender(sent);
            try
            {
                // What the feedback window's Send button runs.
                Type sender = typeof(FeedbackCommon.Helpers.CommonAction).Assembly.GetType("FeedbackCommon.Helpers.FeedbackSender");
                object result = sender.GetMethod("Send", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { "user@example.com", "It hangs.", "Device: none" });

                Assert.True((bool)result);
                string mail = sent.GetEvents().Select(e => e.RenderedMessage).Single(m => m.StartsWith("Feedback mail"));
                Assert.Contains("email: user@example.com", mail);
                Assert.Matches(@"file: .*feedback_logs_\d+_\d+\.zip", mail);
                Assert.Contains("feedback-test.log (27 bytes)", mail);
            }
            finally
            {
                logger.RemoveAppender(sent);
                File.Delete(log);
            }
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

        [Fact]
        public void UpdaterLanguage_FollowsTheProgramsCulture()
        {
            Assert.Equal(LanguageType.CNTaiWan, MenuCommands.GetLanguageType(new CultureInfo("zh-TW")));
            Assert.Equal(LanguageType.Chinese, MenuCommands.GetLanguageType(new CultureInfo("zh-CN")));
            Assert.Equal(LanguageType.Portuguese, MenuCommands.GetLanguageType(new CultureInfo("pt-BR")));
            Assert.Equal(LanguageType.Arabic, MenuCommands.GetLanguageType(new CultureInfo("ar-AE")));
            Assert.Equal(LanguageType.English, MenuCommands.GetLanguageType(new CultureInfo("ko-KR")));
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
