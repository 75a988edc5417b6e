/*
 * Decides which folder supplies the repair files and upgrades that folder from a remote JSON
 * description. The singleton's constructor runs Init, which loads the downloaded config file when
 * it exists and otherwise the bundled default, recording which one was used. CheckAndHotupdate
 * works on a background task. It compares versions, downloads the zip through
 * DownloadHotFixFileMgr, checks its MD5 and size, extracts it with 7z.exe into HotFixRepairB_ plus
 * the version, then writes the config, reloads it and deletes the older versioned folders.
 * ResoterToDefault reverses this and reloads the default.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ReiBoot.Helper;
using ReiBoot.Models;
using TS.Common.Helper;

namespace ReiBoot.Manager
{
    internal class HotfixConfigMgr
    {
        public static HotfixConfigMgr Instance => _instance;

        /// <summary>
        /// Set only by Init; failed parsing yields a fresh HotfixInfo, so Version can be empty.
        /// </summary>
        public HotfixInfo CurrentHotfixInfo { get; protected set; }

        private string _remoteJson =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "WinRemoteHotfixConfig.json");
        private string _defaultJson = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "Hotfixirestore.json");
        //未热更之前，使用的i4固件位置
        protected bool _isUseDefaultI4 = true;
        private string JsonUrl
        {
            get
            {
                // The site decides which host the remote version JSON is fetched from.
                if (SiteHelper.IsCNSite)
                {
                    return "https://download.vendor-cn.example/downloads/iOS/Win/hotfix_irestore.json";
                }
                return "https://download.vendor.example/downloads/iOS/Win/hotfix_irestore.json";
            }
        }

        /// <summary>
        /// 如果是Mac类型，还是使用原始固件仓库路径
        /// </summary>
        public string i4FolderPath
        {
            get
            {
                // The Mac functions always use the bundled RepairB folder, whichever config is
                // loaded.
                if (ProductFunctionHelper.CurFunctionType == Enum.ProductFunction.RepairMac ||
                    ProductFunctionHelper.CurFunctionType == Enum.ProductFunction.MacDowngrade ||
                    ProductFunctionHelper.CurFunctionType == Enum.ProductFunction.MacResetDevice||
                    ProductFunctionHelper.CurFunctionType == Enum.ProductFunction.MacUpgrade)
                {
                    return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RepairB");
                }
                if (_isUseDefaultI4)
                {
                    return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RepairB");
                }
                // For example, version 1.2.3 gives BaseDirectory\HotFixRepairB_1.2.3, the same
                // name CheckAndHotupdate extracts into.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HotFixRepairB_" + CurrentHotfixInfo.Version);
            }
        }

        #region Pulic Method
        protected HotfixConfigMgr()
        {
            LogHelper.WriteLog("!!!!!!!!HotfixConfigMgr");
            // Runs once, when the static _instance is created on first use of the type.
            Init();
        }

        protected void Init()
        {
            // Only the presence of the remote file matters here; if it can't be parsed,
            // _isUseDefaultI4 is still false and the folder name uses the empty version.
            if (File.Exists(_remoteJson))
            {
                _isUseDefaultI4 = false;
                CurrentHotfixInfo = GetJsonInfo(_remoteJson);
            }
            else
            {
                _isUseDefaultI4 = true;
                CurrentHotfixInfo = GetJsonInfo(_defaultJson);
            }
        }

        /// <summary>
        /// 热更新文件异常时，恢复到原始数据
        /// </summary>
        public void ResoterToDefault()
        {
            try
            {
                if (File.Exists(_remoteJson))
                {
                    // The folder name comes from the version still loaded, so it has to be
                    // computed before Init reloads the config.
                    var oldRepairPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HotFixRepairB_" + CurrentHotfixInfo.Version);
                    if (Directory.Exists(oldRepairPath))
                    {
                        DiskHelper.DeleteDirectory(oldRepairPath);
                    }
                    File.Delete(_remoteJson);
                }
            }
            catch (Exception)
            {
            }
            // Init runs even if deleting failed; in that case the remote file may still exist and
            // is loaded again.
            Init();
        }

        public void ClearHistoryHotupdate()
        { 
            var oldBaseDir = AppDomain.CurrentDomain.BaseDirectory;
            // Only direct subfolders of the base directory whose names start with HotFixRepairB_
            // are considered.
            var dirs = Directory.GetDirectories(oldBaseDir, "HotFixRepairB_*");
            foreach (var dir in dirs)
            {
                // This is a substring test on the full path; for example, current version "1.2"
                // also keeps "HotFixRepairB_1.2.3".
                if (dir.Contains(CurrentHotfixInfo.Version))
                {
                    continue;
                }
                try
                {
                    if (dir.Length > 20)
                    {
                        // A folder is deleted only when its full path is longer than 20
                        // characters; a failure is logged and the loop goes on to the next folder.
                        DiskHelper.DeleteDirectory(dir);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(string.Format("ClearHistoryHotupdate is error: {0}", ex));
                }
            }
        }
        #endregion

        #region Hotfix Method
        /// <summary>
        /// Returns true only when both versions are non-empty, both pass IsValidVersion and the web
        /// version is strictly higher; the fetched info is handed out even when false is returned.
        /// </summary>
        protected bool CheckIsUpdateJson(out HotfixInfo webhotfixInfo)
        {
            webhotfixInfo = JsonHelper.GetWebJsonHotfixInfo(JsonUrl);
            var webjsonVersion = webhotfixInfo?.Version;
            LogHelper.WriteLog("CheckIsUpdateJson:webjsonVersion->" + webjsonVersion);
            LogHelper.WriteLog("CheckIsUpdateJson:CurrentHotfixInfo->" + CurrentHotfixInfo.Version);
            if (!string.IsNullOrEmpty(webjsonVersion) && !string.IsNullOrEmpty(CurrentHotfixInfo.Version) && VersionHelper.IsValidVersion(webjsonVersion) && VersionHelper.IsValidVersion(CurrentHotfixInfo.Version))
            {
                // The label joins both versions, for example "1.2_1.3".
                GA.GetInstance().SendMessageToGA(new GAMessageEx()
                {
                    EnumAction = GAAction.VersionCheck,
                    Label = CurrentHotfixInfo.Version + "_" + webjsonVersion
                });
                // System.Version compares component by component, so 1.10 is higher than 1.9.
                var webVersion = new Version(webjsonVersion);
                var currentVersion = new Version(CurrentHotfixInfo.Version);
                if (webVersion > currentVersion)
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx()
                    {
                        EnumAction = GAAction.HotFixCheck,
                        Label = "1"
                    });
                    return true;
                }
            }

            GA.GetInstance().SendMessageToGA(new GAMessageEx()
            {
                EnumAction = GAAction.HotFixCheck,
                Label = "0"
            });
            return false;
        }

        public bool UpdateJsonFile(HotfixInfo info)
        {
            try
            {
                // The info is wrapped under PlanB, the same shape GetJsonInfo reads back.
                var jsonStr = JsonConvert.SerializeObject(new FileJudgeInfo
                {
                    PlanB = info
                });

                File.WriteAllText(_remoteJson, jsonStr);
                // The order matters: writing first lets Init switch to the new version, and only
                // then does ClearHistoryHotupdate know which folder to keep.
                Init();
                ClearHistoryHotupdate();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("UpdateJsonFile is error: {0}", ex));
                return false;
            }
        }

        private HotfixInfo GetJsonInfo(string jsonPath)
        {
            var hotfixInfo = new HotfixInfo();
            try
            {
                var remoteStr = File.ReadAllText(jsonPath);
                // A missing file, bad JSON or a missing root is logged and leaves the fresh
                // HotfixInfo created above.
                hotfixInfo = JsonConvert.DeserializeObject<FileJudgeInfo>(remoteStr).PlanB;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("GetJsonInfo is error:{0}", ex));
            }

            return hotfixInfo;
        }

        public void CheckAndHotupdate()
        {
            // The Mac functions never hot-update, matching the fixed folder in i4FolderPath.
            if (ProductFunctionHelper.CurFunctionType == Enum.ProductFunction.RepairMac ||
                ProductFunctionHelper.CurFunctionType == Enum.ProductFunction.MacDowngrade ||
                ProductFunctionHelper.CurFunctionType == Enum.ProductFunction.MacResetDevice ||
                ProductFunctionHelper.CurFunctionType == Enum.ProductFunction.MacUpgrade)
            {
                return;
            }
            // The check runs on a thread-pool task, so this method returns before any download
            // starts.
            Task.Run(() =>
            {
                HotfixInfo webhotfixInfo = null;
                bool isCheckHotfix = HotfixConfigMgr.Instance.CheckIsUpdateJson(out webhotfixInfo);
                if (isCheckHotfix)
                {
                    LogHelper.WriteLog("HotfixConfigStart");
                    try
                    {
                        GA.GetInstance()
                            .SendMessageToGA(new GAMessageEx()
                            {
                                EnumAction = GAAction.DownHotfixZip,
                                Label = "Null"
                            });
                        var start = DateTime.Now;
                        bool downRes = DownloadHotFixFileMgr.Instance.DownloadHotFixFile();
                        LogHelper.WriteLog(string.Format("HotfixRes:downloadres:{0}", downRes));
                        // The duration is reported in whole seconds, for example 12.7 s gives
                        // "12s".
                        var subSeconds = DateTime.Now.Subtract(start);
                        GA.GetInstance().SendMessageToGA(new GAMessageEx()
                        {
                            EnumAction = GAAction.DownHotfixZipFinish,
                            Label = string.Format("{0}s", (int)subSeconds.TotalSeconds)
                        });
                        if (downRes)
                        {
                            string zipMd5 = FileChecksum.MD5File(DownloadHotFixFileMgr.Instance._hotfixZipFilePath);
                            var hotFileInfo = new FileInfo(DownloadHotFixFileMgr.Instance._hotfixZipFilePath);
                            var zipLength = hotFileInfo.Length;
                            // The MD5 (case-insensitive) and the byte length must both match the
                            // web info; a null webhotfixInfo fails the check and the extraction is
                            // skipped.
                            if (!string.IsNullOrEmpty(zipMd5) && zipMd5.Equals(webhotfixInfo?.MD5,
                                                                 StringComparison.InvariantCultureIgnoreCase) && zipLength == webhotfixInfo?.Filesize)
                            {
                                LogHelper.WriteLog(string.Format("HotfixRes:CheckZipres:true"));
                                GA.GetInstance()
                                    .SendMessageToGA(new GAMessageEx()
                                    {
                                        EnumAction = GAAction.CheckZipIntegrity,
                                        Label = "1"
                                    });
                                // The target name uses the web version, which is the name
                                // i4FolderPath builds once the config is updated.
                                string targetfilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                                            "HotFixRepairB_" + webhotfixInfo.Version);
                                bool sevenzRes = HotfixConfigMgr.Instance.HotfixOnExtractor(targetfilePath);
                                LogHelper.WriteLog(string.Format("HotfixRes:HotfixOnExtractor:{0}", sevenzRes));
                                GA.GetInstance()
                                    .SendMessageToGA(new GAMessageEx()
                                    {
                                        EnumAction = GAAction.CheckUnzipResult,
                                        Label = sevenzRes ? "1" : "0"
                                    });
                                if (sevenzRes)
                                {
                                    // The config is switched and the zip deleted only after
                                    // extraction reports success; otherwise the zip stays and the
                                    // old version remains in use.
                                    bool jsonWRes = HotfixConfigMgr.Instance.UpdateJsonFile(webhotfixInfo);
                                    LogHelper.WriteLog(string.Format("HotfixRes:UpdateJsonFile:{0}", jsonWRes));
                                    DiskHelper.DeleteFile(DownloadHotFixFileMgr.Instance._hotfixZipFilePath);
                                }
                            }
                            else
                            {
                                GA.GetInstance()
                                    .SendMessageToGA(new GAMessageEx()
                                    {
                                        EnumAction = GAAction.CheckZipIntegrity,
                                        Label = "0"
                                    });
                                LogHelper.WriteLog(string.Format("HotfixRes:CheckZipres:false"));
                                //check integrity failed.
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog(string.Format("Updatei4RepairFile is error: {0}", ex));
                    }
                }
            });
        }

        private bool HotfixOnExtractor(string filepath)
        {
            var res = false;
            try
            {
                var process = new System.Diagnostics.Process();
                // 7-Zip's x command extracts with full paths into the -o folder, and -y answers
                // yes to prompts such as overwriting.
                process.StartInfo.Arguments = "x \"" + DownloadHotFixFileMgr.Instance._hotfixZipFilePath + "\" -o\"" + filepath + "\" -y";
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z", "7z.exe");
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                process.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                process.StartInfo.RedirectStandardError = true;
                if (!process.Start())
                {
                    return res;
                }
                process.WaitForExit();
                var error = process.StandardError.ReadToEnd();
                // Success means standard error was empty and the target folder exists; the exit
                // code is not read.
                if (string.IsNullOrEmpty(error) && Directory.Exists(filepath))
                {
                    res = true;
                }
            }
            catch (Exception ex)
            {
                res = false;
                LogHelper.WriteLog(string.Format("HotfixOnExtractor is failed!{0}", ex));
            }
            return res;
        }
        #endregion
        /// <summary>
        /// Created when the type is first used, and that runs Init through the constructor.
        /// </summary>
        private static HotfixConfigMgr _instance = new HotfixConfigMgr();
    }
}
