// Stand-in for the maker's TSCommon updater: a small working replacement. The update
// information is a JSON object ("Version", "Release Date", "What's News", "DownloadUrl") read
// from the address in the appSettings key "UpdateInfoUrl" of the program's config file; "{0}"
// and "{1}" in that address take the product id and the language. Install starts the downloaded
// package and ends the program, so the installer does not meet it running.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TSCommon
{
    public class ISTSUpdaterManager
    {
        private static readonly ISTSUpdaterManager _instance = new ISTSUpdaterManager();

        private Dictionary<string, string> _updateInfo = new Dictionary<string, string>();

        private bool _canUpdate;

        private WebClient _client;

        private string _packagePath;

        public event EventHandler<CheckFinishedEventArgs> CheckFinishedValidEvent;

        public event EventHandler DownloadBeginHandler;

        public event EventHandler<DownloadProgressEventArgs> DownloadProgressHandler;

        public event EventHandler<DownloadFinishedEventArgs> DownloadFinishedHandler;

        /// <summary>
        /// Raised before the program ends for the installer (SimpleCommon.UpdaterInstallWillRelanchHandler).
        /// </summary>
        internal event EventHandler InstallWillRelanchHandler;

        public static ISTSUpdaterManager Instance()
        {
            return _instance;
        }

        public void CheckUpdate(string pid, UpdaterLanguage lang)
        {
            Task.Run(() =>
            {
                int errorCode = 0;
                try
                {
                    string address = ConfigurationManager.AppSettings["UpdateInfoUrl"];
                    if (string.IsNullOrEmpty(address))
                    {
                        throw new InvalidOperationException("No update address is set.");
                    }
                    using (WebClient client = new WebClient())
                    {
                        client.Encoding = System.Text.Encoding.UTF8;
                        string json = client.DownloadString(string.Format(address, pid, lang));
                        _updateInfo = JsonConvert.DeserializeObject<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
                    }
                    Version current = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
                    _canUpdate = _updateInfo.TryGetValue("Version", out string version) && new Version(version) > current;
                }
                catch (Exception)
                {
                    _canUpdate = false;
                    errorCode = 1;
                }
                CheckFinishedValidEvent?.Invoke(this, new CheckFinishedEventArgs { ErrorCode = errorCode });
            });
        }

        public bool IsCanUpdate()
        {
            return _canUpdate;
        }

        public Dictionary<string, string> GetUpdateInfo()
        {
            return new Dictionary<string, string>(_updateInfo);
        }

        public void Download()
        {
            if (!_updateInfo.TryGetValue("DownloadUrl", out string url) || string.IsNullOrEmpty(url))
            {
                DownloadFinishedHandler?.Invoke(this, new DownloadFinishedEventArgs { ErrorCode = 1 });
                return;
            }
            Cancel();
            _packagePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(url).LocalPath));
            _client = new WebClient();
            _client.DownloadProgressChanged += (s, e) => DownloadProgressHandler?.Invoke(this, new DownloadProgressEventArgs { DownloadSize = e.BytesReceived, TotalSize = e.TotalBytesToReceive });
            _client.DownloadFileCompleted += OnDownloadFileCompleted;
            DownloadBeginHandler?.Invoke(this, EventArgs.Empty);
            _client.DownloadFileAsync(new Uri(url), _packagePath);
        }

        public void ReDownload()
        {
            Download();
        }

        public void Cancel()
        {
            if (_client != null)
            {
                _client.DownloadFileCompleted -= OnDownloadFileCompleted;
                _client.CancelAsync();
                _client.Dispose();
                _client = null;
            }
        }

        public void InstallAndRelaunch()
        {
            if (!string.IsNullOrEmpty(_packagePath) && File.Exists(_packagePath))
            {
                Process.Start(_packagePath);
                InstallWillRelanchHandler?.Invoke(this, EventArgs.Empty);
                Environment.Exit(0);
            }
        }

        private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            int errorCode = (e.Error == null && !e.Cancelled) ? 0 : 1;
            DownloadFinishedHandler?.Invoke(this, new DownloadFinishedEventArgs { ErrorCode = errorCode });
        }
    }
}
