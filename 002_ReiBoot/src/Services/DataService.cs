/*
 * Acts as the application's shared service. It loads the language resource files from the
 * Languages folder and swaps them into the application resources, applies colour accents, and
 * saves settings to the exe configuration. It also sends a report through a native call, checks a
 * remote version text against the local version, and downloads an installer into the TEMP folder.
 * The constructor runs the language load, then the accent load, then the theme, because
 * ChangeTheme looks its name up in the accents loaded just before it. The named token sources and
 * the AutoResetEvent are the state that lets other threads pause, resume or cancel a DownloadFile
 * loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using SoftWareLogWrapper;
using ReiBoot.Native;
using ReiBoot.View;
using System.Globalization;

using ReiBoot.Helper;
using System.Configuration;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace ReiBoot.Services
{
     /// <summary>
     /// Raised by ChangeLanguage with the new language name, after the resources and the thread
     /// culture have already been switched.
     /// </summary>
     public   delegate void LanguageChanged(String language);

     /// <summary>
     /// Raised through RaiseEvent with a null sender, so handlers must rely on the args alone.
     /// </summary>
     public delegate void CheckForUpdateResult(object sender,UpdateEventArgs args);

    public  class DataService:IDataService
    {
        private string currentLanguage;
       private List<LanguageItem> languageList = new List<LanguageItem>();
      /// <summary>
      /// Backing delegate for LanguageChangedEvent; it stays null until a handler is added.
      /// </summary>
      private  event LanguageChanged changed;
       private string currentTheme;
       private event CheckForUpdateResult checkResult;
       /// <summary>
       /// Starts as the OS install UI culture, is replaced by ChangeLanguage, and is copied onto
       /// the download thread by DownloadFile.
       /// </summary>
       public CultureInfo CurrentCultureInfo = System.Globalization.CultureInfo.InstalledUICulture;
       /// <summary>
       /// Filled by InitAccent; ChangeTheme indexes it directly, so a theme name not in this map
       /// throws KeyNotFoundException.
       /// </summary>
       private Dictionary<string,ResourceDictionary> _accents=new Dictionary<string, ResourceDictionary>();
       /// <summary>
       /// DownloadFile reads two fixed names from this map: "DownloadThreadWait" to pause and
       /// "DownloadThreadCancel" to keep running.
       /// </summary>
       private Dictionary<string, CancellationTokenSource> threadStateDic = new Dictionary<string, CancellationTokenSource>();
       /// <summary>
       /// Starts unsignaled; each Set releases a single WaitOne in the download loop and then
       /// resets itself.
       /// </summary>
       private AutoResetEvent autoResetEvent = new AutoResetEvent(false); 
       public DataService()
       {
           InitLanguageDic();
           InitAccent();
           // A missing or empty Theme setting falls back to "Default", which is one of the names
           // InitAccent loads.
           if (String.IsNullOrEmpty(ConfigurationManager.AppSettings["Theme"]))
               currentTheme = "Default";
           else
               currentTheme = ConfigurationManager.AppSettings["Theme"];

           ChangeTheme(currentTheme);
       }

       /// <summary>
       /// Returns null for both a missing key and an empty value, so callers cannot tell the two
       /// apart.
       /// </summary>
       public string ReadAppSettingsConfig(string key)
       {
           if (String.IsNullOrEmpty(ConfigurationManager.AppSettings[key]))
               return null;
           else
               return ConfigurationManager.AppSettings[key];
       }


       public bool WriteAppSettingsConfig(string key,string value)
       {
           try
           {

               // Only an existing key can be updated: for an absent key the indexer gives null,
               // the assignment throws, and the catch turns that into false.
               Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
               config.AppSettings.Settings[key].Value = value;
               config.Save(ConfigurationSaveMode.Modified);
               // Refreshing the section makes later ConfigurationManager.AppSettings reads return
               // the new value instead of the cached one.
               ConfigurationManager.RefreshSection("appSettings");
           }
           catch (Exception e)
           {
               return false;
           }
           return true;
        }

       public int StartDeviceService()
       {
           // Creates the device service singleton if needed; the method always reports 0.
           DeviceService.GetInstance();

           return 0;
       }


       public  event LanguageChanged LanguageChangedEvent 
        {
            add
            {
               changed += value;
            }
            remove
            {
                changed -= value;
            }
        }

       public int ChangeLanguage(string languageName)
       {
           currentLanguage = languageName;
           // The language name doubles as the file name, so "fr-FR" resolves to
           // Languages\fr-FR.xaml under the base directory.
           String languageFile = AppDomain.CurrentDomain.BaseDirectory + "Languages\\" + languageName + ".xaml";
           ResourceDictionary defaultRes = Application.Current.Resources.MergedDictionaries.ToList().Find(p => p.Source.
               OriginalString.Equals("Languages/DefaultLanguage.xaml"));
            if(File.Exists(languageFile))
            {  

               ResourceDictionary activeRes = new ResourceDictionary { Source = new Uri(languageFile, UriKind.Absolute) };
               // BeginInit/EndInit group the remove and the add into one resource update.
               Application.Current.Resources.BeginInit();
               Application.Current.Resources.MergedDictionaries.Remove(languageList.Find(p=>p.Name==languageName).LanguageResource);
               Application.Current.Resources.MergedDictionaries.Add(activeRes);
               Application.Current.Resources.EndInit();
            }
           else
            {
                ResourceDictionary res = new ResourceDictionary { Source = new Uri("Languages/DefaultLanguage.xaml", UriKind.Relative) };
                // With no file on disk, every key of the merged default dictionary is overwritten
                // in place with values from a fresh load of that file, which resets the UI text to
                // the defaults.
                foreach (Object key in defaultRes.Keys.Cast<Object>().ToList())
                {
                    defaultRes[key] = res[key];
                }
            }
            
            
            // The name must be a valid culture name; the CultureInfo constructor throws
            // CultureNotFoundException otherwise, and this happens outside the try below.
            CurrentCultureInfo =new System.Globalization.CultureInfo( languageName);
            System.Threading.Thread.CurrentThread.CurrentCulture = CurrentCultureInfo;
           if(changed!=null)
           changed(languageName);

         try
         {
           RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine;
           // Opening a subkey of LocalMachine for writing can fail without enough rights. That
           // lands in the catch and returns -1, even though the language has already changed.
           RegistryKey softKey = key1.OpenSubKey("SoftWare\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Peldabex Reiboot", true);
                         if (softKey != null)
                         {
                                 // The value name comes from the Environment app setting, and the
                                 // data is the LCID found for this language by InitLanguageDic.
                                 softKey.SetValue(ReadAppSettingsConfig("Environment"), languageList.Find(p => p.Name == languageName).LCID);
             
                                 softKey.Close();
                         }
         }
         catch (Exception e)
         {
               return -1;
         }
         return 0;
      }



     
       

        /// <summary>
        /// Treats every file in the Languages folder as a resource dictionary named after a
        /// culture. Each one must define LanguageName and Name keys and have a file name that
        /// GetCultureInfo accepts, or loading fails.
        /// </summary>
        private void InitLanguageDic()
        {
            foreach (string language in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "Languages"))
            {
                ResourceDictionary res = new ResourceDictionary();
                res.Source = new Uri(language, UriKind.Absolute);
               LanguageItem languageItem = new LanguageItem
               {
                   Name=Path.GetFileNameWithoutExtension(language),
                   DisplayName=res["LanguageName"] as String,
                   EnglishName=res["Name"] as String,
                   LCID=CultureInfo.GetCultureInfo(Path.GetFileNameWithoutExtension(language)).LCID,
                   LanguageResource=res
               };
               languageList.Add(languageItem);
           }
        }

        public System.Collections.IList GetLanguageList()
        {
            // Hands out the same list instance the service keeps, not a copy.
            return languageList;
        }

        public int SendReport(ReportInfo info,Action<Boolean,Exception> callback)
        {
            // The report body is three labelled lines joined with \n.
            String content = "Name: " + info.ReportName + "\nDeviceInfo: " + info.ReportDeviceInfo + "\nProblem: " + info.ReportProblem;
            Byte[] productBytes = Encoding.UTF8.GetBytes("ReiBoot");
            // Each byte array is pinned so the native call receives an address the garbage
            // collector cannot move while it runs.
            GCHandle productHandle = GCHandle.Alloc(productBytes, GCHandleType.Pinned);
            IntPtr productPtr = productHandle.AddrOfPinnedObject( );

                Byte[] contentBytes = Encoding.UTF8.GetBytes(content);
                GCHandle contentHandle = GCHandle.Alloc(contentBytes, GCHandleType.Pinned);
                IntPtr contentPtr =contentHandle.AddrOfPinnedObject();

                Byte[] emailBytes = Encoding.UTF8.GetBytes(info.ReportEmail);
                GCHandle emailHandle = GCHandle.Alloc(emailBytes, GCHandleType.Pinned);
                IntPtr emailPtr =emailHandle.AddrOfPinnedObject();

                // The native return value decides the callback result: 0 means success, and any
                // other value means failure.
                int returnValue = InfoReportDll.SendInfoReport(productPtr, emailPtr, contentPtr);

            if (productHandle.IsAllocated)
                productHandle.Free();

                if (contentHandle.IsAllocated)
                    contentHandle.Free();

                if (emailHandle.IsAllocated)
                    emailHandle.Free();
                // The two tests are exclusive, so the callback runs exactly once, synchronously,
                // with a null exception, and the method itself always returns 0.
                if (returnValue != 0)
                {
                    callback(false, null);
                }
                if (returnValue == 0)
                {
                    callback(true, null);
                }
            return 0;
        }

       public void  InitAccent()
       {
          // Each name maps to a pack URI of a XAML file in the ReiBoot assembly's Theme/Colors
          // folder; Dictionary.Add means a second call throws ArgumentException on the duplicate
          // keys.
          String[] names= new String[] {"Blue","Default","Green", "Lawngreen", "LightBlue", "MistyRose", "Turquoise"};
          foreach (var name in names)
          {
              ResourceDictionary rd = new ResourceDictionary();
              rd.Source = new Uri(String.Format("pack://application:,,,/ReiBoot;component/Theme/Colors/{0}.xaml",name));
              _accents.Add(name,rd);
          }
          
       }

       public int ChangeTheme(String themeName)
       {
           currentTheme = themeName;
           // Overwrites the third merged application dictionary (index 2), so the App resource
           // order must keep the colour dictionary in that slot. The WriteAppSettingsConfig result
           // is not checked.
           ApplyResourceDictionary(_accents[themeName], Application.Current.Resources.MergedDictionaries[2]);
           WriteAppSettingsConfig("Theme",currentTheme);
           return 0;
       }

       [System.Security.SecurityCritical]
       private void ApplyResourceDictionary(System.Windows.ResourceDictionary newRd, System.Windows.ResourceDictionary oldRd)
       {
           oldRd.BeginInit();
           foreach (System.Collections.DictionaryEntry item in newRd)
           {
               if (oldRd.Contains(item.Key)) oldRd.Remove(item.Key);
               oldRd.Add(item.Key, item.Value);
           }
           oldRd.EndInit();
       }

       public event CheckForUpdateResult CheckedResult
       {
           add
           {
               checkResult += value;
           }
           remove
           {
               checkResult -= value;
           }
       }

      public int RegisterThreadCancel(String threadName)
      {
           // An existing source is kept as is, even one already cancelled; a cancelled source
           // never resets, so reuse a name only after removing it with ChangeThreadState(name,
           // true).
           if(!threadStateDic.ContainsKey(threadName))
            threadStateDic.Add(threadName, new CancellationTokenSource());
           return 0;
      }

      public int ChangeThreadState(String threadName,Boolean remove)
      {
          if (threadStateDic.ContainsKey(threadName))
          {
              // For "DownloadThreadWait" this pauses the download loop at its next chunk. For
              // "DownloadThreadCancel", cancelling or removing the entry both stop it, because the
              // loop needs the entry present and not cancelled.
              threadStateDic[threadName].Cancel(true);
              if(remove)
              threadStateDic.Remove(threadName);
          }

           return 0;
      }

       public int SetResetEvent()
      {
          // To resume a paused download, remove the wait entry first; otherwise the loop finds it
          // still cancelled and blocks again on the next chunk.
          autoResetEvent.Set();
          return 0;
      }


       public int CheckeForUpdate(Action<UpdateEventArgs,Exception> callback)
       {
           HttpWebRequest request;
          
          
               try
               {
                   // A plain GET of a small text file, with a 10-second timeout on the request.
                   request = (HttpWebRequest.Create("http://www.peldabex.com/downloads/reiboot.txt")) as HttpWebRequest;
                   request.Timeout = 10000;
                   LogHelper.Instance.WriteInfo("Start read update info:   " + DateTime.Now.Second + ":" + DateTime.Now.Millisecond);
                   using (Stream stream = request.GetResponse().GetResponseStream())
                   {
                       LogHelper.Instance.WriteInfo("End read:   " + DateTime.Now.Second + ":" + DateTime.Now.Millisecond);
                       stream.ReadTimeout = 5000;
                       stream.WriteTimeout = 5000;
                       Byte[] bytes = new byte[256];
                       // A single Read of up to 256 bytes; the rest of the buffer stays zero, and
                       // those zeros decode into trailing '\0' characters.
                       stream.Read(bytes, 0, bytes.Length);
                       String netVersion = Encoding.UTF8.GetString(bytes);
                       netVersion = netVersion.Substring(0, netVersion.LastIndexOf(".") + 2);
                       String localVersion = String.Empty;

                       localVersion = ReadAppSettingsConfig("LocalVersion");

                       int versionComparison = new Version(localVersion.Trim()).CompareTo(new Version(netVersion.Trim()));
                       if (versionComparison < 0)
                       {
                           // A newer version that equals the SkipVersion setting is reported as no
                           // update, and its version strings are left out.
                           if (!IsSkiped(netVersion))
                           {
                               // The event and the callback each receive their own args instance
                               // with the same values.
                               RaiseEvent(new UpdateEventArgs { IsChecking = false, HasNewVersion = true, LocVersion = localVersion, NetVersion = netVersion});

                               if (callback != null)
                               {
                                   callback(new UpdateEventArgs { IsChecking = false, HasNewVersion = true, LocVersion = localVersion, NetVersion = netVersion },
                                       null);
                               }
                           }
                           else
                           {
                               RaiseEvent(new UpdateEventArgs { IsChecking = false, HasNewVersion = false });

                               if (callback != null)
                               {
                                   callback(new UpdateEventArgs { IsChecking = false, HasNewVersion =false  },
                                       null);
                               }
                           }
                           return 0;
                       }
                       else
                       {
                           RaiseEvent(new UpdateEventArgs
                            {
                                IsChecking = false,
                                HasNewVersion = false,
                                LocVersion = localVersion,
                                NetVersion = netVersion
                            });

                           if (callback != null)
                           {
                               callback(new UpdateEventArgs
                                {
                                    IsChecking = false,
                                    HasNewVersion = false,
                                    LocVersion = localVersion,
                                    NetVersion = netVersion
                                },
                                    null);
                           }
                           return 0;
                       }
                            }
               }
               catch (WebException exception)
               {
                   // Network failures raise the event with null versions but pass the callback a
                   // null args and the exception.
                   LogHelper.Instance.WriteError(exception.Message.ToString(),exception);
                   RaiseEvent(new UpdateEventArgs
                         {
                                IsChecking = false,
                                HasNewVersion = false,
                                LocVersion = null,
                                NetVersion = null,
                         });
                   if (callback != null)
                   {
                       callback(null,
                          exception);
                   }
                   return -1;
               }


       }

       /// <summary>
       /// Handlers get a null sender.
       /// </summary>
       private void RaiseEvent(UpdateEventArgs args)
       {
           if (checkResult != null)
           {
               checkResult(null,args);
           }
       }


       public int DownloadFile(IAsyncResult ar, Action<long,long,Double,Exception> callback)
       {
           // The worker thread takes the chosen culture so that culture-dependent text produced on
           // this thread matches the selected language.
           Thread.CurrentThread.CurrentCulture = CurrentCultureInfo;
           Thread.CurrentThread.CurrentUICulture = CurrentCultureInfo;
          HttpWebRequest request  = null;

           // A DownloadUrl setting overrides the built-in installer address.
           String configUrl = ReadAppSettingsConfig("DownloadUrl");
           if (configUrl != null)
           {
               request = (HttpWebRequest.Create(configUrl)) as HttpWebRequest;
           }
           else
               request = (HttpWebRequest.Create("https://www.peldabex.com/downloads/reiboot960.exe")) as HttpWebRequest;


           
           Int64 downloadedSize=0;
           Int64 fileLength=0;
           try
           {
               LogHelper.Instance.WriteInfo("Start GetResponse:   " + DateTime.Now.Second + ":" + DateTime.Now.Millisecond);

               using (Stream stream = request.GetResponse().GetResponseStream())
               {
                   LogHelper.Instance.WriteInfo("end GetResponse:   " + DateTime.Now.Second + ":" + DateTime.Now.Millisecond);

                   stream.ReadTimeout = 15000;
                   stream.WriteTimeout = 15000;

                   fileLength = request.GetResponse().ContentLength;

                   // Always writes %TEMP%\reiboot.exe and replaces any earlier file.
                   using (FileStream fileStream = new FileStream(Environment.GetEnvironmentVariable("TEMP") + "\\reiboot.exe", FileMode.Create))
                    {
                        
                       Byte[] bytes = new byte[102400];

                       int currentSize = 1; 

                       while (currentSize > 0)
                       {
                           // If the wait source is present and cancelled, the loop blocks until
                           // SetResetEvent is called from another thread.
                           if (threadStateDic.ContainsKey("DownloadThreadWait"))
                           {
                               if (threadStateDic["DownloadThreadWait"].IsCancellationRequested)
                               {
                                   autoResetEvent.WaitOne();
                               }
                           }
                           
                           // The caller must register "DownloadThreadCancel" before starting.
                           // Without it the method returns -1 on the first pass, with no callback.
                           if (!threadStateDic.ContainsKey("DownloadThreadCancel") || threadStateDic["DownloadThreadCancel"].IsCancellationRequested)
                           {
                                   fileStream.Flush();
                                   fileStream.Close();
                                   return -1;
                           }
                                
                           try
                           {
                               // Reads at most 10240 bytes per pass; a return of 0 marks the end
                               // of the stream and ends the loop after one last callback.
                               currentSize = stream.Read(bytes, 0, 10240);
                           }
                           catch (Exception exception)
                           {
                               LogHelper.Instance.WriteError(exception.Message.ToString(), exception);

                               // A read failure reports the progress reached so far together with
                               // the exception, then stops with -1.
                               callback(fileLength,downloadedSize,Convert.ToDouble(downloadedSize)  / Convert.ToDouble(fileLength) * 100, exception);
                               return -1;
                           }
                           downloadedSize += currentSize;

                           // Percent is downloaded over total times 100; for example, 51200 of
                           // 204800 bytes reports 25. The callback runs before the chunk is
                           // written to disk.
                           callback(fileLength, downloadedSize, Convert.ToDouble(downloadedSize) / Convert.ToDouble(fileLength) * 100, null);
                           fileStream.Write(bytes, 0, currentSize);

                       }
                       
                    }

               }

           }
           catch (WebException exception)
           {
               // Covers failures while getting the response, before any chunk has been read.
               LogHelper.Instance.WriteError(exception.Message.ToString(),exception);
               callback(fileLength, downloadedSize, Convert.ToDouble(downloadedSize) / Convert.ToDouble(fileLength) * 100, exception);
               return -1;
           } 

           if(request!=null)
           {
               // Releases the request once the whole file has been written.
               request.Abort();
               request=null;
           }

           return 0;
       }


       private Boolean IsSkiped(String netVersion)
       {
           // An exact, case-sensitive match against the SkipVersion setting, so the setting must
           // hold the version string exactly as trimmed by CheckeForUpdate.
           if(netVersion.Equals(ConfigurationManager.AppSettings["SkipVersion"]))
               return true;
           else
               return false;
       }
    }
}
