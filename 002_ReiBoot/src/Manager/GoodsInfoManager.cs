/*
 * Keeps the product price list and the current discount information, both filled on background
 * tasks. For non-CN sites, UpdateGoodsInfos queries prices from the service and turns each result
 * into a GoodsInfoModel with currency, cycle and formatted prices. When that gives nothing, it
 * falls back to the bundled Config/GoodsInfo.json, filtered by the current language's currency.
 * UpdateDisConutInfo fetches discount data and sets the code, text and image path. It uses a
 * built-in image when there is no discount or the image file is missing.
 */
using AppService.Component;
using AppService.VVM;
using Newtonsoft.Json;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using ReiBoot.ViewModels;
using ReiBoot.ViewModels.DialogVM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using TS.Common.Helper;

namespace ReiBoot.Manager
{
    class GoodsInfoManager
    {
        static GoodsInfoManager _instance = null;
        static readonly object _lock = new object();

        /// <summary>
        /// Uses double-checked locking: the lock is taken only while the instance is still null,
        /// and the second test inside it keeps creation to one instance.
        /// </summary>
        public static GoodsInfoManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new GoodsInfoManager();
                        }
                    }
                }
                return _instance;
            }
        }


        /// <summary>
        /// The list is cleared and refilled in place by the background task in UpdateGoodsInfos,
        /// unless the local fallback replaces it.
        /// </summary>
        public List<GoodsInfoModel> GoodsInfoList { get; private set; } = new List<GoodsInfoModel>();
        public DiscountInfoModel DiscountInfo { get; private set; } = new DiscountInfoModel();
     
        public void UpdateGoodsInfos()
        {
            Task.Run(() => 
            {
                // CN sites skip the query; with the list still empty, the local file is loaded
                // below.
                if (!SiteHelper.IsCNSite)
                {
                    QueryProductMealHelper.GoodsParameter goodsParameter = new QueryProductMealHelper.GoodsParameter();
                    goodsParameter.Pid = TSCommon.TSCommon.Instance().GetMainPID();
                    // The currency code comes from the current language name via
                    // LanguageCurTypeDir.
                    goodsParameter.Currency = DictionaryHelper.LanguageCurTypeDir[Components.LanSer.CurrentInfo?.Name];
                    List<TS.Common.Models.GoodsModel> goodsModels = new List<TS.Common.Models.GoodsModel>();
                    goodsModels = QueryProductMealHelper.GetGoodsInfo(goodsParameter);
                    GoodsInfoList?.Clear();

                    if (goodsModels != null && goodsModels.Count != 0)
                    {
                        foreach (var item in goodsModels)
                        {
                            GoodsInfoModel goodsInfo = new GoodsInfoModel();
                            LogHelper.WriteLog("UpdateGoodsInfos" + item.Currency);
                            goodsInfo.Currency = DictionaryHelper.CurrencyDir[item.Currency];
                            goodsInfo.CycleType = (ReiBoot.Enum.CycleType)item.Cycle_type;
                            // Cycle type 3 is flagged as the big-save plan.
                            goodsInfo.IsBigSave = item.Cycle_type == 3 ? true : false;
                            // For language ja the price is raised by 10% and rounded to a whole
                            // number: 980 becomes 980*0.1 + 980 = 1078. Former_price gets no such
                            // increase.
                            goodsInfo.IsTaxIncrease = Components.LanSer.CurrentInfo?.Name == "ja" ? true : false;
                            var price = goodsInfo.IsTaxIncrease ? Math.Round((item.Price * 0.1 + item.Price), 0) : item.Price;
                            goodsInfo.Price = QueryProductMealHelper.PriceStringFormat(price.ToString(), item.Currency);
                            goodsInfo.Former_price = QueryProductMealHelper.PriceStringFormat(item.Former_price.ToString(), item.Currency);
                            GoodsInfoList.Add(goodsInfo);
                        }
                    }
                }
                // An empty result, whether from a CN site, a failed query or no goods, is replaced
                // by the list read from the local file.
                if (GoodsInfoList == null || GoodsInfoList.Count == 0)
                {
                    GoodsInfoList = GetlocalGoodsInfo();
                }
            });
        }
        /// <summary>
        /// Reads GoodsInfos from Config/GoodsInfo.json and keeps only items whose Currency matches
        /// the CurrencyDir value for the language's currency code. Returns an empty list if the
        /// file is missing. A parse or lookup error is logged, and the items collected up to that
        /// point are returned unfiltered.
        /// </summary>
        protected List<GoodsInfoModel> GetlocalGoodsInfo()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "GoodsInfo.json");
            List<GoodsInfoModel> models = new List<GoodsInfoModel>();
            if (File.Exists(path))
            {
                models?.Clear();
                // FileShare.ReadWrite lets the file be read while another handle has it open for
                // writing.
                using (FileStream fs = new FileStream(path,FileMode.Open,FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader file = new StreamReader(fs, Encoding.UTF8))
                    {
                        try
                        {
                            JsonSerializer serializer = new JsonSerializer();
                            JsonReader reader = new JsonTextReader(file);
                            var infos = serializer.Deserialize<JsonGoodsInfos>(reader);
                            foreach (var item in infos.GoodsInfos)
                            {
                                models.Add(item);
                            }
                            var currency = DictionaryHelper.LanguageCurTypeDir[Components.LanSer.CurrentInfo?.Name];
                            models = models.FindAll(p => p.Currency == DictionaryHelper.CurrencyDir[currency]);
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteLog(string.Format("GetlocalGoodsInfoFail:{0}", e));
                        }
                    }
                }
             }
            return models;
        }
        /// <summary>
        /// A response code other than 200 means no discount and sets the site's default image.
        /// Otherwise the code and the first language text come from the first info entry, and its
        /// image, if it has one, is downloaded to Discount/Image/DiscountImage.png. With no image
        /// address but an older file on disk, DisCountUri keeps its previous value.
        /// </summary>
        public void UpdateDisConutInfo()
        {
            Task.Run(() =>
            {
                int pid = TSCommon.TSCommon.Instance().GetMainPID();
                DiscountParameter discountParameter = new DiscountParameter();
                DiscountModel discountModel = new DiscountModel();
                discountParameter.Parent_pid = pid;
                discountParameter.Isformal = true;
                discountModel = DiscountInfoHelper.GetDiscountInfo(discountParameter);
                if (discountModel.Code != 200)
                {
                    DiscountInfo.IsHaveDisCount = false;
                    var defaultUri = SiteHelper.IsCNSite ? "pack://application:,,,/Themes/Images/Discount/CNLeft.png" : "pack://application:,,,/Themes/Images/Discount/Left.png";
                    DiscountInfo.DisCountUri = defaultUri;
                    return;
                }
                DiscountInfo.DisCountCode = discountModel.Data.Infos[0].Code;
                DiscountInfo.IsHaveDisCount = true;
                // The folder is created first so that the image download has somewhere to write.
                var new_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Discount", "Image");
                if (!Directory.Exists(new_path))
                {
                    Directory.CreateDirectory(new_path);
                }
                DiscountInfo.DiscountText = discountModel.Data?.Infos[0]?.Lang_Configs?[0]?.Text;
                new_path = Path.Combine(new_path, "DiscountImage.png");
                if (!String.IsNullOrEmpty(discountModel.Data.Infos[0].Image))
                {
                    HttpWebRequestHelper.DownFileGet(discountModel.Data.Infos[0].Image, new_path);
                    DiscountInfo.DisCountUri = new_path;
                }
                // The built-in image is used whenever the target file does not exist afterwards,
                // for example when the download failed.
                if (!File.Exists(new_path))
                {
                    var tempUri = SiteHelper.IsCNSite ? "pack://application:,,,/Themes/Images/Discount/CNLeft.png" : "pack://application:,,,/Themes/Images/Discount/Left.png";
                    DiscountInfo.DisCountUri = tempUri;
                }
            });

        }
    }
}
