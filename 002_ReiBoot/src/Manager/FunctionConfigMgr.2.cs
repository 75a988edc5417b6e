/*
 * Loads the lists of main and extra functions from a JSON config and keeps that config file
 * current from a download. The shared instance is built when the type initialises. Its constructor
 * parses the last downloaded copy if there is one, falls back to the bundled default, and then
 * starts a background task that fetches the remote file. The fetched copy only replaces the file
 * on disk, so its content reaches MainFunctions and MoreFunctions when a later constructor run
 * parses it, not now.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ReiBoot.Models;
using ReiBoot.Modules;
using ReiBoot.Manager;
using ReiBoot.Helper;
using Reiboot.Manager;
using TS.Common.Helper;

namespace ReiBoot.Manager
{
    class FunctionConfigMgr
    {

        public event EventHandler ConfigUpdatedDone;

        /// <summary>
        /// Evaluated on every read, so the polling loop and the download each pick the address from
        /// SiteHelper.IsCNSite at that moment.
        /// </summary>
        private string JsonUrl
        {
            get
            {

                if (SiteHelper.IsCNSite)
                {
                    return "https://download.vendor-cn.example/downloads/iOS/ReibootFunctionConfig.json";
                }
               
                return "https://download.vendor.example/downloads/iOS/ReibootFunctionConfig.json";
                
            }

        }

        /// <summary>
        /// Both paths sit in the Config folder under the application's base directory; the remote
        /// copy is the file the background download writes.
        /// </summary>
        private readonly string _defaultJson = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Config", @"FunctionConfig.json");
        private readonly string _remoteJson = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Config", @"RemoteFunctionConfig.json");
        /// <summary>
        /// Null until a config parses; each successful parse replaces the list with a new one
        /// rather than clearing it, so callers holding the old list keep the old entries.
        /// </summary>
        public List<FunctionData> MainFunctions { get; private set; }
        public List<FunctionData> MoreFunctions { get; private set; }

        protected FunctionConfigMgr()
        {
            var success = false;
            // The downloaded copy wins; if parsing it throws or returns false, success stays false
            // and the bundled default is read instead.
            if (File.Exists(_remoteJson))
            {
                try
                {
                    LogHelper.WriteLog("init function info from local json");
                    success = UpdateConfig(_remoteJson);
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog("init function info from local json", e);
                }
            }
            // If neither file exists, both lists stay null.
            if (!success && File.Exists(_defaultJson))
            {
                UpdateConfig(_defaultJson);
            }

            InitRemoteConfig();
        }

        protected void UpdateConfig()
        {

        }

        /// <summary>
        /// Returns false when the deserializer yields null, leaving the lists untouched; a missing
        /// or unreadable file throws to the caller.
        /// </summary>
        protected  bool UpdateConfig(string fn)
        {
            using (StreamReader file = new StreamReader(fn, Encoding.UTF8))
            {
                // IgnoreError marks each JSON error handled, so a malformed member is skipped and
                // the rest of the document still loads instead of throwing.
                JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { Error = JsonErrorHandler.IgnoreError, ReferenceLoopHandling = ReferenceLoopHandling.Serialize }); 
                JsonReader reader = new JsonTextReader(file);
                var configInfo = serializer.Deserialize<FunctionsInfoConfig>(reader);
                if (configInfo != null)
                {
                    MainFunctions = new List<FunctionData>();
                    // Entries whose FunctionName is None are dropped; three main entries with one
                    // None give a list of two.
                    foreach (var item in configInfo.MainFS)
                    {
                        if (item.FunctionName != FunctionName.None)
                        {
                            MainFunctions.Add(item);
                        }
                    }

                    MoreFunctions = new List<FunctionData>();
                    foreach (var item in configInfo.MoreFS)
                    {
                        if (item.FunctionName != FunctionName.None)
                        {
                            MoreFunctions.Add(item);
                        }
                    }

                    return true;
                }
                
            }
            return false;
        }

        public void InitRemoteConfig()
        {
            var success = false;
            Task.Factory.StartNew(() =>
            {

                long remoteSize = 0;
                while (true)
                {
                    // Polls once a second until the server reports a non-zero size, so while the
                    // size is unavailable this task keeps looping rather than ending.
                    remoteSize = TS.Common.Helper.DowmloadHelper.RemoteFileSize(JsonUrl);
                    if (remoteSize != 0)
                    {
                        break;
                    }

                    Thread.Sleep(1000);
                }

                

                if (File.Exists(_remoteJson))
                {
                    LogHelper.WriteLog("Exists _localJson:" + _remoteJson);
                    FileInfo f = new FileInfo(_remoteJson);
                    // Equal length is taken as up to date: a 2048-byte local file against a remote
                    // size of 2048 skips the download even if the contents differ.
                    if (remoteSize == f.Length)
                    {
                        return;
                    }
                }

                // Downloading to a side file keeps a failed transfer from touching the existing
                // config; only a completed one is swapped in by delete and move.
                var localTmp = _remoteJson + ".tmp";
                success = TS.Common.Helper.DowmloadHelper.HttpDownload(JsonUrl, localTmp);
                if (success)
                {
                    try
                    {
                        LogHelper.WriteLog("HttpDownload localTmp:" + localTmp + " success");
                        DiskHelper.DeleteFile(_remoteJson);
                        File.Move(localTmp, _remoteJson);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Whatever happened during the swap, success ends up as whether the config
                        // file is now present.
                        success = File.Exists(_remoteJson);
                    }
                }
            }).ContinueWith((p) =>
            {
            });
        }

        public static FunctionConfigMgr Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Created during type initialisation, so first use of Instance runs the constructor,
        /// including its file parsing and the start of the background download.
        /// </summary>
        private static FunctionConfigMgr _instance = new FunctionConfigMgr();
    }



}
