/*
 * Defines the contract the view models use for language and theme switching, update checks and
 * downloads, thread cancellation bookkeeping, app settings access and problem reports, plus the
 * payload types those calls exchange. Asynchronous results come back through Action callbacks
 * whose last argument carries the exception, if any.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;

namespace ReiBoot.Services
{
    public interface IDataService
    {
       event LanguageChanged LanguageChangedEvent;
       Int32 ChangeLanguage(String languageName);
       Int32 StartDeviceService();
       IList GetLanguageList();
       Int32 ChangeTheme(String themeName);
       event CheckForUpdateResult CheckedResult;
       Int32 RegisterThreadCancel(String threadName);
       Int32 ChangeThreadState(String threadName,Boolean remove);
       Int32 SetResetEvent();
       Int32 CheckeForUpdate(Action<UpdateEventArgs,Exception> callback);
       Int32 DownloadFile(IAsyncResult h, Action<Int64,Int64,Double,Exception> callback);
       String ReadAppSettingsConfig(string key);
       bool WriteAppSettingsConfig(string key,string value);
       Int32 SendReport(ReportInfo info, Action<bool, Exception> callback);
    }
   
    public class UpdateEventArgs : EventArgs
    {

        public String NetVersion { get;set;}

        public String LocVersion { get;set;}

        /// <summary>
        /// Nullable so a result can leave the answer unset, distinct from false.
        /// </summary>
        public bool? HasNewVersion{ get;set;}

        public bool IsChecking { get;set;}

    }

    public class ReportInfo
    {
          public String ReportName{ get; set; }

			public String ReportDeviceInfo{ get; set; }

			public String ReportProblem{ get; set; }

			public String ReportEmail { get; set; }
    }

}
