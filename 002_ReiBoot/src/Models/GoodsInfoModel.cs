/*
 * Newtonsoft.Json shape for price display entries. JsonGoodsInfos holds a version and a list of
 * GoodsInfoModel, and each entry has string prices, a CycleType enum, two flags and a currency.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ReiBoot.Enum;

namespace ReiBoot.Models
{
    public class GoodsInfoModel
    {
        /// <summary>
        /// Prices are strings, not numbers, so they are shown as sent and any comparison needs
        /// parsing first.
        /// </summary>
        [JsonProperty("Former_price")]
        public string Former_price { get; set; }

        [JsonProperty("Price")]
        public string Price { get; set; }

        /// <summary>
        /// 周期类型
        /// </summary>
        [JsonProperty("Cycle_type")]
        public CycleType CycleType { get; set; }

        [JsonProperty("IsBigSave")]
        public bool IsBigSave { get; set; }

        [JsonProperty("IsTaxIncrease")]
        public bool IsTaxIncrease { get; set; }

        [JsonProperty("Currency")]
        public string Currency { get; set; }
    }

    internal class JsonGoodsInfos
    {
        /// <summary>
        /// 配置版本
        /// </summary>
        public string version { get; set; }

        [JsonProperty("GoodsInfos")]
        public List<GoodsInfoModel> GoodsInfos { get; set; } 
    }
}
