/*
 * Loads the lists of functions shown on the main and more pages from JSON. The constructor runs
 * once for the static instance and starts a background task that fetches a newer remote config. It
 * parses the downloaded copy in the Config folder if one is present, and falls back to the
 * embedded FunctionConfig.json resource when that fails. UpdateConfig splits the main entries into
 * left and right groups, adds a MoreTool entry, and keeps the icon map that GetIconFilename reads.
 * When the background task installs a new file, it parses that file again and replaces the lists
 * from its own thread.
 */
using Newtonsoft.Json;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;


using TS.Common.Helper;
using TS.Common;
using System.Reflection;
using Newtonsoft.Json.Serialization;

namespace ReiBoot.Manager
{
    /// <summary>
    /// Marks every serialization error as handled, so Json.NET skips the bad member and keeps
    /// reading instead of throwing.
    /// </summary>
    public class JsonErrorHandler
    {
        public static void IgnoreError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs)
        {
            errorArgs.ErrorContext.Handled = true;
        }
    }



    class FunctionConfigMgr
    {
        /// <summary>
        /// Manifest resource name of the embedded default config.
        /// </summary>
        private readonly String _defaultJson = "ReiBoot.Config.FunctionConfig.json";
        /// <summary>
        /// Downloaded copy of the config; UpdateJsonfile writes it by way of a .tmp file.
        /// </summary>
        private readonly String _remoteJson = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "WinRemoteFunctionConfig.json");
        private Stream _stream;

        public event EventHandler ConfigUpdatedDone;

        private String JsonUrl
        {
            get
            {
                // The setting "FunctionConfigServer" points the download at another address.
                string server = ConfigHelper.GetAppConfig("FunctionConfigServer");
                // The path is appended as is: a server value S gives S followed by
                // /downloads/iOS/WinReibootFunctionConfig.json.
                if (!string.IsNullOrEmpty(server))
                {
                    return server + "/downloads/iOS/WinReibootFunctionConfig.json";
                }
                if (SiteHelper.IsCNSite)
                {
                    return $"https://download-cn.example/downloads/iOS/WinReibootFunctionConfig.json";
                }
                else
                {
                    return $"https://download.example/downloads/iOS/WinReibootFunctionConfig.json";
                }
            }
        }

        /// <summary>
        /// All main entries that are not Unknown, in file order, followed by the MoreTool entry. A
        /// new list is built on each successful parse.
        /// </summary>
        public List<FunctionData> MainFunctions
        {
            get;
            private set;
        }

        /// <summary>
        /// The first two main entries that are not Unknown.
        /// </summary>
        public List<FunctionData> MainLeftFunctions
        {
            get;
            private set;
        }

        /// <summary>
        /// The main entries after the first two, followed by MoreTool.
        /// </summary>
        public List<FunctionData> MainRightFunctions
        {
            get;
            private set;
        }

        public List<FunctionData> MoreFunctions
        {
            get;
            private set;
        }

        public static FunctionConfigMgr Instance
        {
            get
            {
                return _instance;
            }
        }

        private Dictionary<string, String> _icons = new Dictionary<string, string>();

        protected void UpdateConfig()
        {
        }

        /// <summary>
        /// Returns false, leaving every list as it was, when the stream deserializes to null (for
        /// example, an empty stream). Otherwise it rebuilds all four lists and the icon map.
        /// Members that can't be read are dropped by IgnoreError instead of failing the whole
        /// parse.
        /// </summary>
        protected Boolean UpdateConfig(Stream stream)
        {
            using (StreamReader file = new StreamReader(stream, Encoding.UTF8))
            {
                JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { Error = JsonErrorHandler.IgnoreError, ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
                JsonReader reader = new JsonTextReader(file);
                FunctionsInfoConfig configObj = serializer.Deserialize<FunctionsInfoConfig>(reader);
                if (configObj == null)
                {
                    return false;
                }

                MainFunctions = new List<FunctionData>();
                MainLeftFunctions = new List<FunctionData>();
                MainRightFunctions = new List<FunctionData>();

                // Entries whose FunctionName is Unknown are skipped, and only kept entries count
                // toward the left limit. For example, with five kept entries, two go left and
                // three go right; MoreTool then makes four on the right and six in MainFunctions.
                foreach (FunctionData currFD in configObj.MainFS)
                {
                    if (FunctionModel.Unknown != currFD.FunctionName)
                    {
                        if (MainLeftFunctions.Count < 2)
                        {
                            MainLeftFunctions.Add(currFD);
                        }
                        else
                        {
                            MainRightFunctions.Add(currFD);
                        }

                        MainFunctions.Add(currFD);
                    }
                }

                // MoreTool, with RecommendFlag 3, is added to the right group and to the full list
                // whatever the config contains.
                FunctionData func = new FunctionData();
                func.FunctionName = FunctionModel.MoreTool;
                func.RecommendFlag = 3;
                MainRightFunctions.Add(func);
                MainFunctions.Add(func);
                MoreFunctions = new List<FunctionData>();

                foreach (FunctionData currFD in configObj.MoreFS)
                {
                    if (FunctionModel.Unknown != currFD.FunctionName)
                    {
                        MoreFunctions.Add(currFD);
                    }
                }

                // The icon map is taken from the config as it is and may be null; GetIconFilename
                // checks for that.
                _icons = configObj.Icons;
            }
            return true;
        }

        /// <summary>
        /// InitRemoteConfig returns at once, and its task runs alongside the reads below. The
        /// downloaded copy is tried first; the embedded resource is parsed only if that read threw
        /// or returned false.
        /// </summary>
        protected FunctionConfigMgr()
        {
            Boolean success = false;
            InitRemoteConfig();

            if (File.Exists(_remoteJson))
            {
                try
                {
                    LogHelper.WriteLog("init function info from local json");
                    using (FileStream fs = File.Open(_remoteJson, FileMode.Open, FileAccess.Read))
                    {
                        success = UpdateConfig(fs);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog("init function info from local json", e);
                }
            }

            // The resource stream is opened in every case but parsed only when the downloaded copy
            // did not load.
            using (Stream locFs = Assembly.GetExecutingAssembly().GetManifestResourceStream(_defaultJson))
            {
                if (!success && (locFs != null))
                {
                    UpdateConfig(locFs);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when there is no icon map or the key is absent.
        /// </summary>
        public String GetIconFilename(String key)
        {
            String icon = String.Empty;
            if (_icons != null && _icons.ContainsKey(key))
            {
                icon = _icons[key];
            }
            return icon;
        }

        /// <summary>
        /// The task polls RemoteFileSize once a second, with no limit on tries, until it returns a
        /// non-zero size. It then downloads the file when there is no local copy, or when both
        /// version values are valid and the web one is higher (for example, web 1.2.0 over local
        /// 1.1.9). An empty or invalid version on either side leaves the local copy in place.
        /// </summary>
        public void InitRemoteConfig()
        {
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    if (DowmloadHelper.RemoteFileSize(JsonUrl) != 0)
                    {
                        break;
                    }
                    Thread.Sleep(1000);
                }
                if (File.Exists(_remoteJson))
                {
                    LogHelper.WriteLog("Exists _localJson:" + _remoteJson);
                    FileInfo jsonInfo = new FileInfo(_remoteJson);
                    {
                        String webVersion = JsonHelper.GetWebJsonValue(JsonUrl, "version");
                        String localVersion = JsonHelper.GetPathJsonValue(_remoteJson, "version");
                        if (!String.IsNullOrEmpty(webVersion)
                                && !String.IsNullOrEmpty(localVersion)
                                && VersionHelper.IsValidVersion(webVersion)
                                && VersionHelper.IsValidVersion(localVersion))
                        {
                            Version webNum = new Version(webVersion);
                            Version locNum = new Version(localVersion);
                            if (webNum > locNum)
                            {
                                UpdateJsonfile();
                            }
                        }
                    }
                }
                else
                {
                    UpdateJsonfile();
                }
            }).ContinueWith(p =>
            {
            });
        }

        /// <summary>
        /// Downloads to the .tmp name, then deletes the old file and moves the new one into its
        /// place. The finally block runs after both the return and a swallowed exception, so
        /// whatever file exists at that point is parsed into the live lists. A failed download
        /// changes nothing.
        /// </summary>
        private void UpdateJsonfile()
        {
            String localTmp = _remoteJson + ".tmp";
            Boolean success = DowmloadHelper.HttpDownload(JsonUrl, localTmp);
            if (success)
            {
                try
                {
                    LogHelper.WriteLog("HttpDownload localTmp:" + localTmp + " success");
                    DiskHelper.DeleteFile(_remoteJson);
                    File.Move(localTmp, _remoteJson);
                    return;
                }
                catch
                {
                }
                finally
                {
                    if (File.Exists(_remoteJson))
                    {
                        try
                        {
                            LogHelper.WriteLog("init function info from local json");
                            using (FileStream fs = File.Open(_remoteJson, FileMode.Open, FileAccess.Read))
                            {
                                UpdateConfig(fs);
                            }
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteLog("init function info from local json", e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Created during type initialization, so the constructor's reads and the background task
        /// start the first time the class is used.
        /// </summary>
        private static FunctionConfigMgr _instance = new FunctionConfigMgr();
    }
}
