/*
 * Runs the application's startup and shutdown sequence. OnStartup reads the command-line
 * arguments, logs environment details, checks how the previous run ended and loads the language
 * dictionaries before any step that shows text or reads the culture. It then runs a file integrity
 * check that can end the process, installs crash handling, starts a background loop around
 * WriteHostFile.Modify, and initialises purchase, update and reporting helpers, logging
 * "beging"/"end" around most steps. CheckLastExitState writes CrashFlag.Start at launch and OnExit
 * writes CrashFlag.Close, so the next launch's GetLasterRunIsNormalClose check can decide whether
 * the previous log is uploaded. OnExit releases what startup took, such as the sleep block, the
 * single-instance mutex and the pay SDK environment.
 */
using ReiBoot.Dialog;
using ReiBoot.Helper;
using ReiBoot.Helper.BugSplat;
using ReiBoot.Helper.Event;
using ReiBoot.Helper.Watchdog;
using ReiBoot.Manager;
using ReiBoot.Properties;
using ReiBoot.ViewModels;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows;
using TS.Common;
using TS.Common.AntiCrackImpl;
using TS.Common.Helper;
using TS.Common.RenewBuy;
using TS.Common.Security;
using TSEmbeddedPurchase.Services;
using AppService.Component;
using System.Windows.Interop;
using TS.MvvmLight.Ioc;
using AppService;
using System.IO;
using TS.MsgSupport;
using CommonRegister.Helpers;
using System.Threading.Tasks;
using System.Management;
using System.Diagnostics;
using CommonRegister.Models.HttpJsons;

namespace ReiBoot
{
    public partial class App : TSApplication, AppService.ITSApplication
    {
        /// <summary>
        /// Compared with SimpleCommon.GetPID() in both OnStartup and OnExit, so the pay SDK
        /// environment is uninitialised at exit under exactly the same condition that initialised
        /// it.
        /// </summary>
        private const int PidType360 = 9734;

        /// <summary>
        /// Passed as the second argument to SDK360_PayServer.InitializeEnv; it stays the same
        /// whichever app id startup picks.
        /// </summary>
        private const ulong Sdk360UserKey = 0UL;

        /// <summary>
        /// Always returns null, so a caller of this ITSApplication member gets no custom
        /// configuration object from this class.
        /// </summary>
        public AppConfig InitCustomConfig()
        {
            return null;
        }

        /// <summary>
        /// Empty body; the integrity check that acts at startup is
        /// AntiCrackImpl.CheckFilesBeModified inside OnStartup.
        /// </summary>
        public void OnCheckFilesBeModified()
        {
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Base startup runs before the first log line, which reads Name, Version and Site from
            // Components.AppConfig.
            base.OnStartup(e);
            AppService.Component.Components.Logger.Info("=====" + AppService.Component.Components.AppConfig.Name + " " + AppService.Component.Components.AppConfig.Version.ToString() + " of " + AppService.Component.Components.AppConfig.Site + " has been started. =====");

            // Parsed before InitLanguages, which reads IsHasLanguageFlag and StartupLanguageFlag
            // from this same helper instance.
            ReiBoot.Helper.StartupParameterHelper.Instance.Init(e.Args);
            BaseInfo2Log();

            AppService.Component.Components.Logger.Info("beging CheckLastExitState");
            // Runs early so the Start flag is written before any later step can fail and end the
            // process.
            this.CheckLastExitState();
            AppService.Component.Components.Logger.Info("end CheckLastExitState");

            AppService.Component.Components.Logger.Info("beging InitLanguages");
            // Languages are loaded before CrackeDialog can be shown and before RenewBuy is told
            // the current language.
            this.InitLanguages();
            AppService.Component.Components.Logger.Info("end InitLanguages");

            Helper.GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.App_OnStartup, Label = string.Empty });

            if (TS.Common.SimpleCommon.GetPID() == PidType360)
            {
                // The presence of this file beside the executable decides which app id string is
                // passed to the pay SDK.
                string txtPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "360_text");

                string appid = string.Empty;
                try
                {
                    appid = File.Exists(txtPath) ? "YOUR_360_APP_ID_A" : "YOUR_360_APP_ID_B";
                    AppService.Component.Components.Logger.Info("beging appid:" + appid);
                }
                catch (Exception ex)
                {
                    // If the lookup throws, the exception is only logged and InitializeEnv below
                    // is still called.
                    AppService.Component.Components.Logger.Info("无访问权限: " + ex.Message);
                }
                
