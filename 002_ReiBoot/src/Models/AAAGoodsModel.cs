/*
 * Newtonsoft.Json data shapes for a product record and its payment methods. Each property is bound
 * to a snake_case JSON key by JsonProperty, so renaming a C# property leaves the wire format
 * unchanged, but changing a key string breaks deserialization of that field.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ReiBoot.Models
{
    /// <summary>
    /// 商品模块
    /// AAA版本报文
    /// </summary>
    public class AAAGoodsModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("site_id")]
        public int Site_id { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Price and Former_price are doubles while Renewal_price is a float, so the three prices
        /// do not share the same precision.
        /// </summary>
        [JsonProperty("price")]
        public double Price { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

        [JsonProperty("support_renewal")]
        public int Support_renewal { get; set; }

        [JsonProperty("renewal_price")]
        public float Renewal_price { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("recommend")]
        public int Recommend { get; set; }

        [JsonProperty("former_price")]
        public double Former_price { get; set; }

        [JsonProperty("short_name")]
        public string Short_name { get; set; }

        [JsonProperty("payment_methods")]
        public List<Payment_method> Payment_methods { get; set; }

        [JsonProperty("cart")]
        public int Cart { get; set; }
   
        /// <summary>
        /// 周期类型
        /// </summary>
        [JsonProperty("cycle_type")]
        public int Cycle_type { get; set; }
    }

    /// <summary>
    /// 支付方式数据结构
    /// </summary>
    public class Payment_method
    {
        /// <summary>
        /// The JSON key type binds to the property paytype; the attribute decides the binding, not
        /// the property name.
        /// </summary>
        [JsonProperty("type")]
        public int paytype { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }
    }
}
