// Stand-in for the maker's AppService library: the application base (single instance, services).
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using TS.UI.Controls;

namespace AppService
{
    /// <summary>
    /// Only one instance runs per user session: a second one exits at once, before any startup
    /// code. Before the application's OnStartup code runs, its configuration and types
    /// (ITSApplication) are in place.
    /// </summary>
    public class TSApplication : Application
    {
        private Mutex _singleMutex;

        public TSApplication()
        {
            bool createdNew;
            _singleMutex = new Mutex(true, GetType().Assembly.GetName().Name + "_SingleInstance", out createdNew);
            if (!createdNew)
            {
                Components.Logger.Info("Another instance is running; exiting.");
                Environment.Exit(0);
            }
            Execute.Init(new DispatcherSynchronizationContext(Dispatcher), Thread.CurrentThread.ManagedThreadId);
            EventManager.RegisterClassHandler(typeof(ModernWindow), FrameworkElement.LoadedEvent, new RoutedEventHandler(NavigationHelper.OnWindowLoaded));
        }

        public ILog Logger
        {
            get
            {
                return Components.Logger;
            }
        }

        /// <summary>
        /// log4net takes its settings from the program's config file (its log4net section) before
        /// anything of the application logs.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            log4net.Config.XmlConfigurator.Configure();
            ITSApplication application = this as ITSApplication;
            if (application != null)
            {
                AppConfig config = application.InitCustomConfig();
                if (config != null)
                {
                    Components.AppConfig = config;
                }
                application.RegisterRequiredTypes(IoC.Container);
                application.OnCheckFilesBeModified();
            }
            base.OnStartup(e);
        }

        protected void ReleaseSingleMutex()
        {
            if (_singleMutex != null)
            {
                _singleMutex.ReleaseMutex();
                _singleMutex.Dispose();
                _singleMutex = null;
            }
        }
    }
}