                TSEmbeddedPurchase.Services.SDK360_PayServer.InitializeEnv(appid, Sdk360UserKey);
            }

            // 修改用户注册状态
            TS.Common.Helper.UninstallerHelper.UpdateUserRegistryStatus(NewRegisterBuyHelper.IsRegisted ? 3 : 2, "");
            // Points the config helper at the fixed config file in the application folder rather
            // than relying on the process default.
            ReiBoot.Helper.ConfigHelper.SetConfigPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reiboot.exe.config"));

            // When the check reports modified files, a dialog is shown, a link is opened and
            // Environment.Exit(0) ends the process, so none of the later startup steps run.
            if (AntiCrackImpl.CheckFilesBeModified())
            {
                DialogManager.ShowDialog(new ReiBoot.Dialog.CrackeDialog());
                TS.Common.SimpleCommon.JumpLink(TSCommon.ProductLinkType.DefaultChoice, string.Empty);

                AppService.Component.Components.Logger.Info("=====" + AppService.Component.Components.AppConfig.Name + " cacked. =====");
                System.Environment.Exit(0);
            }

            // This argument is only logged here; startup takes the same path with or without it.
            if (e.Args.Length > 0 && e.Args[0] == "StartFormReiBootNotificationContent")
            {
                AppService.Component.Components.Logger.Info("Start form ReiBootNotificationContent");
            }

            // Raises the per-host limit on concurrent HTTP connections (the .NET Framework default
            // for client apps is 2); it applies to ServicePoint objects created after this line.
            ServicePointManager.DefaultConnectionLimit = 200;
            Helper.GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.App_OnStartup2, Label = string.Empty });

            AppService.Component.Components.Logger.Info("beging Init Bugsplat");
            #region 安全记录
            // Catches unhandled exceptions on Windows Forms message loops, which WPF's own
            // dispatcher handlers do not see.
            System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ApplicationThreadException_EventHandler);
            UnhandledExceptionHandler.HandleException();
            AppService.Component.Components.Logger.Info("end Init Bugsplat");
            #endregion

            AppService.Component.Components.Logger.Info("beging CheckWebPage");
            this.CheckWebPage();
            AppService.Component.Components.Logger.Info("end CheckWebPage");

            AppService.Component.Components.Logger.Info("beging Init AppleEnvHelper");
            AppleEnvHelper.Init();
            AppService.Component.Components.Logger.Info("end Init AppleEnvHelper");

            AppService.Component.Components.Logger.Info("beging CheckHostFile");
            // Returns at once; the loop it starts keeps running in the background for the life of
            // the process.
            this.CheckHostFile();
            AppService.Component.Components.Logger.Info("end CheckHostFile");

            AppService.Component.Components.Logger.Info("beging PreventSleep");
            // Paired with SystemSleepManagement.ResotreSleep at the start of OnExit.
            SystemSleepManagement.PreventSleep(true);
            AppService.Component.Components.Logger.Info("end PreventSleep");

            AppService.Component.Components.Logger.Info("beging ComRegisterHelper Init");
            ComRegisterHelper.Init();
            AppService.Component.Components.Logger.Info("end ComRegisterHelper Init");

            #region 中文站

            // Purchase setup specific to the CN site runs only there; other sites skip it.
            if (SiteHelper.IsCNSite)
            {
                AppService.Component.Components.Logger.Info("beging CNBuyHelper Init");
                CNBuyHelper.Init();
                AppService.Component.Components.Logger.Info("end CNBuyHelper Init");
            }
            #endregion

            AppService.Component.Components.Logger.Info("beging Init Update Event");
            // Adds the handler that uploads the close report when the updater is about to relaunch
            // the app.
            this.InitUpdateEvent();
            AppService.Component.Components.Logger.Info("end Init Update Event");

            GoodsInfoManager.Instance.UpdateDisConutInfo();

            AppService.Component.Components.Logger.Info("beging Init iTunes Repair");
            iTunesRepairHelper.Init();
            AppService.Component.Components.Logger.Info("end Init iTunes Repair");

            GAHelper.AccrualLaunchTime();

            // GA上报信息

            string execPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            Version appVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            // The pipe is set up with the entry assembly's folder and version before the two
            // reports below, which both go through it.
            NamedPipeGA.Instance.InitPipe(execPath, appVersion);

            NamedPipeGA.Instance.GAReport(new GAPipeMsg
            {
                GAType = GAType.StartupGAType,
                IsLogin = NewRegisterBuyHelper.IsRegisted,
            });
            // The crack check result is sent through the pipe on every start, whatever its value.
            var isCracked = CheckCrackHelper.IsCreacked();
            NamedPipeGA.Instance.GAReport(new GAPipeMsg
            {
                GAType = GAType.StartupIsCracked,
                IsCracked = isCracked,
            });

            var mainFunctions = FunctionConfigMgr.Instance.MainFunctions;
            // Runs last, after every startup report has been sent.
            GARecordHelper.Instance.RecoredFirstRunFlag();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Sleep is restored and the single-instance mutex released first, before the slower
            // reporting steps below.
            SystemSleepManagement.ResotreSleep();
            base.ReleaseSingleMutex();

            BugsplatHelper.ExitDestroyed();

            // Marks this run as closed normally; the next launch's CheckLastExitState reads this
            // to decide whether to upload the log.
            UploadHelper.MakeFlag(CrashFlag.Close);

            if (TS.Common.SimpleCommon.GetPID() == PidType360)
            {
                // Mirrors the InitializeEnv call in OnStartup, guarded by the same PID comparison.
                TSEmbeddedPurchase.Services.SDK360_PayServer.UnInitializeEnv();
            }

            #region GA
            try
            {
                // Run time is whole minutes since process start, truncated by the int cast: 90.7
                // minutes gives Label "90", and anything over 1440 minutes (one day) gives "Null".
                // Any exception here is swallowed so shutdown continues.
                Process process = Process.GetCurrentProcess();
                //Get the time the process started
                DateTime procStartTime = process.StartTime;
                //Take the difference in times here to get the elapsed time
                int elapsed = (int)(DateTime.Now - procStartTime).TotalMinutes;

                Helper.GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.Start_Close_Time, Label = elapsed > 1440 ? "Null" : "" + elapsed });
            }
            catch
            {

            }
            #endregion
            Logger.Info("OnExit");
            Logger.Info("=====================================================================");
            // The same close upload is also triggered by the updater relaunch handler and by
            // App_SessionEnding.
            GAHelper.UploadClose();
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.DiscountStatus, Label = DiscountHelper.Instance.IsShowed ? "1" : "0" });
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.RepairSituation, Label = GAHelper.GetRepairSituation() });
            // Base shutdown runs last, after all flags and reports are handled.
            base.OnExit(e);
        }

        // 检测上一次退出的情况
        protected void CheckLastExitState()
        {
            // Every exception is swallowed so that a failure in crash tracking never stops
            // startup.
            try
            {
                UploadHelper.MakeFlag(CrashFlag.Start);
                // When the previous run did not end normally, its log file is uploaded under the
                // tag "LastCrash" and the old run flag is cleared.
                if (!UploadHelper.GetLasterRunIsNormalClose())
                {
                    UploadHelper.UploadLogFile("LastCrash");
                    UploadHelper.ClearBefoneRunFlag();
                }
            }
            catch
            {
            }
        }

        protected void CheckWebPage()
        {
            try
            {
                // The result for the main PID selects a link: AutoKillActiveRunning opens
                // ChoiceFlashWebUrl and sets IsFirstRunning, AutoKillAlreadyRunning opens
                // ReiBootRuningWebUrl, and any other result opens nothing.
                StartupUrl startUrl = StartupUrlHelper.CheckOnStart(TS.Common.SimpleCommon.GetMainPID(), "", "", "");
                if (StartupUrl.AutoKillActiveRunning == startUrl)
                {
                    // When running as a toolkit subprogram the link is passed through RequestLink
                    // instead of JumpLink.
                    if (SiteHelper.IsToolKitSubprogram)
                    {
                        TS.Common.SimpleCommon.RequestLink(TSCommon.ProductLinkType.ChoiceFlashWebUrl, "");
                    }
                    else
                    {
                        TS.Common.SimpleCommon.JumpLink(TSCommon.ProductLinkType.ChoiceFlashWebUrl, "");
                    }
                    GAHelper.IsFirstRunning = true;
                }
                else if (StartupUrl.AutoKillAlreadyRunning == startUrl)
                {
                    if (SiteHelper.IsToolKitSubprogram)
                    {
                        TS.Common.SimpleCommon.RequestLink(TSCommon.ProductLinkType.ReiBootRuningWebUrl, "");
                    }
                    else
                    {
                        TS.Common.SimpleCommon.JumpLink(TSCommon.ProductLinkType.ReiBootRuningWebUrl, "");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so startup carries on even if the startup URL check
                // fails.
                Logger.Error("CheckWebPage======>:" + ex.ToString());
            }
        }

        protected void CheckHostFile()
        {
            // DenyChildAttach on the default scheduler runs this on a thread-pool thread. The
            // while(true) loop never exits, so that thread stays busy for the whole process.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    try
                    {
                        // A failure is logged and the call is retried on the next pass, 10 seconds
                        // (10 * 1000 ms) later.
                        WriteHostFile.Modify();
                    }
                    catch (Exception ex)
                    {
                        AppService.Component.Components.Logger.Info(string.Format("write host exception: {0}", ex));
                    }
                    Thread.Sleep(10 * 1000);
                }
            }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }

        protected void InitUpdateEvent()
        {
            // Each call adds another handler; OnStartup calls this once.
            TS.Common.SimpleCommon.UpdaterInstallWillRelanchHandler += (p, q) =>
            {
                GAHelper.UploadClose();
            };
        }

        // 语言初始化
        protected void InitLanguages()
        {
            //多语言部分集中在在这个方法进行处理
            var ls = new System.Collections.Generic.List<Uri>();
            // The CN site loads only the Simplified Chinese dictionary; every other site loads all
            // 17 dictionaries listed below.
            if (SiteHelper.IsCNSite)
            {
                ls.Add(new Uri("/ReiBoot;component/Languages/zhcn.xaml", UriKind.RelativeOrAbsolute));
            }
            else
            {
                ls.Add(new Uri("/ReiBoot;component/Languages/en.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/ar.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/de.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/es.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/fr.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/ja.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/pt.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/ru.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/it.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/ko.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/zhtw.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/zhcn.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/nl.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/th.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/id.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/tr.xaml", UriKind.RelativeOrAbsolute));
                ls.Add(new Uri("/ReiBoot;component/Languages/my.xaml", UriKind.RelativeOrAbsolute));
            }

            // Init registers the dictionaries and sets CurrentInfo, which every later line in this
            // method reads.
            AppService.Component.Components.LanSer.Init(ls);

            // kill.exe启动ReiBoot时使用cmdline来设置语言。其中kill.exe要求使用操作系统语言。

            if (SiteHelper.IsToolKitSubprogram && StartupParameterHelper.Instance.IsHasLanguageFlag)
            {
                // If switching to the requested language throws, the language falls back to "en".
                try
                {
                    AppService.Component.Components.LanSer.ChangeLanguage(StartupParameterHelper.Instance.StartupLanguageFlag);
                }
                catch
                {
                    AppService.Component.Components.LanSer.ChangeLanguage("en");
                }
            }

            TS.Common.SimpleCommon.ChangedLanguage(AppService.Component.Components.LanSer.CurrentInfo.Culture); // 需要在 Init_Language 之后调用
            // This sets the UI culture for the calling thread only; threads started elsewhere keep
            // their own culture.
            System.Threading.Thread.CurrentThread.CurrentUICulture = AppService.Component.Components.LanSer.CurrentInfo.Culture;
            

            AppVM.Instance.CurrentlangueName = AppService.Component.Components.LanSer.CurrentInfo.DisplayName;
            // RenewBuy gets the language name, while AppVM above gets the display name.
            TS.Common.RenewBuy.RenewBuy.Instance.ChangeLanguage(AppService.Component.Components.LanSer.CurrentInfo.Name);
        }

        /// <summary>
        /// Each block has its own empty catch, so a failure in one (for example the WMI query) does
        /// not skip the lines logged after it.
        /// </summary>
        private void BaseInfo2Log()
        {
            try{
                AppService.Component.Components.Logger.Info("===== AppVersion : " + Assembly.GetExecutingAssembly().GetName().Version);
            }catch{}

            try{
                AppService.Component.Components.Logger.Info("===== Is64BitOperatingSystem : " + Environment.Is64BitOperatingSystem);
                AppService.Component.Components.Logger.Info("===== DoNetVersion : " + Environment.Version);
                AppService.Component.Components.Logger.Info("===== SystemVersion : " + Environment.OSVersion.VersionString);
            }catch{}
            
            try{
                // Queries WMI's Win32_OperatingSystem class and logs the Caption of each instance
                // returned.
                ManagementClass theClass = new ManagementClass("Win32_OperatingSystem");
                foreach(ManagementObject m in theClass.GetInstances()){
                    AppService.Component.Components.Logger.Info(string.Format("===== Caption : {0}",m["Caption"]));
                }
            }catch{}

            try{
                // The user email is logged only when the user is registered.
                if(NewRegisterBuyHelper.IsRegisted){
                    var u = NewRegisterBuyHelper.UserInfo;
                    AppService.Component.Components.Logger.Info("===== User Email: " + u.email);
                }
            }catch{}
            
        }

        public void RegisterRequiredTypes(ISimpleIoc ioc)
        {
            // Maps the ILog interface to this application's Logger type in the IoC container.
            ioc.Register<AppService.Component.ILog, ReiBoot.Helper.Logger>();
        }

        private void ApplicationThreadException_EventHandler(Object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // BeginInvoke queues the report on the UI thread and returns at once, so this handler
            // finishes before the crash report is made.
            AppService.Core.Execute.UIThreadBeginInvoke(() =>
            {
                BugSplat.CrashReporter.ApplicationThreadException(sender, e);
            });
        }

        private void App_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            // Sends the same close upload that OnExit sends.
            GAHelper.UploadClose();
        }
    }
}
