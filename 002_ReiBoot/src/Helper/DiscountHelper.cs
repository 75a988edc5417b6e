/*
 * Fetches a discount campaign from an activity server and decides when to offer it. The static
 * constructor creates the single instance. Init and RecordBuy both start a background fetch that
 * reads the JSON config, keeps the code and discount text, and downloads the campaign image to the
 * temp folder. Once a result is known, the fetch is not repeated. CheckNeedShowTips combines that
 * result with buy-page visits, earlier display, registration state, UI language and toolkit mode.
 */
using System;
using System.Threading.Tasks;
using ReiBoot.Models;
using CommonRegister.Helpers;
using TSCommon;
using Newtonsoft.Json;
using TS.Downloader;
using AppService.Component;
using System.Net.Http;
using System.Net;
using System.IO;

namespace ReiBoot.Helper
{
    internal class DiscountHelper
    {
        #region Prop
        protected static DiscountHelper _instance;
        protected bool _isAccessBuy = false;
        protected bool _isShowed = false;
        /// <summary>
        /// Null while no result is known, true once an image is downloaded, false when the server
        /// answers 200 with no image; only null allows another fetch.
        /// </summary>
        protected bool? _hasDiscountActivity = null;
        #endregion

        #region Func
        internal static DiscountHelper Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Server priority is a non-empty DiscountServer setting, then the test endpoint, then the
        /// CN or global endpoint, each ending with the main product id.
        /// </summary>
        protected string ActivityUrl
        {
            get
            {
                int pid = __nca5b25da1ca0d18ff8ad9751.Instance().GetMainPID();
                // The setting "DiscountServer" points the activity request at another address.
                string server = ConfigHelper.GetAppConfig("DiscountServer");
                if (!string.IsNullOrEmpty(server))
                {
                    return $"{server}/api/v1/activity/config/{pid}";
                }

                if (NewRegisterBuyHelper.IsTestEnv)
                {
                    return $"http://api-test.example/api/v1/activity/config/{pid}";
                }

                if (SiteHelper.IsCNSite)
                {
                    return $"https://api-cn.example/api/v1/activity/config/{pid}";
                }
                else
                {
                    return $"https://api.example/api/v1/activity/config/{pid}";
                }
            }
        }

        internal string ActivityImage { get; private set; }
        internal string DiscountCode { get; private set; }
        internal string Discount { get; private set; }
        internal bool IsShowed
        {
            get
            {
                return _isShowed;
            }
        }

        protected DiscountHelper()
        {
        }

        static DiscountHelper()
        {
            _instance = new DiscountHelper();
        }

        internal void RecordBuy()
        {
            _isAccessBuy = true;
            GetActivity();
        }

        internal void RecordShowTips()
        {
            _isShowed = true;
        }

        internal void Init()
        {
            GetActivity();
        }

        protected void GetActivity()
        {
            // Skips the request once a result is cached. A failed or non-200 attempt leaves the
            // value null, so the next Init or RecordBuy tries again.
            if (_hasDiscountActivity != null)
            {
                return;
            }

            Task.Run(() =>
            {
                // A zero-timeout TryEnter on the shared instance drops this fetch if another is
                // still running, instead of queueing it. The finally block releases the lock only
                // on paths that acquired it.
                if (!System.Threading.Monitor.TryEnter(_instance, 0))
                {
                    return;
                }

                try
                {
                    string urlInfo = DownloadBase.GetHttpContent(ActivityUrl, HttpMethod.Get, "application/json", 30 * 1000).Result;
                    var result = JsonConvert.DeserializeObject<DiscountsMessage>(urlInfo);

                    LogHelper.WriteLog($"DiscountHelper Get Data: {result}");
                    if (result.Status == 200)
                    {
                        if (result.Body?.Image != null)
                        {
                            DiscountCode = result.Body.Code;
                            Discount = result.Body?.Discount;

                            // The image is saved in the temp folder under the file name taken from
                            // the image URL.
                            string appLocalPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileName(result.Body.Image));
                            WebClient client = new WebClient();
                            client.DownloadFile(result.Body.Image, appLocalPath);

                            // If the file is missing after the download, the activity flag stays
                            // null and a later call fetches again.
                            if (System.IO.File.Exists(appLocalPath))
                            {
                                ActivityImage = appLocalPath;
                                _hasDiscountActivity = true;
                                LogHelper.WriteLog("DiscountHelper download image done.");
                            }
                            else
                            {
                                LogHelper.WriteLog("DiscountHelper download image fail.");
                            }
                        }
                        else
                        {
                            _hasDiscountActivity = false;
                        }
                    }

                    return;
                }
                catch
                {
                    // Any exception, including network or JSON errors, is swallowed and the flag
                    // keeps its previous value.
                    return;
                }
                finally
                {
                    System.Threading.Monitor.Exit(_instance);
                }
            });
        }

        /// <summary>
        /// Tips are offered only outside ru-RU and toolkit mode, and only when an activity image
        /// exists, the user is unregistered, the buy page was visited and the tips have not yet
        /// been shown. A null culture counts as not ru-RU.
        /// </summary>
        internal bool CheckNeedShowTips()
        {
            bool showTips = false;
            if (string.Compare(Components.LanSer.CurrentInfo?.Culture?.Name, "ru-RU") != 0 && !SiteHelper.IsToolKitSubprogram)
            {
                if (_hasDiscountActivity == true && !NewRegisterBuyHelper.IsRegisted && _isAccessBuy && !_isShowed)
                {
                    showTips = true;
                }
            }

            return showTips;
        }
        #endregion
    }
}
